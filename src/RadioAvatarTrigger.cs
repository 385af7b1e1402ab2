/*
 * Asks the portrait manager to show avatars at set points in a stage. Common avatars fire as the
 * camera's z position passes each trigger distance, in array order. The intro avatar appears when
 * the equip dialog becomes visible, and the game-over avatar appears on game over. At start-up,
 * the audio for every referenced avatar is cached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RadioAvatarTrigger : MonoBehaviour 
{
	
	#region Tunables
	
	[Serializable]
	public class AvatarTriggerData
	{
		public string _Name;
		public float _TriggerDistance;
		public GameObject[] _ActivateOnShow;
		public GameObject[] _ActivateOnHide;
		
		/// <summary>
		/// A value of -1 means no avatar. The intro and game-over handlers check for it before
		/// showing anything.
		/// </summary>
		public int _AvatarIndex = -1;
	}
	
	public AvatarTriggerData _IntroAvatar;
	public AvatarTriggerData _GameOverAvatar;
	
	public AvatarTriggerData[] _CommonAvatars;
	
	/// <summary>
	/// Points at the next common trigger. Triggers fire strictly in array order, so distances
	/// should ascend.
	/// </summary>
	private int m_nCurrentTriggerIndex;
	
	#endregion
	
	#region Unity Events
	
	private void Awake()
	{
		DialogEquipShip.EventDialogIsVisible += EquipScreenLoaded;
		Stage.EventGameOver += GameOver;
		
	}
	
	// Use this for initialization
	private void Start () 
	{
		RequestAudioSampleCaching();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		for(int i = m_nCurrentTriggerIndex; i < _CommonAvatars.Length; i++)
		{
		
			// Only the pending trigger is compared, and the break means at most one fires per
			// frame.
			if(GameCamera.CameraPosition.z >= _CommonAvatars[m_nCurrentTriggerIndex]._TriggerDistance)
			{
				
				RadioAvatarManager.singleton.ShowAvatar(
					_CommonAvatars[m_nCurrentTriggerIndex]._AvatarIndex,
					_CommonAvatars[m_nCurrentTriggerIndex]._ActivateOnShow,
					_CommonAvatars[m_nCurrentTriggerIndex]._ActivateOnHide
				);
				
				m_nCurrentTriggerIndex++;
				// After the last trigger fires, the component switches itself off so Update stops
				// polling the camera.
				if(m_nCurrentTriggerIndex == _CommonAvatars.Length)
					this.enabled = false; // disable this script...
				
				break;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		if(_CommonAvatars == null)
			return;
		
		foreach(AvatarTriggerData avtd in _CommonAvatars)
		{
			// Draws a line and two spheres at each trigger distance so the triggers are visible in
			// the scene view.
			Gizmos.DrawLine(
				new Vector3(-5f, 5f, avtd._TriggerDistance),
				new Vector3(5f, 5f, avtd._TriggerDistance)
			);
			
			Gizmos.DrawWireSphere(new Vector3(-5f, 5f, avtd._TriggerDistance), 1f);
			Gizmos.DrawWireSphere(new Vector3(5f, 5f, avtd._TriggerDistance), 1f);
		}	
	}
	
	#endregion
	
	#region Event Handler
	private void EquipScreenLoaded()
	{
		
		if(_IntroAvatar._AvatarIndex >= 0)
		{
			RadioAvatarManager.singleton.ShowAvatar(
				_IntroAvatar._AvatarIndex,
				_IntroAvatar._ActivateOnShow,
				_IntroAvatar._ActivateOnHide
			);
		}
		
	}
	
	private void GameOver()
	{
		
		if(_GameOverAvatar._AvatarIndex >= 0)
		{
			RadioAvatarManager.singleton.ShowAvatar(
				_GameOverAvatar._AvatarIndex,
				_GameOverAvatar._ActivateOnShow,
				_GameOverAvatar._ActivateOnHide
			);
		}
		else
		{
			// With no game-over avatar configured, any portrait still on screen is closed with the
			// interrupt sound.
			RadioAvatarManager.singleton.ForceClose();
		}
		
		this.enabled = false; // kill this script
		
	}
	
	void OnDestroy()
	{
		DialogEquipShip.EventDialogIsVisible -= EquipScreenLoaded;
		Stage.EventGameOver -= GameOver;
	}
	
	#endregion
	
	private void RequestAudioSampleCaching()
	{
		
		List<int> indices = new List<int>();
		
		// Common avatar indices are added without a check, while intro and game-over indices are
		// added only when set.
		foreach(AvatarTriggerData avtd in _CommonAvatars)
			indices.Add(avtd._AvatarIndex);
		
		if(_GameOverAvatar._AvatarIndex >= 0)
			indices.Add(_GameOverAvatar._AvatarIndex);
		
		if(_IntroAvatar._AvatarIndex >= 0)
			indices.Add(_IntroAvatar._AvatarIndex);
		
		int[] result = new int[indices.Count];
		for(int i = 0; i < result.Length; i++)
			result[i] = indices[i];
		
		RadioAvatarManager.singleton.CacheSamples(result);
	}
}
