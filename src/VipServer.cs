/*
 * Spawns one VIP object at stage start when a VIP offer is available and the selected stage is the
 * VIP stage. Child transforms of this object are the candidate spawn points; one is picked at
 * random, and the editor marks each with an icon.
 */
using UnityEngine;

public class VipServer : MonoBehaviour
{
    public GameObject VipPrefab;

    void Start()
    {
        if (Promocje.singleton != null && Promocje.singleton.isVipAvailable())
        {
            int vipStage = Promocje.singleton.getVipStage();
            if (GameSettings.SelectedStage == vipStage)
            {
                PlaceVip();
            }
        }
    }

    void PlaceVip()
    {
        if (gameObject.transform.childCount == 0)
        {
            return;
        }

        // Integer Random.Range excludes the upper bound, so every child index can be chosen.
        int index = Random.Range(0, gameObject.transform.childCount);

        GameObject prefab = (GameObject)Instantiate(VipPrefab, gameObject.transform.GetChild(index).position, Quaternion.identity);
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i != gameObject.transform.childCount; ++i)
        {
            Gizmos.DrawIcon(gameObject.transform.GetChild(i).position, "vip_icon.png");
        }
    }
}
