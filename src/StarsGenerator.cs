/*
 * Places a one-shot star burst in the level. Once the camera comes within SpawnDistance of this
 * object along z, it asks the bonus manager to emit a number of stars scaled by difficulty at this
 * point, then destroys itself, so each generator fires only once.
 */
using UnityEngine;

public class StarsGenerator : MonoBehaviour
{
    public int StarsToSpawn;
    
    public float SpawnDistance = 5;
    public float StarsSpread = 1;

    private int fast_pos;

    void Start()
    {
        fast_pos = GameCamera.singleton.DistanceToFastPos( transform.position.z );
    }
    void OnEnable()
    {
        if (GameCamera.singleton != null)
            fast_pos = GameCamera.singleton.DistanceToFastPos( transform.position.z );
    }

	// Update is called once per frame
	void Update()
    {
        int pos = fast_pos - GameCamera.singleton.FastPos;

        // A generator more than 15 fast positions ahead of the camera skips the distance test for
        // this frame.
        if (pos > 15)
            return;
        
        if (transform.position.z - GameCamera.singleton.Position.z < SpawnDistance)
        {
            BonusManager.singleton.EmitStarsBold(transform.position, GetStartNo(), StarsSpread, true);

            GameObject.Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawSphere(transform.position, 0.5f);

        Gizmos.DrawLine(transform.position, transform.position - Vector3.forward * SpawnDistance);
        Gizmos.DrawSphere(transform.position - Vector3.forward * SpawnDistance, 0.1f);
    }

    public int GetStartNo()
    {
        // The result is rounded down: 10 stars with a multiplier of 1.5 give 15, and with 0.75
        // give 7.
        return Mathf.FloorToInt(StarsToSpawn * 
                                GlobalGameData.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier);
    }

    //CAUTION: debug only!
    public int DebugGetStartNo(float fStarsMultiplier)
    {
        return Mathf.FloorToInt(StarsToSpawn * fStarsMultiplier);
    }
}
