/*
 * Mission that passes when the floored share of collected stars reaches _PercentStarsToComplete.
 * It is judged once, on game over or game completion, and then ended.
 */
using UnityEngine;

public class MissionCollectStarsPercent : TMission
{
    public int _PercentStarsToComplete = 90;

    public override string Description 
    {
        get
        {
            return string.Format(TSingleton<LocalizationManager>.singleton.GetText(_TextDescriptionID), _PercentStarsToComplete);
        }
    }
    
	void OnDestroy()
	{
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted-=EvGameOver;
	}
    public override void StartMission(string strMissionID)
	{
		base.StartMission(strMissionID);
		
        if(!m_bCompleted)
        {
            Stage.EventGameOver += EvGameOver;
            Stage.EventGameCompleted+=EvGameOver;
        }
	}
	public override void EndMission()
	{
		base.EndMission();
		
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted-=EvGameOver;
	}

    private void EvGameOver()
    {
        // completed
        if(Stage.singleton._Stats_StarsTotal > 0)
        {
            // With no stars in the stage, the result stays as loaded from storage, which is false
            // whenever these handlers were subscribed.
            m_bCompleted = Stage.singleton._Stats_StarsCollected >= Stage.singleton._Stats_StarsTotal;
            // Floored, so 27 of 30 stars gives 90 and passes the default 90, while 26 of 30 gives
            // 86 and fails.
            int iPercent = Mathf.FloorToInt((float)Stage.singleton._Stats_StarsCollected / (float)Stage.singleton._Stats_StarsTotal * 100);
            m_bCompleted = iPercent >= _PercentStarsToComplete;
        }
        EndMission();
    }
}
