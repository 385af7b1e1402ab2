/*
 * Horizontal thumb under the list, whose length is the visible share of the content and whose
 * offset follows the scroll. On each move or add event it recomputes the thumb width and its
 * travel m_fMaxScroll, which is the list width minus the thumb width. While the list is
 * overscrolled it shrinks the thumb.
 */
using UnityEngine;

public class IDScrollableListScrollbarHorizontal : IDScrollableListScrollbar
{
    public float _Height = 1.0f;

    protected float m_fScrollbarWidth;

    public sealed override void Init(IDScrollableList pScroll)
    {
        // Detaches from any previous list first, so calling Init again does not subscribe twice.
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

        // The bar's origin is at the list's left edge, half a bar height below its bottom; the
        // thumb's x runs from 0 to m_fMaxScroll along this line.
        m_vInitPostion = new Vector3(-m_COScroll._Width / 2, -m_COScroll._Height / 2 - _Height / 2, transform.localPosition.z);
        transform.localPosition = m_vInitPostion;

        _Background.localScale = new Vector3(m_COScroll._Width, _Height, 1.0f);

        if (pScroll.TotalItemsWidth > pScroll._Width)
        {
            // Example: list width 10, content 25 gives a thumb of 4 and a travel of 6.
            m_fScrollbarWidth = pScroll._Width * (pScroll._Width / pScroll.TotalItemsWidth);

            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;
            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);
        }
        else
        {
            SetVisible(false);
        }
    }

    protected sealed override void EvItemsMoved(float fDelta)
    {
        // A scroll above 0 is overscroll past the first item: the thumb shrinks linearly by the
        // overscroll's fraction of _DragHeight, but never below _MinHeight.
        if (m_COScroll.CurrentScroll > 0.0f)
        {
            m_fScrollbarWidth = m_COScroll._Width * (m_COScroll._Width / m_COScroll.TotalItemsWidth);
            m_fScrollbarWidth = Mathf.Clamp(m_fScrollbarWidth * (1.0f - m_COScroll.CurrentScroll / m_COScroll._DragHeight), _MinHeight, m_COScroll._Width);
            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;
            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);
        }
        else if (Mathf.Abs(m_COScroll.CurrentScroll) > m_COScroll.MaxScroll)
        {
            // Past the last item, the part of the scroll beyond MaxScroll shrinks the thumb the
            // same way.
            m_fScrollbarWidth = m_COScroll._Width * (m_COScroll._Width / m_COScroll.TotalItemsWidth);
            m_fScrollbarWidth = Mathf.Clamp(m_fScrollbarWidth * (1.0f - (Mathf.Abs(m_COScroll.CurrentScroll) - m_COScroll.MaxScroll) / m_COScroll._DragHeight), _MinHeight, m_COScroll._Width);
            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;
            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);
        }
        else
        {
            m_fScrollbarWidth = m_COScroll._Width * (m_COScroll._Width / m_COScroll.TotalItemsWidth);
            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;
            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);
        }

        // Skipped when nothing can scroll, which also avoids dividing by zero. Example: MaxScroll
        // 15, scroll -6, travel 6 puts the thumb at 6 * 6 / 15 = 2.4.
        if (m_COScroll.MaxScroll != 0)
        {
            _Scroll.localPosition = new Vector3(m_fMaxScroll * (Mathf.Clamp(-m_COScroll.CurrentScroll, 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0, 0);
        }
    }

    /// <summary>
    /// Re-checked after each add: content wider than the list shows the thumb at its new size and
    /// position; otherwise the bar is hidden.
    /// </summary>
    protected sealed override void EvItemAdded(IDScrollableItem pItem)
    {
        if (m_COScroll.TotalItemsWidth > m_COScroll._Width)
        {
            m_fScrollbarWidth = m_COScroll._Width * (m_COScroll._Width / m_COScroll.TotalItemsWidth);
            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;

            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);

            _Scroll.localPosition = new Vector3(m_fMaxScroll * (Mathf.Clamp(Mathf.Abs(m_COScroll.CurrentScroll), 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0, 0);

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
        if (m_COScroll.TotalItemsWidth > m_COScroll._Width)
        {
            m_fScrollbarWidth = m_COScroll._Width * (m_COScroll._Width / m_COScroll.TotalItemsWidth);
            m_fMaxScroll = m_COScroll._Width - m_fScrollbarWidth;

            _Scroll.localScale = new Vector3(m_fScrollbarWidth, _Height, 1.0f);

            _Scroll.localPosition = new Vector3(m_fMaxScroll * (Mathf.Clamp(Mathf.Abs(m_COScroll.CurrentScroll), 0, m_COScroll.MaxScroll) / m_COScroll.MaxScroll), 0, 0);

            Visible = true;
        }
        else
        {
            SetVisible(false);
        }
    }
}
