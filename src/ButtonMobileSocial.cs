/*
 * Drives selection from a horizontal slider: reaching either configured end value selects or
 * deselects the button.
 */
using UnityEngine;

public class ButtonMobileSocial : TButtonSFR {
	[Header("Switcher")]
	public SliderHorizontal _Switcher;

	public float _NotSelectedVal;
	public float _SelectedVal = 1f;
	
	protected override void Awake() {
		base.Awake();
		
		if(_Switcher != null) {
			_Switcher.EventValueChanged += EvValueChanged;
		}
	}
	
	void EvValueChanged(float fValue) {
		// Exact float equality is used, so values between the two ends leave the selection
		// unchanged.
		if(fValue == _SelectedVal) {
			SetSelected(true);
		}
		else if(fValue == _NotSelectedVal) {
			SetSelected(false);
		}
	}
}
