/*
 * Pulls the game camera's field of view toward _TargetFov as the player nears this object, with a
 * factor taken from the distance and shaped by _ZoomAnimation. When disabled, it calls SetFov with
 * a zero factor and 0.5.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour 
{
	private Transform m_CoTransform;
	
	public AnimationCurve _ZoomAnimation;
	public float _TargetFov;
	public float _Range;
	public float _ZoomFadeRange;
	public float _DistanceScaleIfCrossed = 1;
	public float _SmoothTime;

	private Transform CoTransform {
		get {
			if (!m_CoTransform)
				m_CoTransform = transform;
			return m_CoTransform;
		}
	}
	void Update(){
		int initModelDistance = GameCamera.singleton.DistanceToFastPos  (CoTransform.position.z);
		int fpDiff = GameCamera.singleton.FastPos - initModelDistance;
		const int FadeRange = 10;
		const int FadeRange1 = 12;
		// Runs only while the camera's FastPos is less than 10 ahead of, or 12 behind, this
		// object's position in the same units.
		if (fpDiff < FadeRange && fpDiff > -FadeRange1) {
			
			
			Vector3 mainPlanePosition = GameCamera.singleton.GetMainPlanePosition (CoTransform.position);
			
			float distance = (Player.singleton.Position - mainPlanePosition).magnitude;
			
			float zDiff = Player.singleton.Position.z - mainPlanePosition.z;
			// Once the player's z reaches the object, the distance is scaled by
			// _DistanceScaleIfCrossed.
			float distScale = zDiff >=0 ? _DistanceScaleIfCrossed : 1;
			// The factor is 1 within _Range and 0 beyond _ZoomFadeRange; with a Range of 5 and a
			// fade of 15, a distance of 10 gives 0.5 before the curve.
			float normDistance = 1f - Mathf.Clamp01 (Mathf.InverseLerp (_Range, _ZoomFadeRange, distScale * distance));
			normDistance = _ZoomAnimation.Evaluate (normDistance);
			GameCamera.singleton.SetFov (_TargetFov, normDistance, _SmoothTime);
		}
	}
	void OnDisable () 
	{
		GameCamera.singleton.SetFov(_TargetFov, 0, 0.5f);
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (CoTransform.position, _Range);
	}
}
