/*
 * Controls a stage-selection popup made of a difficulty panel and optional alternative panels;
 * Show and SetVisible leave visible only the panel that matches an EPopUpType. Awake funnels every
 * panel's end-of-showing and end-of-hiding callbacks into this component's own two events.
 * UpdateDetails fills the stage name and best-score texts, and the remaining methods pass calls
 * through to _DifficultyMover.
 */
using UnityEngine;
using System;

public class PopUpStageDetails : MonoBehaviour 
{
	public TDifficultyMover _DifficultyMover;

	public DialogSelectStage _DialogSelectStage;

	public TextMesh[] _DetailsStageName;
	public TextMesh[] _DetailsStageScore;

	public string _BonusStageLocalizationID;
	public string _StageLocalizationID;

	public DialogFadeInOut _FadeCommingSoon;
	public DialogFadeInOut _FadeFinishPrevStage;
	public DialogFadeInOut _FadePoll;

	public PopUpTournamentsDetails _PopUpTournament;

	public event Action EventEndShowing;
	public event Action EventEndHiding;

	public enum EPopUpType
	{
		NONE						=	0,
		STAGE_DETAILS				=	1,
		COMMING_SOON				=	2,
		UNLOCK_PREV_STAGE			=	3,
		POLL						=	4,
		TOURNAMENT					=	5,
	}

	void Awake()
	{
		// _DifficultyMover is used without a check, so it must be assigned; the other panels are
		// optional and tested with Unity's object-to-bool check.
		_DifficultyMover._EventEndHiding+=EvEndHiding;
		_DifficultyMover._EventEndShowing+=EvEndShowing;
		if(_FadeCommingSoon)
		{
			_FadeCommingSoon._EvEndHiding+=EvEndHiding;
			_FadeCommingSoon._EvEndShowing+=EvEndShowing;
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage._EvEndHiding+=EvEndHiding;
			_FadeFinishPrevStage._EvEndShowing+=EvEndShowing;
		}
		if(_FadePoll)
		{
			_FadePoll._EvEndHiding+=EvEndHiding;
			_FadePoll._EvEndShowing+=EvEndShowing;
		}
		if(_PopUpTournament)
		{
			_PopUpTournament._Fade._EvEndHiding+=EvEndHiding;
			_PopUpTournament._Fade._EvEndShowing+=EvEndShowing;
		}
	}

