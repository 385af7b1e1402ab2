/*
 * Lays scrollable items out in one column and scrolls them vertically inside a box of _Height,
 * with a band of _DragHeight allowed past each end. Items are stacked from the top edge downward.
 * Every layout change sets m_fMaxScroll to the items' total height minus _Height, never below
 * zero. Dragging in EvBtn, inertia in Update and the scroll calls all pass through MoveItems,
 * which shifts every item and keeps m_fCurrentScroll in step. Setting m_fDestinationScroll and
 * enabled=true starts an eased move, and Update disables the component again once the list
 * arrives.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class IDScrollableListVertical : IDScrollableList
{
	/// <summary>
	/// Sum of Size.y over all listed items; InitItems, Add and AddRange raise it, RemoveAt lowers
	/// it and Clear resets it.
	/// </summary>
	protected float m_fTotalItemsHeight;

	protected sealed override void InitItems()
	{
		m_fHalfHeight=_Height/2.0f;
		if(_Items.Length > 0)
		{
			m_vItems.AddRange(_Items);
			// Each centre sits half the item's height below the previous bottom edge. Example:
			// with _Height 10 and items 4 and 8 high, the centres land at 3 and -3, the total is
			// 12 and m_fMaxScroll is 2.
			Vector3 vNextPos=new Vector3(0.0f,_Height/2.0f,0.0f);
			for(int nIdx=0;nIdx<m_vItems.Count;++nIdx)
			{	
				vNextPos.y-=m_vItems[nIdx].Extends.y;
				m_vItems[nIdx].LocalPosition=vNextPos;
				m_fTotalItemsHeight+=m_vItems[nIdx].Size.y;
				if(nIdx<m_vItems.Count-1)
				{
					vNextPos.y-=m_vItems[nIdx].Extends.y;
				}
			}
			m_fMaxScroll=Mathf.Max(0.0f,m_fTotalItemsHeight-_Height);
		}
		
	}

	public sealed override float TotalItemsHeight
	{
		get	{return m_fTotalItemsHeight;}
	}

	void Update()
	{
		if(m_fSpeed!=0)
		{
			// Inertia branch: deceleration follows _AnimTorque as m_fTimeTorque nears
			// _TimeToMaxTorque, scaled by _MaxTorque; unscaled time keeps it running while
			// Time.timeScale is zero.
			m_fTimeTorque+=Time.unscaledDeltaTime;
			m_fSpeed=Mathf.MoveTowards(m_fSpeed,0.0f,_AnimTorque.Evaluate(Mathf.Clamp01((m_fTimeTorque/_TimeToMaxTorque)))*_MaxTorque*Time.unscaledDeltaTime);
			MoveItems(m_fSpeed*Time.unscaledDeltaTime);
			// The destination tracks the current scroll so that a later drag or return starts from
			// where the inertia left the list.
			m_fDestinationScroll=m_fCurrentScroll;
			if(m_fSpeed==0.0f || (m_fCurrentScroll<=-_DragHeight || m_fCurrentScroll>=m_fMaxScroll+_DragHeight))
			{	
				CheckIfScrollBackFromExtraDrag();
			}
		}
		else
		{
			// Eased branch: each frame closes a fraction of the gap, then snaps within 0.001 and
			// disables the component so Update stops.
			float fCurrentScroll=Mathf.Lerp(m_fCurrentScroll,m_fDestinationScroll,_DragSpeedReturn*Time.unscaledDeltaTime);
			if(Mathf.Abs(fCurrentScroll-m_fDestinationScroll)<=0.001f)
			{	
				fCurrentScroll=m_fDestinationScroll;
				enabled=false;
			}
			MoveItems(fCurrentScroll-m_fCurrentScroll);
		}
	}

	public sealed override void Add(IDScrollableItem pItem)
	{
		if(pItem!=null && !m_vItems.Contains(pItem))
		{
			pItem.transform.SetParent(transform);
			if(m_vItems.Count>0)
			{
				// The last item's centre minus its half height gives its bottom edge, and the new
				// item's half height below that gives the new centre.
				pItem.LocalPosition=new Vector3(0.0f,m_vItems[m_vItems.Count-1].LocalPosition.y-m_vItems[m_vItems.Count-1].Extends.y-pItem.Extends.y,0.0f);
			}
			else
			{
				pItem.LocalPosition=new Vector3(0.0f,m_fHalfHeight-pItem.Extends.y,0.0f);
			}
			m_vItems.Add(pItem);
			m_fTotalItemsHeight+=pItem.Size.y;
			m_fMaxScroll=Mathf.Max(0.0f,m_fTotalItemsHeight-_Height);
			CheckIfScrollBackFromExtraDrag();
			FireEventItemAdded(pItem);
		}
	}

	public sealed override void AddRange(IDScrollableItem[] pItems)
	{
		Vector3 vNextPos=Vector3.zero;
		if(m_vItems.Count>0)
		{
			// Stacking starts from the last item's bottom edge, or from the top edge when the list
			// is empty.
			vNextPos=new Vector3(0.0f,(m_vItems[m_vItems.Count-1].LocalPosition.y-m_vItems[m_vItems.Count-1].Extends.y));
		}
		else
		{
			vNextPos=new Vector3(0.0f,m_fHalfHeight,0.0f);
		}
		for(int nIdx=0;nIdx<pItems.Length;++nIdx)
		{
			// Null or already-listed entries are logged and add no height, but the event still
			// receives the whole array.
			if(pItems[nIdx]!=null && !m_vItems.Contains(pItems[nIdx]))
			{
				pItems[nIdx].transform.SetParent(transform);
				vNextPos.y-=pItems[nIdx].Extends.y;
				pItems[nIdx].LocalPosition=vNextPos;
				m_fTotalItemsHeight+=pItems[nIdx].Size.y;
				if(nIdx<pItems.Length-1)
				{
					vNextPos.y-=pItems[nIdx].Extends.y;
				}
				m_vItems.Add(pItems[nIdx]);
			}
			else if(pItems[nIdx]!=null)
			{
				Debug.Log("IDScrollableItem -> "+pItems[nIdx].name+" -> Juz Jest Dodany Do Listy!");
			}
			else
			{	
				Debug.Log("IDScrollableItem -> pItem w indeksie "+nIdx+" jest Nullem!");
			}
		}
		m_fMaxScroll=Mathf.Max(0.0f,m_fTotalItemsHeight-_Height);
		CheckIfScrollBackFromExtraDrag();
		FireEventItemsAdded(pItems);
	}

	public sealed override void RemoveAt(int nIndex)
	{
		if(nIndex>=0 && nIndex<m_vItems.Count)
		{
			// Items below the removed one shift by its height to close the gap before it leaves
			// the list.
			float fYOffset=m_vItems[nIndex].Size.y;
			for(int nIdx=nIndex+1;nIdx<m_vItems.Count;++nIdx)
			{
				m_vItems[nIdx].MoveItemVertical(fYOffset);
			}	
			IDScrollableItem pItemRemoved=m_vItems[nIndex];
			m_vItems.RemoveAt(nIndex);
			m_fTotalItemsHeight-=pItemRemoved.Size.y;	
			m_fMaxScroll=Mathf.Max(0.0f,m_fTotalItemsHeight-_Height);
			CheckIfScrollBackFromExtraDrag();
			FireEventItemRemoved(pItemRemoved);
		}
	}

	protected sealed override void MoveItems(float fDelta)
	{
		for(int nIdx=0;nIdx<m_vItems.Count;++nIdx)
		{
			m_vItems[nIdx].MoveItemVertical(fDelta);
		}
		// m_fCurrentScroll is the running sum of every applied delta, so all movement must go
		// through here to keep it accurate.
		m_fCurrentScroll+=fDelta;
		base.MoveItems(fDelta);
		FireEventItemsMoved(fDelta);
	}

		
	public sealed override void SetAnimatedFocusOnItem(int nIndex)
	{
		// The delta brings the item's centre to the list origin, clamped so the scroll stays
		// within 0 to m_fMaxScroll; a list that already fits never moves.
		if(nIndex<m_vItems.Count && m_fMaxScroll>0 && !IsScrollingItems)
		{
			float fDeltaX=-m_vItems[nIndex].LocalPosition.y;
			if(m_fCurrentScroll+fDeltaX<0.0f)
			{
				fDeltaX=-m_fCurrentScroll;
			}
			else if(m_fCurrentScroll+fDeltaX>m_fMaxScroll)
			{
				fDeltaX=m_fMaxScroll-m_fCurrentScroll;
			}
			ScrollItemsAnimated(fDeltaX);
		}
	}

	public sealed override void ScrollItemsAnimated(float fDelta)
	{
		if(!IsScrollingItems)
		{
			if(m_fCurrentScroll+fDelta<0.0f)
			{
				fDelta=-m_fCurrentScroll;
			}
			else if(m_fCurrentScroll+fDelta>m_fMaxScroll)
			{
				fDelta=m_fMaxScroll-m_fCurrentScroll;
			}
			// Only the destination is set; enabling the component lets Update ease toward it.
			m_fDestinationScroll=m_fCurrentScroll+fDelta;
			enabled=true;
		}
	}

	public sealed override void SetFocusOnItem(int nIndex)
	{
		if(nIndex<m_vItems.Count && m_fMaxScroll>0 && !IsScrollingItems)
		{
			float fDeltaX=-m_vItems[nIndex].LocalPosition.y;
			if(m_fCurrentScroll+fDeltaX<0.0f)
			{
				fDeltaX=-m_fCurrentScroll;
			}
			else if(m_fCurrentScroll+fDeltaX>m_fMaxScroll)
			{
				fDeltaX=m_fMaxScroll-m_fCurrentScroll;
			}
			MoveItems(fDeltaX);
		}
	}

	/// <summary>
	/// Top edge used by Add and AddRange for an empty list; it stays 1 until InitItems sets it to
	/// half of _Height.
	/// </summary>
	protected float m_fHalfHeight=1.0f;

	public override void EvBtn(TDialog.InputData cInputData)
	{
		if(m_nTouchID==cInputData.nID)
		{
			m_vCurrentDragDistance=cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos)-cInputData.coCamera.ScreenToWorldPoint(m_vLastMousePos);
			m_vLastMousePos=cInputData.vPos;
			m_vTotalDragDistance+=m_vCurrentDragDistance;
			m_fTotalScroll+=Mathf.Abs(m_vCurrentDragDistance.y);
			if(ScrollingEnabled && m_fTotalScroll>=_MinTotalScrollToDrag)
			{
				// Clamps the destination to the overscroll band. Example: with m_fMaxScroll 2 and
				// _DragHeight 1, a destination of 2.5 plus a step of 1 is cut to 3.
				if(m_fDestinationScroll+m_vCurrentDragDistance.y<-_DragHeight)
				{
					m_vCurrentDragDistance.y=-_DragHeight-m_fDestinationScroll;
				}
				else if(m_fDestinationScroll+m_vCurrentDragDistance.y>m_fMaxScroll+_DragHeight)
				{
					m_vCurrentDragDistance.y=m_fMaxScroll+_DragHeight-m_fDestinationScroll;
				}
				m_fDestinationScroll+=m_vCurrentDragDistance.y;

				if(Mathf.Abs(m_fCurrentScroll-m_fDestinationScroll)>0.001f)
				{
					m_vCurrentDragDistance.y=Mathf.Lerp(m_fCurrentScroll,m_fDestinationScroll,_DragSpeed*Time.unscaledDeltaTime)-m_fCurrentScroll;
				}
				else
				{
					m_vCurrentDragDistance.y=m_fDestinationScroll-m_fCurrentScroll;
				}
				
				MoveItems(m_vCurrentDragDistance.y);
			}
			FireEventTouchPressed(this,cInputData.nID,cInputData.vPos,cInputData.coCamera);
		}
	}

	protected sealed override void CheckIfScrollBackFromExtraDrag()
	{
		// Outside 0 to m_fMaxScroll, inertia is dropped and the nearest bound becomes the
		// destination for Update to ease back to.
		if(!IsScrollingItems)
		{
			if(m_fCurrentScroll<0.0f)
			{
				m_fSpeed=0.0f;
				enabled=true;
				m_fDestinationScroll=0.0f;
			}
			else if(m_fCurrentScroll>m_fMaxScroll)
			{
				m_fSpeed=0.0f;
				m_fDestinationScroll=m_fMaxScroll;
				enabled=true;
			}
		}
	}

	public override void Clear()
	{
		base.Clear();
		m_fTotalItemsHeight=0f;
	}

	void OnDrawGizmos()
	{
		if(_DrawGizmos)
		{
			Vector3 vAbsPos=transform.position;
			Gizmos.color=Color.white;
			Gizmos.DrawWireCube(vAbsPos,new Vector3(_Width,_Height,1f));
			Gizmos.color=Color.yellow;
			Gizmos.DrawWireCube(vAbsPos+new Vector3(0.0f,(_Height/2.0f)-(_DragHeight/2.0f)),new Vector3(_Width-2.0f,_DragHeight,1f));
			Gizmos.DrawWireCube(vAbsPos+new Vector3(0.0f,-(_Height/2.0f)+(_DragHeight/2.0f)),new Vector3(_Width-2.0f,_DragHeight,1f));
		}
	}
}
