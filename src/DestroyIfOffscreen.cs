/*
 * Destroys its object once the camera's fast position minus the object's, plus a water offset,
 * exceeds an aspect-scaled distance; on bonus stages the component removes itself instead.
 */
using UnityEngine;

public class DestroyIfOffscreen : MonoBehaviour
{
    public int _Distance = 8;

    Transform m_CoTransform;

    int m_nDistance;

    void Awake()
    {
        // Computed once, e.g. 8 with a multiplier of 1.3 gives 10.4, rounded up to 11.
        m_nDistance = Mathf.CeilToInt(_Distance * ScreenManager.AspectMultiplier);
    }

    // Use this for initialization
    void Start()
    {
        if (Stage.singleton._BonusStage)
        {
            Destroy(this);
            return;
        }

        m_CoTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_CoTransform)
        {
            int dist_to_cam = GameCamera.singleton.FastPos - GameCamera.singleton.DistanceToFastPos(m_CoTransform.position.z);

            if (dist_to_cam + GameCamera.GetFastPosWaterOffset(m_CoTransform.position) > m_nDistance)
                Destroy (gameObject);
        }
    }
}
