/*
 * Each frame, after other updates and also in the editor, turns both ends to face each other.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Piston : MonoBehaviour
{
	public Transform _Bottom;

	public Transform _Top;

	private void LateUpdate()
	{
		if (_Top && _Bottom)
		{
			_Bottom.LookAt(_Top);
			_Top.LookAt(_Bottom);
		}
	}
}
