/*
 * Mission that passes when the floored share of destroyed units reaches _PercentToComplete. It is
 * judged once, when the game ends either way.
 */
using UnityEngine;

public class MissionDestroyObjectsPercent : TMission
{
    public int _PercentToComplete = 90;

    public override string Description 
    {
        get
        {
            return string.Format(TSingleton<LocalizationManager>.singleton.GetText(_TextDescriptionID), _PercentToComplete);
        }
    }
    
	void OnDestroy()
	{
        Stage.EventGameOver-=EvGameOver;
        Stage.EventGameCompleted-=EvGameOver;
	}
    public override void StartMission(string strMissionID)
	{
		base.StartMission(strMissionID);
		
        if(!m_bCompleted)
	    {
            Stage.EventGameOver+=EvGameOver;
            Stage.EventGameCompleted+=EvGameOver;
        }
	}
	public override void EndMission()
	{
		base.EndMission();
		
        Stage.EventGameOver-=EvGameOver;
        Stage.EventGameCompleted-=EvGameOver;
	}

    private void EvGameOver()
    {
        // completed
        bool bWasCompleted = m_bCompleted;
        // For example, 17 of 19 units gives 89.47, which floors to 89 and misses the default 90.
        int iPercent = Mathf.FloorToInt((float)Stage.singleton._Stats_UnitsDestroyed / (float)Stage.singleton._Stats_UnitsTotal * 100);
        m_bCompleted = iPercent >= _PercentToComplete;  
        // Only a first completion on a normal stage touches the DialogSelectStage counter, and
        // only from stage 3 on or once that counter is already above 0.
        if(!bWasCompleted && m_bCompleted && GameSettings.IsSelectedNormalStage)
        {
            if(GameSettings.SelectedStage >= 3 || (DialogSelectStage.AskForReviewActivated > 0))
            {
                DialogSelectStage.AskForReviewActivated = 2;
            }
        }
        EndMission();
    }
    
    public override void ForceCompleted()
    {
        // A threshold of 0 lets any later percentage pass, so an end-of-game check cannot undo the
        // forced result.
        _PercentToComplete = 0;
        base.ForceCompleted();
    }
}
