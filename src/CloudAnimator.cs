/*
 * Spins a cloud around world Y while it is visible, removing the object or this component when
 * quality settings or _Animate turn clouds off.
 */
using UnityEngine;

public class CloudAnimator : MonoBehaviour {
	public float angularSpeed;
	public bool randomSpeed;
	public bool _Animate;

	float angle;
	Quaternion startRotation;
	Transform m_Transform;

	void Awake() {
		if (QualityManager._Selected != null && !QualityManager._Selected._RenderClouds) {
			Destroy(gameObject);
		}

		if (!_Animate) {
			Destroy(this);
		}

		if (randomSpeed) {
			// Picks a speed between minus and plus the set value.
			angularSpeed = Random.Range(-angularSpeed, angularSpeed);
		}

		m_Transform = transform;
		startRotation = m_Transform.rotation;
		// Starts disabled; OnBecameVisible turns Update on.
		enabled = false;
	}

	void Update () {
		angle += angularSpeed * Time.deltaTime;
		m_Transform.rotation = Quaternion.Euler(0, angle, 0) * startRotation;
	}

	void OnBecameVisible() {
		// Speeds under 0.1 stay disabled.
		if (Mathf.Abs(angularSpeed) >= 0.1f) {
			enabled = true;
		}
	}

	void OnBecameInvisible() {
		enabled = false;
	}
}
