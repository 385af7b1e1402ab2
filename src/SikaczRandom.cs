using UnityEngine;

public class SikaczRandom : MonoBehaviour
{
	public float _MinTime;
	public float _MaxTime;

	// Use this for initialization
	void Start()
	{
		IDT_SpriteAnimations anim = GetComponent<IDT_SpriteAnimations>();
		
		if(anim != null)
			anim._Clips[0]._FrameTime = Random.Range( _MinTime, _MaxTime );
	}
}
