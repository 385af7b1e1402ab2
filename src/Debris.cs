/*
 * Reacts to the debris entering a trigger. Against a ground-layer collider it may spawn the ground
 * effect and then destroys the debris. Against a water-layer collider it may spawn the water
 * effect and removes the rigidbody and collider, which leaves the object where it is.
 */
using UnityEngine;

public class Debris : MonoBehaviour
{
    public LayerMask _GroundLayerMask;
    public LayerMask _WaterLayerMask;
    public GameObject _GroundHitFx;
    public GameObject _WaterHitFx;

	void OnTriggerEnter(Collider other)
    {
        // Turns the layer index into a one-bit mask so it can be ANDed with the inspector
        // LayerMasks, e.g. layer 4 gives 16.
        int other_layer_mask = 1 << other.gameObject.layer;
        bool showFx = true;

        if (QualityManager._Selected != null)
        {
            // reducing fx count on low quality to prevent crashing
            if (QualityManager._Selected._QualityLevel <= CustomQualityLevel.Low)
            {
                showFx = Random.value < 0.5f;
            }
        }

        if ((other_layer_mask & _GroundLayerMask.value) != 0)
            if (_GroundHitFx != null)
            {
                if (showFx)
                {
                    // Both effects are parented under the pool manager's transform, not under the
                    // debris.
                    GameObject fx = (GameObject)Instantiate(_GroundHitFx, transform.position, Quaternion.identity);
                    fx.transform.parent = PoolManager.singleton.transform;
                }

                Destroy(gameObject);
            }
        
        if ((other_layer_mask & _WaterLayerMask.value) != 0)
            if (_WaterHitFx != null)
            {
                if (showFx)
                {
                    GameObject fx = (GameObject)Instantiate(_WaterHitFx, transform.position, Quaternion.identity);
                    fx.transform.parent = PoolManager.singleton.transform;
                }
                Destroy(rigidbody);
                Destroy(collider);
            }
	}
}
