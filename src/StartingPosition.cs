using UnityEngine;

public class StartingPosition : MonoBehaviour
{
	public Vector3 _Position;

	// Use this for initialization
	void Start()
	{
		transform.position = _Position;
	}
}
