/*
 * Poses a two-bone chain toward _Target, editor-time only and only while _Edit is set. Joint0 yaws
 * around y, and the two bend angles come from the law of cosines on _Length1, _Length2 and the
 * distance from joint1 to the target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IKSolver : MonoBehaviour
{
	public Transform _Target;

	public Transform _Joint0;

	public Transform _Joint1;

	public Transform _Joint2;

	public float _Length1;

	public float _Length2;

	public bool _Edit;

	private void Update()
	{
		if (!this._Edit)
		{
			return;
		}
		Vector3 joint0Position = this._Joint0.position;
		Vector3 targetPosition = this._Target.position;
		// 57.29578 converts radians to degrees; the yaw is that of the vector from the target to
		// joint0.
		this._Joint0.eulerAngles = Vector3.up * Mathf.Atan2(joint0Position.x - targetPosition.x, joint0Position.z - targetPosition.z) * 57.29578f;
		float sqrMagnitude = (targetPosition - this._Joint1.position).sqrMagnitude;
		// With both lengths 1 and the target √2 away, this gives acos(0.707), which is 45°, and
		// the elbow below gives 90°.
		float joint1Angle = Mathf.Acos((this._Length2 * this._Length2 - this._Length1 * this._Length1 - sqrMagnitude) / (-2f * this._Length1 * Mathf.Sqrt(sqrMagnitude))) * 57.29578f;
		float joint2Angle = Mathf.Acos((sqrMagnitude - this._Length1 * this._Length1 - this._Length2 * this._Length2) / (-2f * this._Length1 * this._Length2)) * 57.29578f;
		Vector3 targetToJoint1 = this._Joint1.position - targetPosition;
		float joint1Elevation = Mathf.Asin(targetToJoint1.y / targetToJoint1.magnitude) * 57.29578f;
		// An unreachable target gives an acos argument outside [-1, 1] and a NaN result, so the
		// last pose is left unchanged.
		if (float.IsNaN(joint1Angle) || float.IsNaN(joint2Angle) || float.IsNaN(joint1Elevation))
		{
			return;
		}
		this._Joint1.localEulerAngles = Vector3.right * (joint1Angle - joint1Elevation);
		this._Joint2.localEulerAngles = Vector3.right * joint2Angle;
	}
}
