/*
 * Announces casters through static created and destroyed events; when the selected quality
 * disables shadows the component destroys itself, and since Destroy is deferred, EventCreated
 * still fires before EventDestroyed.
 */
using UnityEngine;

public class ShadowCaster : MonoBehaviour {
	public static event System.Action<ShadowCaster> EventCreated;
	public static event System.Action<ShadowCaster> EventDestroyed;

	public void Start() {
		if (QualityManager._Selected != null && !QualityManager._Selected._RenderShadows) {
			Destroy(this);
		}

		if (EventCreated != null) {
			EventCreated(this);
		}
	}

	public void OnDestroy() {
		if (EventDestroyed != null) {
			EventDestroyed(this);
		}
	}
}
