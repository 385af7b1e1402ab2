/*
 * Mission that fails as soon as any enemy that is not a Boss is killed, and otherwise passes when
 * the game ends.
 */
using UnityEngine;

public class MissionKillOnlyBoss : TMission
{
    private bool m_bMissionCompleted = true;

    void OnDestroy()
    {
        Enemy.onKilledEvent -= EvEnemyDestroyed;
        Stage.EventGameCompleted -= EvGameOver;
        Stage.EventGameOver -= EvGameOver;
    }

    // callback
    private void EvEnemyDestroyed(Enemy coEnemy)
    {
        // ignore if boss
        if(coEnemy is Boss)
            return;
        // fail mission
        m_bMissionCompleted = false;
        // Ending here unsubscribes all handlers, so later kills and the game end no longer change
        // the result.
        EndMission();
    }
    // callback
    private void EvGameOver()
    {
        EndMission();
    }

	public override void StartMission(string strMissionID)
	{
		base.StartMission(strMissionID);
		
        if(!m_bCompleted)     
        {
            Enemy.onKilledEvent += EvEnemyDestroyed;
            Stage.EventGameCompleted += EvGameOver;
            Stage.EventGameOver += EvGameOver;
        }
	}
	public override void EndMission()
	{
        // Copies the local verdict before the base class persists it, so the base stores this
        // mission's result.
        m_bCompleted = m_bMissionCompleted;
        
		base.EndMission();
		
        Enemy.onKilledEvent -= EvEnemyDestroyed;
        Stage.EventGameCompleted -= EvGameOver;
        Stage.EventGameOver -= EvGameOver;
	}
}
