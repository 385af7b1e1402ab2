/*
 * Mission judged when the game ends: it passes only if the rescued count equals the total, which
 * also holds when a stage has no humans.
 */
using UnityEngine;

public class MissionSaveAllHumans : TMission
{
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
        m_bCompleted = Stage.singleton._Stats_HumanRescued == Stage.singleton._Stats_HumansTotal;  
        EndMission();
    }
}
