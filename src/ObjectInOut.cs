/*
 * Base for show and hide animation components: it holds the end-of-show and end-of-hide callbacks,
 * applies the optional hide on Awake or Start, and supplies inert defaults for the visibility
 * members that subclasses override.
 */
using UnityEngine;

public class ObjectInOut : MonoBehaviour {
	public enum EHideType {
		DONT_HIDE,
		ON_AWAKE,
		ON_START
	}

	public EHideType _HideOnAction;

	public System.Action _EvEndShowing;
	public System.Action _EvEndHiding;

	public virtual float FadeTime {
		get { return 0.0f; }
		set { }
	}

	public virtual bool Visible {
		get { return true; }
		set { }
	}

	public virtual bool IsActive {
		get { return true; }
	}

	public bool HideOnAwakeOrStart {
		get { return !(_HideOnAction == EHideType.DONT_HIDE); }
	}

	virtual protected void Awake() {
		// Hides through SetVisible, which does nothing unless a subclass overrides it.
		if(_HideOnAction == EHideType.ON_AWAKE) {
			SetVisible(false);
		}
	}

	virtual protected void Start() {
		if(_HideOnAction == EHideType.ON_START) {
			SetVisible(false);
		}
	}

	virtual public void SetVisible(bool bVisible) {

	}

	virtual public void GoToEndAnimation() {

	}

	virtual public void FastForward() {

	}

	virtual public void ResetComponent() {
		
	}

}
