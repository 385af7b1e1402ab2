/*
 * Plays pooled sound effects keyed by prefab. Each configured prefab has an SfxData pool that
 * clones its AudioSource on demand, up to a cap. A null or unknown prefab is ignored, and volumes
 * are scaled by the global sfx volume, tracked from GameSettings. Each collected star raises the
 * collect pitch by one step, and Update drops it back to the minimum after a quiet delay.
 * Game-over and game-completed events play their assigned effects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SfxManager : TSingleton<SfxManager> {

	/// <summary>
	/// Star collect pitch range: x is the starting pitch, and y is the ceiling that repeated
	/// collects climb to.
	/// </summary>
	public Vector2 _StarCollectMinMaxPitch = Vector3.one;
	public float _StarCollectPitchStep = 0.2f;
	/// <summary>
	/// Seconds without a star collect before the pitch returns to its minimum.
	/// </summary>
	public float _StarCollectPitchResetDelay = 1.0f;
	
	public GameObject _SfxGameCompleted = null;
	public GameObject _SfxGameOver = null;
	
	public SfxData[] _SfxPrefabs = null;
	
	/// <summary>
	/// Cached global sfx volume, passed into every pool play call.
	/// </summary>
	private float m_fMaxVolume = 1.0f;

	private float m_fStarColletedPitch = 0.0f;
	private float m_fStarCollectedPitchTimer = 0.0f;
	
	
	/// <summary>
	/// Maps each configured prefab to its pool. Dictionary.Add throws on a duplicate key, so a
	/// prefab must appear only once in _SfxPrefabs.
	/// </summary>
	private Dictionary<GameObject, SfxData> m_vSfxDictionary = new Dictionary<GameObject,SfxData>();
	private Transform m_COTransform;
	
	protected override void Awake() {
		base.Awake();
		
		// Only the instance that is the singleton builds pools and subscribes; OnDestroy makes the
		// same check before unsubscribing.
		if (SfxManager.singleton == this) {
			
			m_COTransform = transform;
			
			m_fMaxVolume = GameSettings.SfxVolume;
			
// star collect pitch
			
			m_fStarColletedPitch = _StarCollectMinMaxPitch.x;
			
			for (int i=0;i<_SfxPrefabs.Length;i++) {
				_SfxPrefabs[i].Init(m_COTransform);
				m_vSfxDictionary.Add(_SfxPrefabs[i]._PrefabSfx, _SfxPrefabs[i]);
			}
			
			BonusStar.EventStarCollected += EvCollectedStar;
			
			GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;
			
			Stage.EventGameOver += EvGameOver;
			Stage.EventGameCompleted += EvGameCompleted;
			
			// Update is needed only while the pitch reset timer runs, so the component starts
			// disabled.
			enabled = false;
		}
	}
	
	protected override void OnDestroy() {
		if (SfxManager.singleton == this) {
			
			BonusStar.EventStarCollected -= EvCollectedStar;
			GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;
			
			Stage.EventGameOver -= EvGameOver;
			Stage.EventGameCompleted -= EvGameCompleted;
		}
		
		base.OnDestroy();
	}
	
	void Update () {
		
		// Counts down the reset delay. When it runs out, the pitch returns to the minimum and the
		// component disables itself until the next collect.
		if (m_fStarCollectedPitchTimer > 0.0f) {
			m_fStarCollectedPitchTimer -= Time.deltaTime;
			if (m_fStarCollectedPitchTimer <= 0.0f) {
				m_fStarColletedPitch = _StarCollectMinMaxPitch.x;
				enabled = false;
			}
		}
		
	}
	
	private float GetInitVolume(GameObject goSfxPrefab) {
		
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			return (m_vSfxDictionary[goSfxPrefab].InitVolume);
		}
		
		return 1.0f;
	}
	
	private void EvCollectedStar(BonusStar coStar) {
		
		// When the pool is at its cap, the first source in the playing list is stopped and moved
		// to the idle list, giving the new collect sound a free slot.
		if (m_vSfxDictionary[coStar._PrefabSfxOnCollected].IsMaxNumSfxPlaying)
			m_vSfxDictionary[coStar._PrefabSfxOnCollected].StopSfx(0);
		
		// Plays at the current pitch, then steps it up. With min 1, max 2 and step 0.2, successive
		// collects play at 1, 1.2, 1.4 and so on, up to 2, and each collect restarts the reset
		// delay.
		Play(m_fStarColletedPitch, coStar._PrefabSfxOnCollected);
		
		m_fStarCollectedPitchTimer = _StarCollectPitchResetDelay;
		m_fStarColletedPitch = Mathf.Clamp(m_fStarColletedPitch + _StarCollectPitchStep, _StarCollectMinMaxPitch.x, _StarCollectMinMaxPitch.y);
		
		enabled = true;
	}
	
	/// <summary>
	/// Editor labelling: each entry's hidden name becomes its prefab's clip name, or "[Empty]" when
	/// the prefab, AudioSource or clip is absent.
	/// </summary>
	void OnDrawGizmosSelected () {
		foreach (SfxData sfxData in _SfxPrefabs) {
			if (sfxData._PrefabSfx && sfxData._PrefabSfx.audio && sfxData._PrefabSfx.audio.clip) {
				sfxData._Name = sfxData._PrefabSfx.audio.clip.name;
			}
			else {
				sfxData._Name = "[Empty]";
			}
		}
	}
	
	#region events callbacks
	
	/// <summary>
	/// Affects only later plays; sources already playing keep their volume.
	/// </summary>
	private void EvSfxMaxVolumeChanged(float fMaxVolume) {
		
		
		m_fMaxVolume = fMaxVolume;
	}
	
	private void EvGameOver() {
		Play(this._SfxGameOver);
	}
	
	private void EvGameCompleted() {
		Play(this._SfxGameCompleted);
	}
	
	#endregion
	
	#region public functions
	
	public void Play(GameObject goSfxPrefab) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].Play(m_fMaxVolume);
		}
		
	}
	
	public void Play(GameObject goSfxPrefab, Vector3 vPosition) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].Play(vPosition, m_fMaxVolume);
		}
	}
	
	/// <summary>
	/// fVolume replaces the prefab's own volume before global scaling.
	/// </summary>
	public void Play(GameObject goSfxPrefab, float fVolume) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].PlayVolume(fVolume, m_fMaxVolume);
		}
		
	}
	
	public void Play(float fPitch, GameObject goSfxPrefab) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].PlayPitch(fPitch, m_fMaxVolume);
		}
	}
	
	public void Play(GameObject goSfxPrefab, float fVolume, float fPitch) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].PlayVolumePitch(fVolume, m_fMaxVolume, fPitch);
		}
	}
	
	/// <summary>
	/// Whether a running sound is taken over when the pool is full depends on the entry's
	/// _ForcePlay flag.
	/// </summary>
	public void PlayForced(GameObject goSfxPrefab, float fVolume, float fPitch) {
		if (goSfxPrefab && m_vSfxDictionary.ContainsKey(goSfxPrefab)) {
			m_vSfxDictionary[goSfxPrefab].PlayVolumePitchForced(fVolume, m_fMaxVolume, fPitch);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Per-prefab pool of AudioSource clones, split into a playing list and an idle list. Each play
	/// variant first checks the _MinDeltaTime gate and refreshes the lists. It then configures the
	/// first idle source, starts it and moves it to the playing list.
	/// </summary>
	[Serializable]
	public class SfxData {
		
		[HideInInspector]
		public string _Name;
		/// <summary>
		/// Cap on clones for this prefab; the pool grows by at most one clone per play request.
		/// </summary>
		public int _MaxNumSfxPlaying = 10;
		public GameObject _PrefabSfx = null;
		
		public bool _ForcePlay = false;
		
		/// <summary>
		/// Minimum seconds between two starts of this effect; requests inside that window are
		/// dropped, not queued.
		/// </summary>
		public float _MinDeltaTime = 0.1f;
		private float m_fLastPlayedTime = 0.0f;
		
		public bool _OverridePitchAndVolume = false;
		public Vector2 _MinMaxPitch = new Vector2(1.0f, 1.0f);
		public Vector2 _MinMaxVolume = new Vector2 (1.0f, 1.0f);
		
		private AudioSource m_COAudio = null;
		/// <summary>
		/// Volume of the prefab's own AudioSource, captured in Init and used as the base volume.
		/// </summary>
		private float m_fInitVolume;
		
		private List<AudioSource> m_vListSfxActive = new List<AudioSource>();
		private List<AudioSource> m_vListSfxNotActive = new List<AudioSource>();
		
		private Transform m_COParent;
		
		public float InitVolume {
			get {
				return (m_fInitVolume);
			}
		}
		
		public int NumNotActiveSfx {
			get {
				return (m_vListSfxNotActive.Count);
			}
		}
		
		/// <summary>
		/// Finished sources still count here until a list refresh moves them to the idle list.
		/// </summary>
		public bool IsMaxNumSfxPlaying {
			get {
				return (m_vListSfxActive.Count >= _MaxNumSfxPlaying);
			}
		}
		
		
		/// <summary>
		/// Must run before any play call, because it sets the base volume and the parent for new
		/// clones.
		/// </summary>
		public void Init(Transform coParent) {
			m_fInitVolume = _PrefabSfx.audio.volume;
			m_COParent = coParent;
		}
		
		private void CheckListSfxCompleted(List<AudioSource> vActive, List<AudioSource> vNotActive) {
			// Iterates backwards so that RemoveAt does not shift entries that have not been
			// checked yet.
			for (int i=vActive.Count-1;i>=0;i--) {
				if (!vActive[i].isPlaying) {
					vNotActive.Add(vActive[i]);
					vActive.RemoveAt(i);
				}
			}
		}
		
		private void UpdateAudioList() {
			
			// Finished sources are reclaimed only when no idle source is left.
			if (m_vListSfxNotActive.Count == 0) {
				CheckListSfxCompleted(m_vListSfxActive, m_vListSfxNotActive);
				
				// A clone is created only if nothing was reclaimed and the cap is not reached;
				// with cap 3 and three still playing, nothing is created.
				if (m_vListSfxNotActive.Count == 0 && m_vListSfxActive.Count < _MaxNumSfxPlaying) {
					GameObject go = Instantiate(_PrefabSfx) as GameObject;
					go.transform.parent = m_COParent;
					m_vListSfxNotActive.Add(go.audio);
				}
			}
			
			// With _ForcePlay and still no idle source, the playing source with the largest
			// playback time is taken over; because of >=, ties go to the later index.
			if (_ForcePlay && m_vListSfxNotActive.Count == 0 && m_vListSfxActive.Count > 0) {
				CheckListSfxCompleted(m_vListSfxActive, m_vListSfxNotActive);
				
				float fBiggestTime = 0.0f;
				int nBiggestTimeSfx = 0;
				for (int i=0;i<m_vListSfxActive.Count;i++) {
					if (m_vListSfxActive[i].time >= fBiggestTime) {
						fBiggestTime = m_vListSfxActive[i].time;
						nBiggestTimeSfx = i;
					}
				}
				// That source is still playing; starting it again later restarts it from the
				// beginning.
				m_vListSfxNotActive.Add(m_vListSfxActive[nBiggestTimeSfx]);
				m_vListSfxActive.RemoveAt(nBiggestTimeSfx);
			}
		}
		
		private void SetupChannel(int nChannel) {
			
			// Applied after the caller's values, so a random pitch overrides any given pitch and
			// the volume is multiplied; for example, 0.8 times a roll of 0.5 gives 0.4.
			if (_OverridePitchAndVolume) {
				m_vListSfxNotActive[nChannel].pitch = UnityEngine.Random.Range(_MinMaxPitch.x, _MinMaxPitch.y);
				m_vListSfxNotActive[nChannel].volume *= UnityEngine.Random.Range(_MinMaxVolume.x,_MinMaxVolume.y);
			}
		}
		
		public void Play() 
        {
			// m_fLastPlayedTime starts at 0, so a request made within the first _MinDeltaTime
			// seconds of Time.time does not play.
			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) 
				{
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}
	
        }
		
		public void Play(float fMaxVolume) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = m_fInitVolume * fMaxVolume;
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}

		}
		
		public void Play(Vector3 vPosition, float fMaxVolume) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = m_fInitVolume * fMaxVolume;
					
					SetupChannel(0);
					
					// Places the clone at the given world position before it starts playing.
					m_vListSfxNotActive[0].transform.position = vPosition;
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}

		}
		
		public void PlayVolume(float fVolume, float fMaxVolume) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = fVolume * fMaxVolume;
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}

		}
		
		public void PlayPitch(float fPitch, float fMaxVolume) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = m_fInitVolume * fMaxVolume;
					m_vListSfxNotActive[0].pitch = fPitch;
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}

		}
		
		public void PlayVolumePitch(float fVolume, float fMaxVolume, float fPitch) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = fVolume * fMaxVolume;
					m_vListSfxNotActive[0].pitch = fPitch;
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}
		}
		
		public void PlayVolumePitchForced(float fVolume, float fMaxVolume, float fPitch) {

			if ((Time.time-m_fLastPlayedTime) > _MinDeltaTime) {
				UpdateAudioList();
				
				if (m_vListSfxNotActive.Count > 0) {
					m_vListSfxNotActive[0].volume = fVolume * fMaxVolume;
					m_vListSfxNotActive[0].pitch = fPitch;
					SetupChannel(0);
					m_vListSfxNotActive[0].Play();
					m_fLastPlayedTime = Time.time;
					m_vListSfxActive.Add(m_vListSfxNotActive[0]);
					m_vListSfxNotActive.RemoveAt(0);
				}
			}
		}
		
		/// <summary>
		/// An out-of-range index is ignored; the stopped source moves to the idle list for reuse.
		/// </summary>
		public void StopSfx(int nIndex) {
			if (nIndex < m_vListSfxActive.Count) {
				m_vListSfxActive[nIndex].Stop();
				m_vListSfxNotActive.Add(m_vListSfxActive[nIndex]);
				m_vListSfxActive.RemoveAt(nIndex);
			}
		}
	};
}