	public void UpdateDetails(StageData cStageData,int nSelectedStageIndex,GameSettings.EStageType eStageType)
	{
		// Locked stages and tournaments leave the texts as they were.
		if(cStageData.Unlocked
		   && eStageType!=GameSettings.EStageType.TOURNAMENT)
		{
			_DifficultyMover.Init(cStageData,GameSettings.SelectedDifficulty);
			string sCurrentLocalizationID;
			if(GameSettings.IsSelectedBonusStage)
			{
				sCurrentLocalizationID=_BonusStageLocalizationID;
			}
			else
			{	
				sCurrentLocalizationID=_StageLocalizationID;
			}
			for(int nIdx=0;nIdx<_DetailsStageName.Length;++nIdx)
			{	
				// The name is the localized label plus the one-based stage number in two digits,
				// so index 4 gives 05.
				_DetailsStageName[nIdx].text=TSingleton<LocalizationManager>.singleton.GetText(sCurrentLocalizationID)+" "+(nSelectedStageIndex+1).ToString("D2");
			}

			// The best score is padded to nine digits and grouped in threes: 1234 becomes
			// 000001234, then 000 001234, then 000 001 234.
			string sScoreDetails=PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortStageNamePrefix+(nSelectedStageIndex+1)+"_HiS",0).ToString("D9");
			sScoreDetails=sScoreDetails.Insert(3," ");
			sScoreDetails=sScoreDetails.Insert(7," ");
				
			for(int nIdx=0;nIdx<_DetailsStageScore.Length;++nIdx)
			{	
				_DetailsStageScore[nIdx].text=sScoreDetails;
			}
		}
	}

    public void ShowStageDetails(StageData cStageData,int nSelectedStageIndex)
    {
		_DifficultyMover.Visible=true;
    }

	public bool ShowBtnDifficulty(bool bPlaySfx,StageData cStageData)
	{
		return _DifficultyMover.PlayAnimPressNextDifficulty(cStageData,GameSettings.SelectedDifficulty,bPlaySfx);
	}

	public bool ShowMedalJustCompleted(StageData cStageData,int nSelectedStageIndex)
	{
		return _DifficultyMover.ShowMedalJustCompleted(cStageData,nSelectedStageIndex);
	}

	public void Hide()
	{
		// Only panels that are currently visible are hidden; the tournament popup is told to hide
		// every time.
		if(_DifficultyMover.Visible)
		{
			_DifficultyMover.DisableFxJustCompleted();
			_DifficultyMover.Visible=false;
		}
		if(_FadeCommingSoon && _FadeCommingSoon.Visible)
		{
			_FadeCommingSoon.Visible=false;
		}
		if(_FadeFinishPrevStage && _FadeFinishPrevStage.Visible)
		{
			_FadeFinishPrevStage.Visible=false;
		}
		if(_FadePoll && _FadePoll.Visible)
		{
			_FadePoll.Visible=false;
		}
		if(_PopUpTournament)
		{
			_PopUpTournament.Hide();
		}
	}

	public void Show(StageData cStage,EPopUpType eType)
	{
		// Each panel's visibility comes from whether its type matches, so NONE hides them all; the
		// just-completed effect is turned off unless the difficulty panel is the target.
		_DifficultyMover.Visible=(eType==EPopUpType.STAGE_DETAILS);
		if(eType!=EPopUpType.STAGE_DETAILS)
		{
			_DifficultyMover.DisableFxJustCompleted();
		}

		if(_FadeCommingSoon)
		{
			_FadeCommingSoon.Visible=(eType==EPopUpType.COMMING_SOON);
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage.Visible=(eType==EPopUpType.UNLOCK_PREV_STAGE);
		}
		if(_FadePoll)
		{
			_FadePoll.Visible=(eType==EPopUpType.POLL);
		}
		if(_PopUpTournament)
		{
			if(eType==EPopUpType.TOURNAMENT)
			{
				// The as cast passes null when the stage is not a TournamentStageData.
				_PopUpTournament.Show(cStage as TournamentStageData);
			}
			else
			{
				_PopUpTournament.Hide();
			}
		}
	}

	public void SetVisible(EPopUpType eType)
	{
		// Mirrors Show, but goes through each panel's SetVisible instead of the Visible property.
		_DifficultyMover.SetVisible(eType==EPopUpType.STAGE_DETAILS);
		if(eType!=EPopUpType.STAGE_DETAILS)
		{
			_DifficultyMover.DisableFxJustCompleted();
		}
		if(_FadeCommingSoon)
		{
			_FadeCommingSoon.SetVisible(eType==EPopUpType.COMMING_SOON);
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage.SetVisible(eType==EPopUpType.UNLOCK_PREV_STAGE);
		}
		if(_FadePoll)
		{
			_FadePoll.SetVisible(eType==EPopUpType.POLL);
		}
		if(_PopUpTournament)
		{
			_PopUpTournament.SetVisible(eType==EPopUpType.TOURNAMENT);
		}
	}


	public bool DotsVisible
	{
		set {_DifficultyMover._DotsFadeInOut.Visible=value;}
	}

	public void DotsSetVisible(bool bVisible)
	{
		_DifficultyMover._DotsFadeInOut.SetVisible(bVisible);
	}

	public void EvEndShowingDetails(StageData cStageData)
	{
		_DifficultyMover.EvEndShowingDetails(cStageData);
	}

	void EvEndShowing()
	{
		// The null check skips relaying when nobody is subscribed.
		if(EventEndShowing!=null)
		{
			EventEndShowing();
		}
	}

	void EvEndHiding()
	{
		if(EventEndHiding!=null)
		{
			EventEndHiding();
		}
	}
}
