// RadioAvatarData: one radio message of the stage (the girl or the boss on the radio), shown by
// RadioAvatarManager. _SpeechData holds one speech a difficulty (Default, Hard, Insane...; the last
// one also serves the harder difficulties): its text ID, the Resources path of its voice clip and
// how long it stays on screen.
using System;
using UnityEngine;

public class RadioAvatarData : MonoBehaviour
{
	public enum ERadioPerson
	{
		GIRL = 0,	// index into RadioAvatarManager._TextMeshes
		BOSS = 1
	}

	[Serializable]
	public class SpeechData
	{
		public string _TextID = string.Empty;
		public string _AudioPath = string.Empty;	// Resources path of the voice clip; empty: none
		public float _Time = 0.0f;				// seconds on screen; 0: the clip's length
	}

	public ERadioPerson _Person = ERadioPerson.GIRL;
	public string _SaveID = string.Empty;		// PlayerPrefs key (+ difficulty) of a message shown once
	public float _ShowDelay = 0.0f;
	public float _HideDelay = 0.0f;
	public float _FrameTime = 0.15f;			// face animation frame time
	public bool _ShowOnce = false;
	public bool _UnlessBossWins = false;		// shown once only after the stage is won (RadioAvatarManager.SaveAvatarID)
	public bool _SlowMode = false;
	public bool _BlockStartButton = false;
	public bool _EventOnFinish = false;
	public int _SpriteIndex = 0;				// the boss's face
	public GameObject[] _ActivateOnShow = new GameObject[0];
	public GameObject[] _ActivateOnHide = new GameObject[0];
	public SpeechData[] _SpeechData = new SpeechData[0];

	[NonSerialized]
	public bool _AlreadyShown = false;

	private const float DEFAULT_TIME = 3.0f;	// seconds on screen with neither time nor clip

	private AudioClip m_CachedClip;
	private string m_strCachedPath;

	public string GetTextID()
	{
		SpeechData speech = GetSpeech();
		return speech != null && speech._TextID != null ? speech._TextID : string.Empty;
	}

	public AudioClip GetAudioClip()
	{
		SpeechData speech = GetSpeech();
		if (speech == null || string.IsNullOrEmpty(speech._AudioPath))
		{
			return null;
		}
		if (m_CachedClip == null || m_strCachedPath != speech._AudioPath)
		{
			m_CachedClip = Resources.Load(speech._AudioPath, typeof(AudioClip)) as AudioClip;
			m_strCachedPath = speech._AudioPath;
		}
		return m_CachedClip;
	}

	public float GetTime()
	{
		SpeechData speech = GetSpeech();
		if (speech != null && speech._Time > 0.0f)
		{
			return speech._Time;
		}
		AudioClip clip = GetAudioClip();
		if (clip != null && clip.length > 0.0f)
		{
			return clip.length;
		}
		return DEFAULT_TIME;
	}

	// A message shown once is not shown again once saved for the selected difficulty.
	public bool CanBeShown()
	{
		if (_ShowOnce && PlayerPrefsWrapper.GetInt(_SaveID + GameSettings.SelectedDifficulty.ToString(), 0) == 1)
		{
			return false;
		}
		return true;
	}

	// Loads the voice clip ahead of showing the message.
	public void CacheAudioSample()
	{
		GetAudioClip();
	}

	private SpeechData GetSpeech()
	{
		if (_SpeechData == null || _SpeechData.Length == 0)
		{
			return null;
		}
		int nIndex = Mathf.Clamp((int)GameSettings.SelectedDifficulty, 0, _SpeechData.Length - 1);
		return _SpeechData[nIndex];
	}
}
