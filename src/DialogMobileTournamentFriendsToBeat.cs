/*
 * Shows how the player's tournament score compares with their friends' scores once the game-over
 * dialog finishes. When a score report on a ":GLOB" leaderboard succeeds, it asks the Game Center
 * service for the scores of the app's friends. From the reply it builds a ranked list, compares it
 * with the cached ranking through EvBeatenFriend, and then stores it as the new cache.
 * m_bRetrievingFriends stays true until a report or retrieval ends, and while it is true
 * InitDialog only shows the updating text.
 */
using static IDGameCenterWrapper;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogMobileTournamentFriendsToBeat : DialogMobileStageFriendsToBeat
{
  /// <summary>
  /// Ranking from the FriendsManager cache taken before this retrieval; when the cache is empty it
  /// is filled with copies of the new ranking, so a first retrieval compares the list with itself.
  /// </summary>
  public List<GCFriend> m_vCachedLeaderboard;
  public List<GCFriend> m_vCurrentLeaderboard = new List<GCFriend>();
  /// <summary>
  /// Starts true and is set back to true by the login button, so the dialog waits for a result
  /// before building its content.
  /// </summary>
  private bool m_bRetrievingFriends = true;

  public override void Awake()
  {
    base.Awake();
    if (GameSettings.IsSelectedTournamentStage)
    {
      // Subscribed only for tournament stages; the unconditional removal in OnDestroy is a no-op
      // when nothing was added.
      DialogGameOver.EventEndShowing += new Action(EvDialogGameOverEndShowing);
    }
  }

  public override void OnDestroy()
  {
    DialogGameOver.EventEndShowing -= new Action(EvDialogGameOverEndShowing);
    UnregisterEventsForScore();
    base.OnDestroy();
  }

  protected override void RegisterEventsForScore()
  {
    // Removing first keeps repeated registration from attaching the same handler twice.
    UnregisterEventsForScore();
    IDServiceGameCenter.EventReportTournamentScoreSuccess += new Action<string>(EvReportTournamentScoreSuccess);
    IDServiceGameCenter.EventReportTournamentScoreFailed += new Action<string, string>(EvReportTournamentScoreFailed);
    IDServiceGameCenter.EventRetrievePlayersScoreSuccess += new Action<string, List<IDServiceFriendData>>(EvRetrieveTournamentScoresSuccess);
    IDServiceGameCenter.EventRetrievePlayersScoreFailed += new Action<string, string>(EvRetrieveTournamentScoresFailed);
  }

  protected override void UnregisterEventsForScore()
  {
    IDServiceGameCenter.EventReportTournamentScoreSuccess -= new Action<string>(EvReportTournamentScoreSuccess);
    IDServiceGameCenter.EventReportTournamentScoreFailed -= new Action<string, string>(EvReportTournamentScoreFailed);
    IDServiceGameCenter.EventRetrievePlayersScoreSuccess -= new Action<string, List<IDServiceFriendData>>(EvRetrieveTournamentScoresSuccess);
    IDServiceGameCenter.EventRetrievePlayersScoreFailed -= new Action<string, string>(EvRetrieveTournamentScoresFailed);
  }

  private void EvReportTournamentScoreSuccess(string strLeaderboardID)
  {
    // The service events are static and shared, so only tournament reports on leaderboard IDs
    // containing ":GLOB" are handled.
    if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT || !strLeaderboardID.Contains(":GLOB"))
      return;

    Dictionary<string, IDServiceFriendData> appFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
    if (appFriends != null && appFriends.Count > 0)
    {
      DialogSocialsVisible = false;
      TextErrorVisible = false;
      TextUpdatingVisible = false;
      string[] friendIDs = new List<string>(appFriends.Keys).ToArray();
      TSingleton<IDServiceGameCenter>.singleton.RetrievePlayersScore(TSingleton<Tournament>.singleton.LeaderboardID() + ":GLOB", friendIDs);
    }
    else
    {
      // With no friends no retrieval starts, so the waiting flag must be cleared here or the
      // dialog would keep showing the updating text.
      m_bRetrievingFriends = false;
      ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorUnknown));
    }
  }

  private void EvReportTournamentScoreFailed(string strLeaderboardID, string strError)
  {
    if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT || !strLeaderboardID.Contains(":GLOB"))
      return;

    m_bRetrievingFriends = false;
    ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorReportingScore));
  }

  protected void EvRetrieveTournamentScoresSuccess(string strLeaderboardID, List<IDServiceFriendData> vScores)
  {
    if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT || !strLeaderboardID.Contains(":GLOB"))
      return;

    // Only the retrieval handlers are detached, so a later retrieval event is ignored until
    // RegisterEventsForScore runs again; the report handlers stay attached.
    IDServiceGameCenter.EventRetrievePlayersScoreSuccess -= new Action<string, List<IDServiceFriendData>>(EvRetrieveTournamentScoresSuccess);
    IDServiceGameCenter.EventRetrievePlayersScoreFailed -= new Action<string, string>(EvRetrieveTournamentScoresFailed);

    m_vCurrentLeaderboard.Clear();
    for (int i = 0; i < vScores.Count; i++)
    {
      m_vCurrentLeaderboard.Add(new GCFriend(vScores[i]));
    }
    // Values 50, 80 and 20 sort to 80, 50, 20 and get ranks 1, 2 and 3; ties keep no guaranteed
    // order.
    m_vCurrentLeaderboard.Sort(new Comparison<GCFriend>(SortFriends));
    for (int i = 0; i < m_vCurrentLeaderboard.Count; i++)
    {
      m_vCurrentLeaderboard[i]._Rank = i + 1;
    }

    m_vCachedLeaderboard = TSingleton<FriendsManager>.singleton.GetCachedSortedTurnamentFriends(GameSettings.SelectedStage);
    if (m_vCachedLeaderboard.Count == 0)
    {
      for (int i = 0; i < m_vCurrentLeaderboard.Count; i++)
      {
        m_vCachedLeaderboard.Add(new GCFriend(m_vCurrentLeaderboard[i]));
      }
    }

    m_bRetrievingFriends = false;
    EvBeatenFriend(m_vCachedLeaderboard, m_vCurrentLeaderboard);

    // An error shows only when both lists are empty, which happens when the service returns no
    // scores and the cache was empty.
    if (m_vCachedLeaderboard.Count + m_vCurrentLeaderboard.Count == 0)
    {
      ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorRetrievingFriends));
    }
    else
    {
      DialogSocialsVisible = false;
      TextErrorVisible = false;
      TextUpdatingVisible = false;
    }

    // Slots are filled only while the dialog is visible.
    if (Visible)
    {
      StartCoroutine(DelayedShowSlots());
    }

    // An empty result leaves the cached ranking untouched, so the next comparison still has a
    // baseline.
    if (m_vCurrentLeaderboard.Count > 0)
    {
      TSingleton<FriendsManager>.singleton.SetCachedSortedTurnamentFriends(GameSettings.SelectedStage, m_vCurrentLeaderboard);
    }
  }

  private void EvRetrieveTournamentScoresFailed(string strLeaderboardID, string strError)
  {
    if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT || !strLeaderboardID.Contains(":GLOB"))
      return;

    IDServiceGameCenter.EventRetrievePlayersScoreSuccess -= new Action<string, List<IDServiceFriendData>>(EvRetrieveTournamentScoresSuccess);
    IDServiceGameCenter.EventRetrievePlayersScoreFailed -= new Action<string, string>(EvRetrieveTournamentScoresFailed);
    m_bRetrievingFriends = false;
    ShowError(TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorUnknown));
  }

  private void EvDialogGameOverEndShowing()
  {
    TSingleton<DialogManager>.singleton.ShowDialog("DialogMobileTournamentFriendsToBeat");
    TSingleton<FadeScreen>.singleton.SetVisble(true);
    TSingleton<FadeScreen>.singleton.Visible = false;
  }

  private int SortFriends(GCFriend cFr1, GCFriend cFr2)
  {
    // Returning 1 when the first value is smaller puts higher scores first.
    if (cFr1._Value < cFr2._Value)
      return 1;
    if (cFr1._Value > cFr2._Value)
      return -1;
    return 0;
  }

  protected override void InitDialog()
  {
    // While waiting, only the updating text is shown and the rest of the setup is skipped.
    if (m_bRetrievingFriends)
    {
      TextUpdatingVisible = true;
      return;
    }

    // If either the Facebook or the platform login is missing, the error shows only when there is
    // also no internet connection; otherwise the socials panel is hidden.
    if (!TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn || !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
    {
      if (!SystemManager.IsInternetConnection)
      {
        ShowError("Error");
      }
      else
      {
        DialogSocialsVisible = false;
      }
    }
    else if (m_vFriendsSlot.Count == 0)
    {
      _TextErrorDescription.text = TSingleton<LocalizationManager>.singleton.GetText(_LIDErrorUnknown);
      TextErrorVisible = true;
    }
    else
    {
      TextUpdatingVisible = false;
      TextErrorVisible = false;
      DialogSocialsVisible = false;
    }
  }

  protected override void EvBtnLoginToGCPressed()
  {
    // Logging in starts a new wait for score results.
    m_bRetrievingFriends = true;
    base.EvBtnLoginToGCPressed();
  }

  /// <summary>
  /// Empty override: scroller clicks do nothing in this dialog.
  /// </summary>
  protected override void EvScrollerClicked(DialogCOScrollerOpt coScroll, int nID, Vector3 vPos, Camera coCamera) {}
}
