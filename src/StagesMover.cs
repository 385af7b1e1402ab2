/*
 * Scrolls a root transform along local x by touch drag. While held, EvBtn moves the root directly
 * by each frame's world-space delta, within the bounds widened by the drag allowance. EvBtnUp
 * enables Update, which first lets the last drag speed decay as momentum, then springs the root
 * back toward a target clamped to the strict bounds. SetFocus jumps straight to a position, while
 * MoveTo only sets the target and lets Update animate to it.
 */
using UnityEngine;

[RequireComponent(typeof (Collider))]
public class StagesMover : TStagesMover
{
    #region Editor Methods
    /// <summary>
    /// Only x is read: how far past each end of _MinMaxPosX a drag or momentum may overshoot.
    /// </summary>
    public	Vector2		_MinMaxDrag;
	public	Vector2		_MinMaxPosX;
	public	float		_BackSpeed 					= 5.0f;
	public	float		_DampingSpeed 				= 7.0f;
	public	float		_SpeedMultiplierOnTouchUp 	= 1.0f;
	public	Transform	_Root;
    #endregion

    #region Member Methods
		protected	Vector3		m_vDestPosition;
		protected	Vector3		m_vPrevPosition;
    protected	Vector3		m_vDeltaSpeed;
    protected	Camera		m_COGUICamera;
	#endregion

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();

        this.enabled = false;
    }
    #endregion

    #region Unity Methods
    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
        bool b = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		if (b)
		{
			m_vPrevPosition = vPos;
			m_vDestPosition = _Root.localPosition;
			// Turns off any momentum or spring-back so the finger has direct control.
			this.enabled = false;
		}

		return b;
	}

	public override void EvBtn(TDialog.InputData cInputData)
	{
		if (m_nTouchID == cInputData.nID)
		{
			m_vDeltaSpeed = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vPrevPosition);
			m_vDeltaSpeed.y = 0.0f;
			m_vDeltaSpeed.z = 0.0f;

			// Per-frame moves smaller than 0.2 world units count as zero, so a slow drag leaves no
			// momentum on release.
			if (Mathf.Abs(m_vDeltaSpeed.x) < 0.2f)
				m_vDeltaSpeed.x = 0.0f;

			Vector3 vDestPos = _Root.localPosition + m_vDeltaSpeed;
			// With _MinMaxPosX (-10, 0) and _MinMaxDrag.x 2, the root can be dragged anywhere from
			// -12 to 2.
			vDestPos.x = Mathf.Clamp(vDestPos.x, _MinMaxPosX.x - _MinMaxDrag.x, _MinMaxPosX.y + _MinMaxDrag.x);
			_Root.localPosition = vDestPos;

			m_vPrevPosition = cInputData.vPos;
			m_vDestPosition = vDestPos;
		}
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		bool b = base.EvBtnUp (coRay, nID, vPos, coCamera, performAction);

		if (b)
		{
			// Released inside the overshoot zone: momentum is dropped so the root only springs
			// back. Otherwise the last frame's speed is scaled into momentum.
			if (m_vDestPosition.x < _MinMaxPosX.x || m_vDestPosition.x > _MinMaxPosX.y)
				m_vDeltaSpeed = Vector3.zero;
			else
				m_vDeltaSpeed.x *= _SpeedMultiplierOnTouchUp;

			m_vDestPosition.x = Mathf.Clamp(m_vDestPosition.x, _MinMaxPosX.x, _MinMaxPosX.y);

			this.enabled = true;
			m_vPrevPosition = vPos;
		}

        return b;
	}

	void Update()
	{
        // Only x of the speed is ever non-zero, so this tests its absolute size.
        if (m_vDeltaSpeed.magnitude > 0.002f)
        {
            // Decays speed each frame; at 60 fps with _DampingSpeed 7 the factor is about 0.117,
            // so a speed of 1 becomes about 0.883.
            m_vDeltaSpeed.x = Mathf.Lerp(m_vDeltaSpeed.x, 0.0f, _DampingSpeed * Time.deltaTime);

            Vector3 newPos = _Root.localPosition + m_vDeltaSpeed;
            // Reaching the overshoot limit kills momentum, so the next frames spring back.
            if (newPos.x < _MinMaxPosX.x - _MinMaxDrag.x || newPos.x > _MinMaxPosX.y + _MinMaxDrag.x)
                m_vDeltaSpeed = Vector3.zero;

            newPos.x = Mathf.Clamp(newPos.x, _MinMaxPosX.x - _MinMaxDrag.x, _MinMaxPosX.y + _MinMaxDrag.x);

            _Root.localPosition = newPos;
            m_vDestPosition = newPos;
            m_vDestPosition.x = Mathf.Clamp(m_vDestPosition.x, _MinMaxPosX.x, _MinMaxPosX.y);
        }
        else
        {
            // Spring-back phase: closes a _BackSpeed times deltaTime share of the gap each frame,
            // and the component turns itself off once within 0.002.
            _Root.localPosition = Vector3.Lerp(_Root.localPosition, m_vDestPosition, _BackSpeed * Time.deltaTime);

            if ((m_vDestPosition - _Root.localPosition).magnitude < 0.002f)
                this.enabled = false;
        }
	}
    #endregion

    #region Member Methods
	public override void SetFocus(Vector3 vLocalPos)
	{
		vLocalPos.y = 0.0f;
		vLocalPos.z = 0.0f;
		// The root moves opposite to the point to bring into view; SetFocus with x 3 and bounds
		// (-10, 0) puts the root at -3.
		vLocalPos.x *= -1.0f;
		
		Vector3 vNewLocalPos = _Root.localPosition;
		vNewLocalPos.x = Mathf.Clamp(vLocalPos.x, _MinMaxPosX.x, _MinMaxPosX.y);;
		_Root.localPosition = vNewLocalPos;
		m_vDestPosition = vNewLocalPos;
		this.enabled = false;
	}
	
	public override void MoveTo(Vector3 vLocalPos)
	{
		vLocalPos.y = 0.0f;
		vLocalPos.z = 0.0f;
		vLocalPos.x *= -1.0f;

		Vector3 vNewLocalPos = _Root.localPosition;
		vNewLocalPos.x = Mathf.Clamp(vLocalPos.x, _MinMaxPosX.x, _MinMaxPosX.y);
		// The root is not moved here; Update lerps toward this target.
		m_vDestPosition = vNewLocalPos;
		this.enabled = true;
	}
    #endregion
}
