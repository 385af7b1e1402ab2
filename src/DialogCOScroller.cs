/*
 * Scrolls a vertical list of item transforms by dragging inside a box collider. EvBtnDown claims a
 * touch whose ray hits the collider, and only one touch is followed at a time. EvBtn turns each
 * move into a world-space vertical delta for MoveItems, and EvBtnUp releases the touch. MoveItems
 * clamps the delta so the list stays within limits derived from the collider height and the item
 * height.
 */
using UnityEngine;
using System;

public class DialogCOScroller : TDialogComponent {

	public Vector2			_ItemExt	= Vector2.zero;
    public Transform[]      _Items 		= null;
	
	private Vector3			m_vLastMousePos;
    private BoxCollider     m_COBoxCollider;
	
	protected override void	Awake()
	{
		base.Awake();

        m_COBoxCollider = _Collider as BoxCollider;
        // Scrolling is enabled only when the items' total height exceeds half the collider height,
        // e.g. 5 items of height 20 give 100, which is above 80 for a collider 160 high.
        m_COBoxCollider.enabled = _Items.Length * _ItemExt.y > m_COBoxCollider.size.y / 2.0f;
	}
	
	public override bool	EvBtnDown( Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent,int,Camera> performAction )
	{
		RaycastHit	coRayHit;

		if( IsActive == true &&
            m_nTouchID == INVALID_TOUCH &&
			_Collider.Raycast( coRay, out coRayHit, Mathf.Infinity ))
		{
			m_nTouchID     = nID;
            m_vLastMousePos = vPos;
		}

		// True whenever this component holds a touch, including one claimed by an earlier press.
		return m_nTouchID != INVALID_TOUCH;
	}

    public override void		EvBtn( TDialog.InputData cInputData )
    {
        if (m_nTouchID == cInputData.nID)
        {
			// Both points go through the same camera, so the difference is the finger's movement
			// in world units since the last event.
			Vector3 vDelta = cInputData.coCamera.ScreenToWorldPoint( cInputData.vPos ) -
							 cInputData.coCamera.ScreenToWorldPoint( m_vLastMousePos );
			m_vLastMousePos = cInputData.vPos;
            MoveItems( vDelta.y );
        }
    }

    public override bool    EvBtnUp( Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent,int,Camera> performAction )
	{
		if( m_nTouchID == nID )
		{
			m_nTouchID = INVALID_TOUCH;
			return true;
		}

		return false;
	}

    /// <summary>
    /// Treats _Items[0] as the top item and the last entry as the bottom one, and needs at least
    /// one item.
    /// </summary>
    public void MoveItems(float fDelta)
    {
        if (fDelta >= 0.0f)
        {
            // If the last element can't be visible...
            if (_Items[_Items.Length - 1].localPosition.y + fDelta >= -m_COBoxCollider.size.y / 2.0f + _ItemExt.y )
            {
                // The last item is stopped at -size.y/2 + _ItemExt.y. With size.y 100, _ItemExt.y
                // 20, the last item at -50 and a delta of 40, the delta becomes 20 and the item
                // ends at -30.
                fDelta = -_Items[_Items.Length - 1].localPosition.y - m_COBoxCollider.size.y / 2.0f + _ItemExt.y;
            }
        }
        else
        {
            // If the first element can't be above the limits...
            if (_Items[0].localPosition.y + fDelta <= m_COBoxCollider.size.y / 2.0f - _ItemExt.y)
            {
                // Likewise, the first item is stopped at size.y/2 - _ItemExt.y when dragging down.
                fDelta = -_Items[0].localPosition.y + m_COBoxCollider.size.y / 2.0f - _ItemExt.y;
            }
        }

        for (int i = 0; i < _Items.Length; ++i)
        {
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(_ItemExt.x, _ItemExt.y, 1.0f));
    }
}
