/*
 * Fades the current music out at Start, then fades _Clip in after the fade time plus the pause; 2
 * and 0.5 give a 2.5 second wait.
 */
using UnityEngine;
using System.Collections;

public class MusicChanger : MonoBehaviour 
{
	public AudioClip	_Clip;
	public float		_OldFadeOutTime;
	public float		_PauseTime;
	
	void Start () 
	{
        TSingleton<MusicManager>.singleton.FadeOut(_OldFadeOutTime);
        StartCoroutine(PushNewClip());
	}	
    IEnumerator PushNewClip()
    {
        yield return new WaitForSeconds(_OldFadeOutTime+_PauseTime);
        TSingleton<MusicManager>.singleton.FadeIn(_Clip);
    }
}
