using System;
using UnityEngine;

/// <summary>
/// The selector's entry for the tournament stage. It is unlocked while the player is signed in to
/// the platform service, has the friends the tournament asks for and the server's tournament is
/// ready for this game version; it is active while the tournament runs. A change of either state
/// is told through EventTournamentChangedState.
/// </summary>
[Serializable]
public class TournamentStageData : StageData
{
	public bool		_IsPeriodic;
	public int		_NumFriendsToUnlock;

	public event Action<TournamentStageData>	EventTournamentChangedState;

	protected bool	m_bTournamentActive		= false;

	public bool IsTournamentActive
	{
		get { return m_bTournamentActive; }
	}

	public bool HasRequiredNumFriends
	{
		get
		{
			int nNumFriends = TSingleton<IDServiceGameCenter>.IsSingletonCreated ? TSingleton<IDServiceGameCenter>.singleton.NumAppFriends : 0;
			return nNumFriends >= _NumFriendsToUnlock;
		}
	}

	//--------------------------------------------------
	public override void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
	{
		base.Init(nSelectedStage, coDialog, eStageType);

		m_bCompleted = false;
		m_bUnlocked = IsUnlockedNow();
		m_bTournamentActive = IsActiveNow();

		RefreshLocked();
	}

	// Recomputes both states, e.g. after new server data or a change of friends
	public void CheckUnlocked()
	{
		bool bUnlocked = IsUnlockedNow();
		bool bActive = IsActiveNow();

		if (bUnlocked != m_bUnlocked || bActive != m_bTournamentActive)
		{
			m_bUnlocked = bUnlocked;
			m_bTournamentActive = bActive;
			RefreshLocked();
			FireEventTournamentChangedState();
		}
	}

	// Follows the tournament's start and end
	public void UpdateIsTournamentActive()
	{
		bool bActive = IsActiveNow();
		if (bActive != m_bTournamentActive)
		{
			m_bTournamentActive = bActive;
			FireEventTournamentChangedState();
		}
	}

	//--------------------------------------------------
	private bool IsUnlockedNow()
	{
		if (!TSingleton<IDGameCenterWrapper>.IsSingletonCreated || !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
			return false;
		if (!TSingleton<Tournament>.IsSingletonCreated || !TSingleton<Tournament>.singleton.IsReady || TSingleton<Tournament>.singleton.IsUpdateNeeded)
			return false;
		return HasRequiredNumFriends;
	}

	private bool IsActiveNow()
	{
		return TSingleton<Tournament>.IsSingletonCreated && TSingleton<Tournament>.singleton.IsActive;
	}

	private void RefreshLocked()
	{
		if (_Locked != null)
			_Locked.SetActive(!Unlocked);
		if (_BkgLeft != null)
			_BkgLeft.gameObject.SetActive(Unlocked);
	}

	private void FireEventTournamentChangedState()
	{
		if (EventTournamentChangedState != null)
			EventTournamentChangedState(this);
	}
}
