/*
 * Draws editor gizmos for the child hierarchy as a skeleton. Each descendant gets a wire sphere
 * and a line to its parent, and leaf transforms also get a stub five bone sizes long along their
 * negative right axis.
 */
using UnityEngine;

public class DisplayBones : MonoBehaviour
{
    public Color _Color = Color.red;
    public float _BoneSize = 1.0f;

    void OnDrawGizmos() 
    {
        Gizmos.color = _Color;
        Transform[] all_transforms = GetComponentsInChildren<Transform>();
        foreach (Transform t in all_transforms)
        {
            if (t != transform)
            {
                if (t.parent)
                {
                    Gizmos.DrawWireSphere(t.position, _BoneSize);
                    Gizmos.DrawLine(t.position, t.parent.position);

                    if (t.childCount == 0)
                    {
                        Gizmos.DrawLine (t.position, t.position - (t.right * _BoneSize * 5.0f));
                    }
                }
            }
        }
    }
}
