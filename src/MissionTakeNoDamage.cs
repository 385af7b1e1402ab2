/*
 * Mission that passes only if the stage is completed without the player's ship taking damage;
 * losing the game fails it.
 */
using UnityEngine;

public class MissionTakeNoDamage : TMission
{
    private bool m_bMissionCompleted = true;
	void OnDestroy()
	{
        Player.EventShipTookDamage-=EventShipTookDamage;
        Stage.EventGameCompleted-=EvGameCompleted;
        Stage.EventGameOver-=EvGameOver;
	}
    private void EventShipTookDamage(Player player)
    {
        // Damage only marks the failure; the mission keeps running until the game ends.
        m_bMissionCompleted = false;
    }
    private void EvGameCompleted()
    {
        EndMission();
    }
    private void EvGameOver()
    { 
        m_bMissionCompleted = false;
        EndMission(); 
    }
    
    public override void StartMission(string strMissionID)
	{
		base.StartMission(strMissionID);
		
        if(!m_bCompleted)     
        {
            Player.EventShipTookDamage+=EventShipTookDamage;
            Stage.EventGameCompleted+=EvGameCompleted;
            Stage.EventGameOver+=EvGameOver;
        }
	}
	public override void EndMission()
	{
        m_bCompleted = m_bMissionCompleted;
        
		base.EndMission();
		
        Player.EventShipTookDamage-=EventShipTookDamage;
        Stage.EventGameCompleted-=EvGameCompleted;
        Stage.EventGameOver-=EvGameOver;
	}
    
    public override void ForceCompleted()
    {
        // Without this, EndMission would copy a false flag over the forced completion.
        m_bMissionCompleted = true;
        base.ForceCompleted();
    }
}
