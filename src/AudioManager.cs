/*
 * Singleton holding debug clip names, clips and a fallback clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : TSingleton<AudioManager>
{
	public string[] _DebugClipNames;
	public AudioClip[] _DebugClips;
	
	public AudioClip _DummyClip;
	
	static Dictionary<string, AudioClip> _AudioClipsDict;
}
