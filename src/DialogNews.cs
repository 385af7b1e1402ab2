/*
 * The news screen between the stage selector and the stage. It shows what HerokuStatistics has
 * prepared: a statistic of the player against a friend, or a friend's news (stage completed with a
 * score). Shown without its Next button (the selector's start button was pressed), it stays for a
 * while once the fade has cleared and then has the loading screen load the picked stage's own scene,
 * whose selector (ShowStageSelector 0) shows it with its Next button. Next raises EventStartNewGame
 * and fades over to the equipment dialog, whose start button starts the stage.
 */
using System;
using System.Collections;
using UnityEngine;

public class DialogNews : TDialog
{
	public static event Action EventStartNewGame;

	[Header("DialogNews")]
	public GameObject	_BtnNext;
	public string		_DialogEquipShip = "DialogEquipShip";
	public float		_TimeToShowNews = 3.0f;
	public float		_TimeToShowNoNews = 0.5f;

	[Header("News")]
	public GameObject	_NewsRoot;
	public TextMesh		_TextTitle;
	public TextMesh		_TextAliasLeft;
	public TextMesh		_TextValueLeft;
	public TextMesh		_TextAliasRight;
	public TextMesh		_TextValueRight;
	public GameObject	_RootRight;
	[LocalizationID]
	public string		_NewsStageCompletedTextID;

	private bool		m_bLeaving = false;

	public override void Awake()
	{
		base.Awake();

		// Hidden before any Start, so that the selector's Start can show it.
		HideDialog();
	}

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		FadeScreen.EventEndShowing -= EvEndFadingToEquipShip;

		base.OnDestroy();
	}

	public override void ShowDialog()
	{
		base.ShowDialog();

		m_bLeaving = false;
		InitNews();

		StopAllCoroutines();
		if (_BtnNext != null && _BtnNext.activeSelf)
		{
			GamePadSetFocus(GetDialogComponent(_BtnNext.name));
		}
		else
		{
			StartCoroutine(DelayedGoToStage());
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
		if (_BtnNext != null && _BtnNext.activeSelf)
			EvBtnNextPressed();

		base.EvKeyESCPressed();
	}

	public override void EvKeyNextPressed()
	{
		if (_BtnNext != null && _BtnNext.activeSelf)
			EvBtnNextPressed();
	}

	void InitNews()
	{
		// A friend's news first: preparing it (after the statistic) puts its friend in the left alias.
		bool bNews = HerokuStatistics.news != null && TSingleton<IDServiceGameCenter>.singleton.GetAppFriend(HerokuStatistics.news.uid) != null;
		bool bStats = !bNews && HerokuStatistics.stats_friend != null;

		if (_NewsRoot != null)
			_NewsRoot.SetActive(bStats || bNews);

		if (bStats)
		{
			HerokuStatistics coStats = HerokuStatistics.singleton;
			SetText(_TextTitle, coStats.Title);
			SetText(_TextAliasLeft, coStats.AliasL);
			SetText(_TextValueLeft, Mathf.RoundToInt(coStats.ValueL).ToString());
			SetText(_TextAliasRight, coStats.AliasR);
			SetText(_TextValueRight, Mathf.RoundToInt(coStats.ValueR).ToString());
			if (_RootRight != null)
				_RootRight.SetActive(true);
		}
		else if (bNews)
		{
			// A friend's news: the stage they completed and their score.
			HerokuStatistics coStats = HerokuStatistics.singleton;
			string strFormat = TSingleton<LocalizationManager>.singleton.GetText(_NewsStageCompletedTextID);
			SetText(_TextTitle, string.IsNullOrEmpty(strFormat) ? string.Empty : string.Format(strFormat, HerokuStatistics.news.s.ToString("D2")));
			SetText(_TextAliasLeft, coStats.AliasL);
			SetText(_TextValueLeft, HerokuStatistics.news.n.ToString());
			if (_RootRight != null)
				_RootRight.SetActive(false);
		}
	}

	void SetText(TextMesh coText, string strText)
	{
		if (coText != null)
			coText.text = strText;
	}

	bool HasNews
	{
		get { return _NewsRoot != null && _NewsRoot.activeSelf; }
	}

	// The way into the stage: after the fade has cleared and the news was seen.
	IEnumerator DelayedGoToStage()
	{
		yield return null;
		while (TSingleton<FadeScreen>.singleton.Visible)
			yield return null;

		float fTime = 0.0f;
		float fTimeToShow = HasNews ? _TimeToShowNews : _TimeToShowNoNews;
		while (fTime < fTimeToShow)
		{
			fTime += Time.unscaledDeltaTime;
			yield return null;
		}

		if (!m_bLeaving)
		{
			m_bLeaving = true;
			FadeScreen.EventEndShowing -= EvEndFadingToStage;
			FadeScreen.EventEndShowing += EvEndFadingToStage;
			TSingleton<FadeScreen>.singleton.Visible = true;
		}
	}

	void EvEndFadingToStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;

		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
	}

	// The way on to the stage in its own scene.
	void EvBtnNextPressed()
	{
		if (m_bLeaving)
			return;
		m_bLeaving = true;

		if (EventStartNewGame != null)
			EventStartNewGame();

		FadeScreen.EventEndShowing -= EvEndFadingToEquipShip;
		FadeScreen.EventEndShowing += EvEndFadingToEquipShip;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToEquipShip()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToEquipShip;

		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog(_DialogEquipShip);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
}
