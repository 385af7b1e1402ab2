/*
 * Base for scrollbars that follow an IDScrollableList. Subclasses override Init and the event
 * handlers to subscribe and to size and move the _Scroll thumb over _Background, while this class
 * handles visibility and detaches on destroy.
 */
using UnityEngine;

public class IDScrollableListScrollbar : MonoBehaviour
{
    public GameObject _Root;
    public Transform _Background;
    public Transform _Scroll;
    public DialogFadeInOut _Fade = null;

    /// <summary>
    /// Smallest thumb length allowed when overscroll squashes the thumb.
    /// </summary>
    public float _MinHeight = 2.0f;

    protected IDScrollableList m_COScroll;
    protected Vector3 m_vInitPostion;
    protected float m_fMaxScroll = 0.0f;

    /// <summary>
    /// Goes through _Fade when one is assigned; otherwise it toggles _Root directly.
    /// </summary>
    public bool Visible
    {
        get
        {
            if (_Fade != null)
            {
                return _Fade.Visible;
            }
            else
            {
                return _Root.activeSelf;
            }
        }
        set
        {
            if (_Fade != null)
            {
                _Fade.Visible = value;
            }
            else
            {
                _Root.SetActive(value);
            }
        }
    }

    private void OnDestroy()
    {
        // The move and item-added handlers are detached here.
        if (m_COScroll != null)
        {
            m_COScroll.EventItemsMoved -= EvItemsMoved;
            m_COScroll.EventItemAdded -= EvItemAdded;
            m_COScroll.EventItemsAdded -= EvItemsAdded;
        }
    }

    /// <summary>
    /// Empty here; the subclasses subscribe to the list and size the thumb.
    /// </summary>
    public virtual void Init(IDScrollableList pScroll)
    {

    }

    protected virtual void EvItemsMoved(float fDelta)
    {

    }

    protected virtual void EvItemAdded(IDScrollableItem pItem)
    {

    }

    protected virtual void EvItemsAdded(IDScrollableItem[] pItems)
    {

    }

    public void SetVisible(bool bVisible)
    {
        if (_Fade != null)
        {
            _Fade.SetVisible(bVisible);
        }
        else
        {
            _Root.SetActive(bVisible);
        }
    }
}
