/*
 * The summary at the end of a stage (its object is "DialogSummaryStage", which Stage fetches).
 * When the game-over dialog has covered the stage it is shown (tournament stages have their own
 * friends dialog instead) and makes the stage's results its own: the stars gathered in the stage
 * are saved with the player's stars, a better score becomes the stage's high score
 * (EventNewHiScore) and is reported to the game service; in the tutorial's first steps, stars that
 * buy an upgrade move the tutorial on to the upgrade shop. Once the fade has cleared its counters
 * count up one after the other (EventStartAnimation): score, stars of the stage, enemies
 * destroyed, humans rescued and the player's stars. Next (or back) first hurries the counting,
 * then fades over to the friends to beat, which lead on to the stage selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogStageSummary : TDialog
{
	public static event Action<int> EventNewHiScore;
	public static event Action EventStartAnimation;
	public static event Action EventEndHiding;

	[Header("DialogStageSummary")]
	public ScoreCounter		_CounterScore;
	public ScoreCounter		_CounterStars;
	public ScoreCounter		_CounterDestroyed;
	public ScoreCounter		_CounterHumans;
	public ScoreCounter		_CounterStarsBank;
	public GameObject		_NewHiScore;
	public float			_FastForwardSpeed = 4.0f;
	public string			_NextDialog = "DialogMobileStageFriendsToBeat";

	private List<ScoreCounter>	m_vCounters = new List<ScoreCounter>();
	private int				m_nCountingIndex = -1;
	private bool			m_bNewHiScore = false;
	private bool			m_bShown = false;
	private bool			m_bLeaving = false;

	public override void Awake()
	{
		base.Awake();

		AddCounter(_CounterScore);
		AddCounter(_CounterStars);
		AddCounter(_CounterDestroyed);
		AddCounter(_CounterHumans);
		AddCounter(_CounterStarsBank);

		DialogGameOver.EventEndShowing += EvDialogGameOverEndShowing;

		HideDialog();
	}

	public override void OnDestroy()
	{
		DialogGameOver.EventEndShowing -= EvDialogGameOverEndShowing;
		FadeScreen.EventEndShowing -= EvEndFadingToNextDialog;

		for (int i = 0; i < m_vCounters.Count; ++i)
		{
			if (m_vCounters[i] != null)
				m_vCounters[i].EventEndCounting -= EvCounterEndCounting;
		}

		base.OnDestroy();
	}

	void AddCounter(ScoreCounter coCounter)
	{
		if (coCounter != null)
		{
			m_vCounters.Add(coCounter);
			coCounter.EventEndCounting += EvCounterEndCounting;
		}
	}

	#region TDialog
	public override void ShowDialog()
	{
		base.ShowDialog();

		m_bShown = true;
		m_bLeaving = false;
		InitDialog();

		StopAllCoroutines();
		StartCoroutine(DelayedStartCounting());

		GamePadSetFocus(GetDialogComponent("BtnNext"));
	}

	public override void EvEndHiding()
	{
		base.EvEndHiding();

		if (m_bShown)
		{
			m_bShown = false;

			if (EventEndHiding != null)
				EventEndHiding();
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnNext":
				EvBtnNextPressed();
				break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnNextPressed();

		base.EvKeyESCPressed();
	}

	public override void EvKeyNextPressed()
	{
		EvBtnNextPressed();
	}
	#endregion

	// The stage is over and covered: the summary comes in under a fade.
	void EvDialogGameOverEndShowing()
	{
		if (GameSettings.IsSelectedTournamentStage)
			return;

		ShowDialog();
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	void InitDialog()
	{
		Stage coStage = Stage.singleton;

		int nScore = coStage != null ? coStage.Points : 0;
		int nStarsMultiplier = BillingManager.IAPStarsMultiplier ? 2 : 1;
		int nStageStars = coStage != null ? coStage._Stats_StarsCollected * nStarsMultiplier : 0;
		int nStageStarsTotal = coStage != null ? coStage._Stats_StarsTotal * nStarsMultiplier : 0;

		// The stars were gathered into the player's stars during the stage; here they are saved.
		SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		int nStarsBank = SaveGame.CurrentNumCollectedStars;

		// The tutorial's stage played: once the stars buy an upgrade, the selector leads to the upgrade shop.
		if (SaveGame.ShowTutorial == (int)TutorialMode.TutorialUpgShop)
		{
			DialogUpgradeShop coShop = TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShop") as DialogUpgradeShop;
			if (coShop != null && coShop.IsNewThingToBuy(nStarsBank))
				SaveGame.ShowTutorial = (int)TutorialMode.HangarWaiting;
		}

		// The stage's high score.
		m_bNewHiScore = false;
		if (!GameSettings.IsSelectedTournamentStage)
		{
			string strKey = GameSettings.ShortSelectedStageName + "_HiS";
			if (nScore > PlayerPrefsWrapper.GetIntSecure(strKey, 0))
			{
				PlayerPrefsWrapper.SetIntSecure(strKey, nScore);
				m_bNewHiScore = true;

				if (EventNewHiScore != null)
					EventNewHiScore(nScore);
			}
		}

		ReportScore();

		if (_NewHiScore != null)
			_NewHiScore.SetActive(false);

		if (_CounterScore != null)
			_CounterScore.Init(0, nScore);
		if (_CounterStars != null)
			_CounterStars.Init(0, nStageStars, Mathf.Max(nStageStars, nStageStarsTotal));
		if (_CounterDestroyed != null)
			_CounterDestroyed.Init(0, coStage != null ? Percent(coStage._Stats_UnitsDestroyed, coStage._Stats_UnitsTotal) : 0);
		if (_CounterHumans != null)
			_CounterHumans.Init(0, coStage != null ? coStage._Stats_HumanRescued : 0, coStage != null ? Mathf.Max(coStage._Stats_HumanRescued, coStage._Stats_HumansTotal) : 0);
		if (_CounterStarsBank != null)
			_CounterStarsBank.Init(Mathf.Max(0, nStarsBank - nStageStars), nStarsBank);

		m_nCountingIndex = -1;
	}

	static int Percent(int nValue, int nTotal)
	{
		if (nTotal <= 0)
			return 0;
		return Mathf.Clamp(Mathf.FloorToInt(100.0f * nValue / nTotal), 0, 100);
	}

	// The friends dialog shows the players around this one by the global high score.
	void ReportScore()
	{
		if (!TSingleton<IDServiceGameCenter>.IsSingletonCreated || !TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
			return;

		int nGlobalHiScore = GlobalGameData.GlobalHiScore;
		if (TSingleton<IDGameCenterWrapper>.IsSingletonCreated)
			TSingleton<IDGameCenterWrapper>.singleton.ReportScore(nGlobalHiScore, "GlobalHS", true);
		TSingleton<IDServiceGameCenter>.singleton.ReportScore("GlobalHS_SF", nGlobalHiScore);
	}

	IEnumerator DelayedStartCounting()
	{
		yield return null;
		while (TSingleton<FadeScreen>.singleton.Visible)
			yield return null;

		if (EventStartAnimation != null)
			EventStartAnimation();

		StartNextCounter();
	}

	bool IsCounting
	{
		get { return m_nCountingIndex >= 0 && m_nCountingIndex < m_vCounters.Count; }
	}

	void StartNextCounter()
	{
		++m_nCountingIndex;

		if (m_nCountingIndex < m_vCounters.Count)
		{
			m_vCounters[m_nCountingIndex].StartAnim();
		}
		else if (m_bNewHiScore && _NewHiScore != null)
		{
			_NewHiScore.SetActive(true);
		}
	}

	void EvCounterEndCounting()
	{
		if (IsCounting)
			StartNextCounter();
	}

	void EvBtnNextPressed()
	{
		if (m_bLeaving)
			return;

		// First press while counting: the rest of the counting goes faster.
		if (IsCounting)
		{
			for (int i = m_nCountingIndex; i < m_vCounters.Count; ++i)
				m_vCounters[i].FastForward(_FastForwardSpeed);
			return;
		}

		m_bLeaving = true;
		StopAllCoroutines();

		FadeScreen.EventEndShowing -= EvEndFadingToNextDialog;
		FadeScreen.EventEndShowing += EvEndFadingToNextDialog;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToNextDialog()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToNextDialog;

		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog(_NextDialog);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
}
