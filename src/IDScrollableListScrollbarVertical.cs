/*
 * Vertical thumb beside the list, working like the horizontal bar but with the scroll growing from
 * 0 at the top to MaxScroll. As the scroll grows, the thumb moves down. Init subscribes to the
 * list's move and add events and sizes the thumb to the visible share of TotalItemsHeight. Each
 * event recomputes the thumb and squashes it while the list is overscrolled at either end.
 */
using UnityEngine;

public class IDScrollableListScrollbarVertical : IDScrollableListScrollbar
{
    public float _Width = 1.0f;

    protected float m_fScrollbarHeight;

    public sealed override void Init(IDScrollableList pScroll)
    {
        // Detaches from any previous list so a repeated Init does not subscribe twice.
        if (m_COScroll != null)
        {
            m_COScroll.EventItemsMoved -= this.EvItemsMoved;
            m_COScroll.EventItemAdded -= this.EvItemAdded;
            m_COScroll.EventItemsAdded -= this.EvItemsAdded;
        }

        m_COScroll = pScroll;
        m_COScroll.EventItemsMoved += this.EvItemsMoved;
        m_COScroll.EventItemAdded += this.EvItemAdded;
        m_COScroll.EventItemsAdded += this.EvItemsAdded;

        // The bar's top is at the list's top edge, and its centre sits one and a half bar widths
        // left of the list's left edge.
        m_vInitPostion = new Vector3(-m_COScroll._Width / 2 - _Width / 2, m_COScroll._Height / 2, transform.localPosition.z);
        m_vInitPostion.x -= _Width;
        transform.localPosition = m_vInitPostion;

        _Background.localScale = new Vector3(_Width, m_COScroll._Height, 1.0f);

        if (pScroll.TotalItemsHeight > pScroll._Height)
        {
            // Example: height 10, content 40 gives a thumb of 2.5 and a travel of 7.5.
            m_fScrollbarHeight = m_COScroll._Height * (pScroll._Height / pScroll.TotalItemsHeight);

            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;
            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);
        }
        else
        {
            SetVisible(false);
        }
    }

    protected sealed override void EvItemsMoved(float fDelta)
    {
        // Overscroll above the top shows as a negative scroll, hence the factor 1 + scroll /
        // _DragHeight. Example: thumb 2.5, scroll -0.5, _DragHeight 2 gives 1.875, which the clamp
        // raises to _MinHeight 2.
        if (m_COScroll.CurrentScroll < 0.0f)
        {
            m_fScrollbarHeight = m_COScroll._Height * (m_COScroll._Height / m_COScroll.TotalItemsHeight);
            m_fScrollbarHeight = Mathf.Clamp(m_fScrollbarHeight * (1.0f + m_COScroll.CurrentScroll / m_COScroll._DragHeight), _MinHeight, m_COScroll._Height);
            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;
            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);
        }
        else if (m_COScroll.CurrentScroll > m_COScroll.MaxScroll)
        {
            // Past the bottom, the part of the scroll beyond MaxScroll shrinks the thumb the same
            // way.
            m_fScrollbarHeight = m_COScroll._Height * (m_COScroll._Height / m_COScroll.TotalItemsHeight);
            m_fScrollbarHeight = Mathf.Clamp(m_fScrollbarHeight * (1.0f - (m_COScroll.CurrentScroll - m_COScroll.MaxScroll) / m_COScroll._DragHeight), _MinHeight, m_COScroll._Height);
            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;
            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);
        }
        else
        {
            m_fScrollbarHeight = m_COScroll._Height * (m_COScroll._Height / m_COScroll.TotalItemsHeight);
            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;
            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);
        }

        if (m_COScroll.MaxScroll != 0)
        {
            // Negative y moves the thumb down from the top as the scroll grows, and the guard
            // avoids dividing by zero. Example: MaxScroll 30, scroll 12, travel 7.5 gives y = -3.
            _Scroll.localPosition = new Vector3(0, -m_fMaxScroll * (Mathf.Clamp(m_COScroll.CurrentScroll, 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0);
        }
    }

    /// <summary>
    /// Re-checked after each add: taller content shows the thumb at its new size and position;
    /// otherwise the bar is hidden.
    /// </summary>
    protected sealed override void EvItemAdded(IDScrollableItem pItem)
    {
        if (m_COScroll.TotalItemsHeight > m_COScroll._Height)
        {
            m_fScrollbarHeight = m_COScroll._Height * (m_COScroll._Height / m_COScroll.TotalItemsHeight);
            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;

            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);

            _Scroll.localPosition = new Vector3(0, -m_fMaxScroll * (Mathf.Clamp(m_COScroll.CurrentScroll, 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0);

            Visible = true;
        }
        else
        {
            SetVisible(false);
        }
    }

    /// <summary>
    /// Same as EvItemAdded, for a batch.
    /// </summary>
    protected sealed override void EvItemsAdded(IDScrollableItem[] pItems)
    {
        if (m_COScroll.TotalItemsHeight > m_COScroll._Height)
        {
            m_fScrollbarHeight = m_COScroll._Height * (m_COScroll._Height / m_COScroll.TotalItemsHeight);
            m_fMaxScroll = m_COScroll._Height - m_fScrollbarHeight;

            _Scroll.localScale = new Vector3(_Width, m_fScrollbarHeight, 1.0f);

            _Scroll.localPosition = new Vector3(0, -m_fMaxScroll * (Mathf.Clamp(m_COScroll.CurrentScroll, 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0);

            Visible = true;
        }
        else
        {
            SetVisible(false);
        }
    }
}
