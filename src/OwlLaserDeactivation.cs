/*
 * On start, cuts _Target's laser effect short: it speeds its playing clip fivefold, stops the
 * effect sequencer and its pending invokes, and fades out playing audio.
 */
using UnityEngine;

public class OwlLaserDeactivation : MonoBehaviour
{
	public GameObject _Target;
	public string _AnimClipName;
	
	void Start()
	{
		Animation anim = _Target.animation;
		if( anim.isPlaying )
		{
			anim[ _AnimClipName ].speed = 5;
		}

		IDT_FxSequencer seq = _Target.GetComponent<IDT_FxSequencer>();
		seq.enabled = false;
		seq.CancelInvoke();
		
		AudioSource sound = _Target.audio;
		if( sound.isPlaying )
		{
			_Target.GetComponent<SfxFade>().Fade( 0.0f, 1.0f, 0.25f );
			_Target.GetComponent<IntroBossLaserFade>().enabled = false;
		}
	}
}
