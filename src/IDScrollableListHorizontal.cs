/*
 * Lays out items left to right from the list's left edge and scrolls them together.
 * m_fCurrentScroll runs from 0, where the first item sits at the left edge, down to -m_fMaxScroll,
 * and a drag may go up to _DragHeight past either end. EvBtn turns touch motion into a destination
 * and eases the items toward it, while Update either slows the momentum held in m_fSpeed or lerps
 * to m_fDestinationScroll, then switches itself off. Every position change goes through MoveItems,
 * which fires EventItemsMoved for the scrollbars. Actions that can leave the scroll out of range
 * end in CheckIfScrollBackFromExtraDrag, which re-enables Update to pull it back.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class IDScrollableListHorizontal : IDScrollableList
{
    /// <summary>
    /// Half of _Width, set in InitItems; the first item's left edge is placed here so content
    /// starts at the list's left border.
    /// </summary>
    protected float m_fHalfWidth = 1.0f;
    /// <summary>
    /// Sum of Size.x over the items; each time it changes, m_fMaxScroll is recomputed as Max(total
    /// - _Width, 0), so content narrower than the list gets a range of zero.
    /// </summary>
    protected float m_fTotalItemsWidth;

    public override float TotalItemsWidth
    {
        get { return m_fTotalItemsWidth; }
    }

    protected sealed override void InitItems()
    {
        m_fHalfWidth = _Width / 2.0f;

        // A cursor starts at the left edge and advances half an item to reach each centre, then
        // the other half to reach the next left edge. Example with _Width 10 and three items of
        // Size.x 4: centres at -3, 1 and 5, total 12, m_fMaxScroll 2.
        if (_Items.Length > 0)
        {
            m_vItems.AddRange(_Items);
            Vector3 vPosition = new Vector3(-m_fHalfWidth, 0, 0);

            for (int i = 0; i < m_vItems.Count; i++)
            {
                vPosition.x += m_vItems[i].Extends.x;
                m_vItems[i].LocalPosition = vPosition;

                m_fTotalItemsWidth += m_vItems[i].Size.x;

                if (i < m_vItems.Count - 1)
                {
                    vPosition.x += m_vItems[i].Extends.x;
                }
            }

            m_fMaxScroll = Mathf.Max(m_fTotalItemsWidth - _Width, 0.0f);
        }
    }

    /// <summary>
    /// Unity calls this only while the component is enabled; scroll actions enable it and the
    /// settle branch disables it once the list comes to rest.
    /// </summary>
    private void Update()
    {
        // Fling branch: deceleration grows as m_fTimeTorque accumulates, read from _AnimTorque
        // over _TimeToMaxTorque and scaled by _MaxTorque. MoveTowards never lets the speed cross
        // zero, and unscaled time makes this independent of Time.timeScale.
        if (m_fSpeed != 0.0f)
        {
            m_fTimeTorque += Time.unscaledDeltaTime;
            m_fSpeed = Mathf.MoveTowards(m_fSpeed, 0.0f,
                (_AnimTorque.Evaluate(Mathf.Clamp01(m_fTimeTorque / _TimeToMaxTorque)) * _MaxTorque) * Time.unscaledDeltaTime);

            MoveItems(m_fSpeed * Time.unscaledDeltaTime);
            // The destination follows the fling, so once momentum ends the settle branch does not
            // pull toward an old target.
            m_fDestinationScroll = m_fCurrentScroll;

            // When the momentum has died out or the scroll has reached the overscroll band,
            // control passes to the range check, which targets the nearer bound if the list is out
            // of range.
            if (m_fSpeed == 0.0f || m_fCurrentScroll >= _DragHeight || m_fCurrentScroll <= (-m_fMaxScroll - _DragHeight))
            {
                CheckIfScrollBackFromExtraDrag();
            }
        }
        else
        {
            // Settle branch: each frame covers _DragSpeedReturn * dt of the remaining gap, e.g.
            // gap 1, rate 10, dt 0.02 moves 0.2; within 0.001 it snaps exactly and disables the
            // component.
            float fCurrentScroll = Mathf.Lerp(m_fCurrentScroll, m_fDestinationScroll, _DragSpeedReturn * Time.unscaledDeltaTime);

            if (Mathf.Abs(fCurrentScroll - m_fDestinationScroll) <= 0.001f)
            {
                fCurrentScroll = m_fDestinationScroll;
                this.enabled = false;
            }

            MoveItems(fCurrentScroll - m_fCurrentScroll);
        }
    }

    /// <summary>
    /// Brings the item's centre to the list's centre (local x 0), with the resulting scroll clamped
    /// to [-m_fMaxScroll, 0]. Example: scroll 0, max 2, item at x 5 gives fDelta -5, clamped to -2.
    /// Does nothing when the content fits.
    /// </summary>
    public sealed override void SetAnimatedFocusOnItem(int nIndex)
    {
        if (nIndex < m_vItems.Count && m_fMaxScroll > 0.0f && !IsScrollingItems)
        {
            float fDelta = -m_vItems[nIndex].LocalPosition.x;

            if (m_fCurrentScroll + fDelta > 0.0f)
            {
                fDelta = -m_fCurrentScroll;
            }
            else if (m_fCurrentScroll + fDelta < -m_fMaxScroll)
            {
                fDelta = -m_fMaxScroll - m_fCurrentScroll;
            }

            ScrollItemsAnimated(fDelta);
        }
    }

    /// <summary>
    /// Picks the item whose centre is nearest x 0, the first one winning ties. If |m_fSpeed| is at
    /// least _AutoFocusSwipeDetect * _MaxSpeed, it steps one item in the swipe direction: positive
    /// speed picks the previous index, clamped to the list. Momentum is then cleared, so Update
    /// eases toward the chosen item.
    /// </summary>
    public sealed override void SetAutoFocus()
    {
        if (m_vItems.Count > 0)
        {
            int nClosestItem = 0;
            float fMinDist = Mathf.Abs(m_vItems[0].transform.localPosition.x);

            for (int i = 1; i < m_vItems.Count; i++)
            {
                if (Mathf.Abs(m_vItems[i].transform.localPosition.x) < fMinDist)
                {
                    nClosestItem = i;
                    fMinDist = Mathf.Abs(m_vItems[i].transform.localPosition.x);
                }
            }

            if (Mathf.Abs(m_fSpeed) >= _AutoFocusSwipeDetect * _MaxSpeed)
            {
                nClosestItem = Mathf.Clamp(nClosestItem - Mathf.RoundToInt(Mathf.Sign(m_fSpeed)), 0, m_vItems.Count - 1);
            }

            m_fSpeed = 0.0f;
            SetAnimatedFocusOnItem(nClosestItem);
        }
    }

    /// <summary>
    /// Clamps the target to the scrollable range, so this never requests overscroll, then enables
    /// Update, whose settle branch eases toward it.
    /// </summary>
    public sealed override void ScrollItemsAnimated(float fDelta)
    {
        if (!IsScrollingItems)
        {
            if (m_fCurrentScroll + fDelta > 0.0f)
            {
                fDelta = -m_fCurrentScroll;
            }
            else if (m_fCurrentScroll + fDelta < -m_fMaxScroll)
            {
                fDelta = -m_fMaxScroll - m_fCurrentScroll;
            }

            m_fDestinationScroll = m_fCurrentScroll + fDelta;
            this.enabled = true;
        }
    }

    public sealed override void Add(IDScrollableItem pItem)
    {
        if (pItem != null && !m_vItems.Contains(pItem))
        {
            // The new item is placed right after the last item, using that item's current
            // position, so it lines up with the scrolled content.
            pItem.transform.SetParent(transform);

            if (m_vItems.Count > 0)
            {
                IDScrollableItem LastItem = m_vItems[m_vItems.Count - 1];

                pItem.LocalPosition = new Vector3(LastItem.LocalPosition.x + LastItem.Extends.x + pItem.Extends.x, 0, 0);
            }
            else
            {
                // In an empty list the item starts at the left edge.
                pItem.LocalPosition = new Vector3(-m_fHalfWidth + pItem.Extends.x, 0, 0);
            }
            m_vItems.Add(pItem);
            m_fTotalItemsWidth += pItem.Size.x;

            m_fMaxScroll = Mathf.Max(m_fTotalItemsWidth - _Width, 0.0f);
            CheckIfScrollBackFromExtraDrag();

            FireEventItemAdded(pItem);
        }
        else if (pItem != null)
        {
            Debug.Log("IDScrollableItem -> " + pItem.name + " -> Juz Jest Dodany Do Listy!");
        }
        else
        {
            Debug.Log("IDScrollableItem -> pItem jest Nullem!");
        }
    }

    /// <summary>
    /// Appends with the same cursor scheme as InitItems, starting at the last item's right edge.
    /// Null and already present entries are logged and skipped without advancing the cursor, but
    /// the ItemsAdded event still receives the array exactly as passed.
    /// </summary>
    public sealed override void AddRange(IDScrollableItem[] pItems)
    {
        Vector3 vPosition = Vector3.zero;

        if (m_vItems.Count > 0)
        {
            IDScrollableItem LastItem = m_vItems[m_vItems.Count - 1];

            vPosition = new Vector3(LastItem.LocalPosition.x + LastItem.Extends.x, 0);
        }
        else
        {
            vPosition = new Vector3(-m_fHalfWidth, 0, 0);
        }

        for (int i = 0; i < pItems.Length; i++)
        {
            if (pItems[i] != null && !m_vItems.Contains(pItems[i]))
            {
                pItems[i].transform.SetParent(transform);

                vPosition.x += pItems[i].Extends.x;
                pItems[i].LocalPosition = vPosition;
                m_fTotalItemsWidth += pItems[i].Size.x;

                if (i < pItems.Length - 1)
                {
                    vPosition.x += pItems[i].Extends.x;
                }

                m_vItems.Add(pItems[i]);
            }
            else if (pItems[i] != null)
            {
                Debug.Log("IDScrollableItem -> " + pItems[i].name + " -> Juz Jest Dodany Do Listy!");
            }
            else
            {
                Debug.Log("IDScrollableItem -> pItem w indeksie " + i + " jest Nullem!");
            }
        }

        m_fMaxScroll = Mathf.Max(m_fTotalItemsWidth - _Width, 0.0f);
        CheckIfScrollBackFromExtraDrag();

        FireEventItemsAdded(pItems);
    }

    /// <summary>
    /// Ignores out-of-range indices. Each earlier item is shifted by the removed item's width, and
    /// m_fCurrentScroll is raised by the same amount before the range shrinks; the range check then
    /// animates back if needed. The item is not reparented and is only handed to the ItemRemoved
    /// event.
    /// </summary>
    public sealed override void RemoveAt(int nIndex)
    {
        if (nIndex >= 0 && nIndex < m_vItems.Count)
        {
            float fWidth = m_vItems[nIndex].Size.x;
            for (int i = 0; i < nIndex; i++)
            {
                m_vItems[i].MoveItemHorizontal(fWidth);
            }

            m_fCurrentScroll += fWidth;

            IDScrollableItem pItem = m_vItems[nIndex];

            m_vItems.RemoveAt(nIndex);
            m_fTotalItemsWidth -= pItem.Size.x;

            m_fMaxScroll = Mathf.Max(m_fTotalItemsWidth - _Width, 0.0f);
            CheckIfScrollBackFromExtraDrag();

            FireEventItemRemoved(pItem);
        }
    }

    /// <summary>
    /// The event fires last, after the item positions and m_fCurrentScroll have been updated; the
    /// scrollbars resize and reposition their thumb from it.
    /// </summary>
    protected sealed override void MoveItems(float fDelta)
    {
        for (int i = 0; i < m_vItems.Count; i++)
        {
            m_vItems[i].MoveItemHorizontal(fDelta);
        }

        m_fCurrentScroll += fDelta;

        base.MoveItems(fDelta);

        FireEventItemsMoved(fDelta);
    }

    /// <summary>
    /// Uses the same centring target as SetAnimatedFocusOnItem but applies it at once through
    /// MoveItems; here the clamp keeps m_fCurrentScroll + fDelta between -m_fMaxScroll and 0.
    /// </summary>
    public sealed override void SetFocusOnItem(int nIndex)
    {
        if (nIndex < m_vItems.Count && m_fMaxScroll > 0.0f && !IsScrollingItems)
        {
            float fDelta = -m_vItems[nIndex].LocalPosition.x;

            if (m_fCurrentScroll + fDelta > 0.0f)
            {
                fDelta = -m_fCurrentScroll;
            }
            else if (m_fCurrentScroll + fDelta < -m_fMaxScroll)
            {
                fDelta = -m_fMaxScroll - m_fCurrentScroll;
            }

            MoveItems(fDelta);
        }
    }

    /// <summary>
    /// Only input from the touch stored in m_nTouchID moves the list. The screen delta is converted
    /// to world units through that touch's camera, so items track the finger at the list's scale.
    /// </summary>
    public override void EvBtn(TDialog.InputData cInputData)
    {
        if (m_nTouchID == cInputData.nID)
        {
            m_vCurrentDragDistance = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vLastMousePos);
            m_vLastMousePos = cInputData.vPos;

            m_vTotalDragDistance += m_vCurrentDragDistance;
            // Absolute horizontal travel; the list scrolls only once this reaches
            // _MinTotalScrollToDrag, so small jitter during a tap does not move it.
            m_fTotalScroll += Mathf.Abs(m_vCurrentDragDistance.x);

            if (ScrollingEnabled && m_fTotalScroll >= _MinTotalScrollToDrag)
            {
                // Keeps the destination inside [-m_fMaxScroll - _DragHeight, _DragHeight], the
                // range plus the overscroll band.
                if (m_fDestinationScroll + m_vCurrentDragDistance.x > _DragHeight)
                {
                    m_vCurrentDragDistance.x = _DragHeight - m_fDestinationScroll;
                }
                else if(m_fDestinationScroll + m_vCurrentDragDistance.x < -m_fMaxScroll - _DragHeight)
                {
                    m_vCurrentDragDistance.x = -m_fMaxScroll - _DragHeight - m_fDestinationScroll;
                }

                m_fDestinationScroll += m_vCurrentDragDistance.x;

                // Items trail the finger, covering _DragSpeed * dt of the gap on each event; e.g.
                // gap 1, _DragSpeed 20, dt 0.016 moves 0.32.
                if (Mathf.Abs(m_fCurrentScroll - m_fDestinationScroll) > 0.001f)
                {
                    m_vCurrentDragDistance.x = Mathf.Lerp(m_fCurrentScroll, m_fDestinationScroll, _DragSpeed * Time.unscaledDeltaTime) - m_fCurrentScroll;
                }
                else
                {
                    m_vCurrentDragDistance.x = m_fDestinationScroll - m_fCurrentScroll;
                }

                MoveItems(m_vCurrentDragDistance.x);
            }

            // Reported for every matching input, including movement still below the drag
            // threshold.
            FireEventTouchPressed(this, cInputData.nID, cInputData.vPos, cInputData.coCamera);
        }
    }

    /// <summary>
    /// Acts only outside [-m_fMaxScroll, 0]: it stops the momentum, targets the nearer bound and
    /// enables Update to ease back.
    /// </summary>
    protected sealed override void CheckIfScrollBackFromExtraDrag()
    {
        if (!IsScrollingItems)
        {
            if (m_fCurrentScroll < -m_fMaxScroll)
            {
                m_fSpeed = 0.0f;
                m_fDestinationScroll = -m_fMaxScroll;
                this.enabled = true;
            }
            else if (m_fCurrentScroll > 0.0f)
            {
                m_fSpeed = 0.0f;
                this.enabled = true;
                m_fDestinationScroll = 0.0f;
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        // The width total kept by this class is zeroed together with the base reset.
        m_fTotalItemsWidth = 0.0f;
    }

    /// <summary>
    /// The white box marks the list bounds; the yellow boxes mark the _DragHeight-wide overscroll
    /// bands just inside the left and right edges.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (_DrawGizmos)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(transform.position, new Vector3(_Width, _Height, 1));
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(transform.position + new Vector3(_Width / 2 - _DragHeight / 2, 0), new Vector3(_DragHeight, _Height - 2, 1));
            Gizmos.DrawWireCube(transform.position + new Vector3(-_Width / 2 + _DragHeight / 2, 0), new Vector3(_DragHeight, _Height - 2, 1));
        }
    }
}
