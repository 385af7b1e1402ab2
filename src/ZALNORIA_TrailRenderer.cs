/*
 * Destroys the GameObject of every assigned pivot in Awake when a quality setting is selected and
 * it turns trails off; otherwise nothing changes.
 */
using UnityEngine;

public class ZALNORIA_TrailRenderer : MonoBehaviour 
{
    public Transform[]  _Pivots;

	private void Awake() 
    {
        if (_Pivots != null && QualityManager._Selected != null && QualityManager._Selected._RenderTrails == false)
        {
            for (int iPivot = 0; iPivot < _Pivots.Length; iPivot++)
            {
                if (_Pivots[iPivot] != null)
                    Destroy(_Pivots[iPivot].gameObject);
            }
        }
    }
}
