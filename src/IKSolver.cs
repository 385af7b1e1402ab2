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
		Vector3 position = this._Joint0.position;
		Vector3 position2 = this._Target.position;
		this._Joint0.eulerAngles = Vector3.up * Mathf.Atan2(position.x - position2.x, position.z - position2.z) * 57.29578f;
		float sqrMagnitude = (position2 - this._Joint1.position).sqrMagnitude;
		float num = Mathf.Acos((this._Length2 * this._Length2 - this._Length1 * this._Length1 - sqrMagnitude) / (-2f * this._Length1 * Mathf.Sqrt(sqrMagnitude))) * 57.29578f;
		float num2 = Mathf.Acos((sqrMagnitude - this._Length1 * this._Length1 - this._Length2 * this._Length2) / (-2f * this._Length1 * this._Length2)) * 57.29578f;
		Vector3 vector = this._Joint1.position - position2;
		float num3 = Mathf.Asin(vector.y / vector.magnitude) * 57.29578f;
		if (float.IsNaN(num) || float.IsNaN(num2) || float.IsNaN(num3))
		{
			return;
		}
		this._Joint1.localEulerAngles = Vector3.right * (num - num3);
		this._Joint2.localEulerAngles = Vector3.right * num2;
	}
}
