/*
 * Blows up a linked enemy after a random delay, with no points awarded, once the camera's fast
 * position comes within 10 units of it. The game start records the enemy's fast position and arms
 * the check in Update. The listed objects are destroyed only when the enemy dies some other way.
 */
using UnityEngine;

public class Detonator : MonoBehaviour
{
    public Enemy _DetonateEnemy;
    public Vector2 _DelayMinMax;
    public GameObject[] _DestroyObjects;

    bool m_bVisible = true;

    int m_nFastPos;

    void Awake()
    {
        Stage.EventStartGame += EvStartGame;
        _DetonateEnemy.EventEnemyDestroyed += EvEnemyDestroyed;
    }

    void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        _DetonateEnemy.EventEnemyDestroyed -= EvEnemyDestroyed;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bVisible == false)
        {
            int the_dist = m_nFastPos - GameCamera.singleton.FastPos;
            if (the_dist < 10)
            {
                // Setting the flag back stops Update from scheduling Detonate a second time.
                m_bVisible = true;
                float delay = Random.Range(_DelayMinMax.x, _DelayMinMax.y);
                Invoke("Detonate", delay);
            }
        }
    }

    void Detonate()
    {
        // Unsubscribing first keeps this self-made destruction from also destroying
        // _DestroyObjects.
        _DetonateEnemy.EventEnemyDestroyed -= EvEnemyDestroyed;
        _DetonateEnemy.points = 0;
        _DetonateEnemy.TakeDamage(1000);
    }

    void EvStartGame()
    {
        m_nFastPos = GameCamera.singleton.DistanceToFastPos(_DetonateEnemy.Position.z);

        m_bVisible = false;
    }

    void EvEnemyDestroyed()
    {
        foreach (GameObject go in _DestroyObjects)
        {
            if (go)
            {
                Destroy(go);
            }
        }
    }
}
