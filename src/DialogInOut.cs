using UnityEngine;

public class DialogInOut : MonoBehaviour
{
	public enum EHideType
	{ 
		DONT_HIDE = 0,
		ON_AWAKE,
		ON_START
	};

	//---------------------------------------------
	public EHideType _HideOnAction;		// Replaces the default "m_bVisible=true" and "SetVisible(false)" when needed

	////////////////////////////////////
	public System.Action _EvEndShowing = null;
	public System.Action _EvEndHiding = null;	// To send delayed messages (required for FadeOut + EndHiding)
	public System.Action _EvPreEndHiding = null;


	//////////////////////////////////// VIRTUAL Methods
	public virtual float FadeTime { get { return 0f; } set {} }
	public virtual bool Visible  { get { return true; } set {} }
	public virtual bool IsActive { get { return true; } }

	public bool HideOnAwakeOrStart { get { return (_HideOnAction != EHideType.DONT_HIDE);} }

	//------------------------------------------------------------------------
	protected virtual void Awake()
	{
		if( _HideOnAction == EHideType.ON_AWAKE )
		{
			SetVisible( false );
		}		
	}

	// Start is called just before any of the Update methods is called the first time.
	//------------------------------------------------------------------------
	protected virtual void Start()
	{
		if( _HideOnAction == EHideType.ON_START )
		{
			SetVisible( false );
		}
	}

	//------------------------------------------------------------------------
	public virtual void SetVisible(bool bVisible) { }
	public virtual void GoToEndAnimation() { }
	public virtual void FastForward() { }
	public virtual void ResetComponent() { }
}
