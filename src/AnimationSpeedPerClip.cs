/*
 * Gives each listed animation clip a random playback speed within its range once at Awake.
 */
using UnityEngine;

public class AnimationSpeedPerClip : MonoBehaviour 
{
	[System.Serializable]
	public class ClipSpeed
	{
		public string _ClipName;
		public float  _MinSpeed;
		public float  _MaxSpeed;
	}
	
	public ClipSpeed[] _ClipSpeeds;

	// Use this for initialization
	void Awake ()
	{
		if (animation == null) return;
		
		foreach (ClipSpeed cs in _ClipSpeeds)
		{
			if (animation[cs._ClipName] != null)
				animation[cs._ClipName].speed = Random.Range(cs._MinSpeed, cs._MaxSpeed);
			else
				Debug.LogError("No clip [" + cs._ClipName + "] is attached to animation");
		}
	}
}
