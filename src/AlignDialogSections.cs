/*
 * Once at start, shifts up to three optional transforms by half a camera offset. The offset comes
 * from the override viewport when one is set, and otherwise from the narrow-screen offset.
 */
using UnityEngine;

public class AlignDialogSections : MonoBehaviour {
	public Transform _Top;
	public float _TopOffsetMultiplier = 1.0f;
	public Transform _Center;
	public float _CenterOffsetMultiplier = 0.0f;
	public Transform _Bottom;
	public float _BottomOffsetMultiplier = 1.0f;
	public ResizeViewport _CameraOverride;
	
	private void Start() {
	
		Vector3 vCameraOffset = ( _CameraOverride != null ? _CameraOverride.CameraOffset : GUICamera.NarrowScreenCameraOffset );
				
		if (_Top) {
			_Top.position += vCameraOffset * 0.5f * _TopOffsetMultiplier;
		}
		
		if (_Center) {
			_Center.position += vCameraOffset * 0.5f * _CenterOffsetMultiplier;
		}
		
		if (_Bottom) {
			// Bottom moves opposite to top: an offset of (0,2,0) with both multipliers at 1 raises
			// top by 1 and lowers bottom by 1.
			_Bottom.position -= vCameraOffset * 0.5f * _BottomOffsetMultiplier;
		}
	}
}
