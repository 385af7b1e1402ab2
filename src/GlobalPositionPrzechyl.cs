using UnityEngine;

public class GlobalPositionPrzechyl : MonoBehaviour {

	//Position delta
	Vector3 delta;

	//Previous position
	Vector3 prev_pos;

	//Roll multiplier - how much does it rull on each axis
	public float Przechyl = 50;

	//Maximum roll - max in degrees
	public float MaxPrzechyl =15;

	void Start () {
		prev_pos = transform.position;
	}

	// Update is called once per frame
	void Update () {

		if(Time.deltaTime>0.001f)
		{
			Vector3 curr = (prev_pos - transform.position) * (1 / Time.deltaTime);
	
			//Lerp delta between current position and assigned delta
			delta = Vector3.Lerp( delta, curr, 1 * Time.deltaTime);

			//Rotate using delta
			transform.localRotation = Quaternion.AngleAxis( Mathf.Clamp(  delta.x * Przechyl , -MaxPrzechyl, MaxPrzechyl ), Vector3.forward );

			//Aassign current position
			prev_pos = transform.position;
		}
	}
}
