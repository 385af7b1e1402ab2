using UnityEngine;

/// <summary>
/// Component used for Intro and Win cutscenes.
/// Skips cutscene when Skip method of this component is called.
/// </summary>
public class CutsceneSkipHelper : MonoBehaviour
{
	/// <summary>
	/// Sequencers used in cutscene that should be stopped when Skip method is called.
	/// </summary>
	public IDT_FxSequencer[] _Sequencers;

	/// <summary>
	/// Audio fades used in cutscene that should be faded out when Skip method is called.
	/// </summary>
	public SfxFade[] _AudioFades;

	/// <summary>
	/// Skips cutscene by stopping all given sequencers and calling Fade method
	/// for each audio fade in cutscene.
	/// </summary>
	public void Skip(float fadeTime)
	{
		foreach (IDT_FxSequencer fx in _Sequencers)
		{
			fx.CancelInvoke();
			fx.enabled = false;
		}

		foreach (SfxFade fade in _AudioFades)
		{
			fade.Fade(0f, fade._TargetPitch, fadeTime);
		}
	}
}
