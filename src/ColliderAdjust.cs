using UnityEngine;

public class ColliderAdjust : MonoBehaviour
{
    Transform                   m_Target;

    public Transform            _Anchor;
    public bool                 _MimicRotation;
    public Vector3              _MimicVector;
    public float                _ScaleChangeFactor;

    Transform                   m_CoTransform;
    // -----------------------------------------------

    // initialize the object
    void Start()
    {
        if (GameCamera.singleton == null)
        {
            enabled = false;
            return;
        }

        // if there's a main camera, set it as the target
        if (Camera.main)
        {
            m_Target = Camera.main.transform;
        }

        m_CoTransform = transform;

		if (_Anchor == null && collider != null)
		{
			_Anchor = m_CoTransform;
		}
    }


    void LateUpdate()
    {
        if (Stage.singleton._BonusStage == false)
        {
            Vector3 anchor_pos = _Anchor.position;
            anchor_pos.z += GameCamera.GetFastPosOffset(anchor_pos);

            float distA = anchor_pos.z - GameCamera.singleton.Position.z;
            if (distA < -10.0f || distA > 11.0f)
                return;
        }

        if (m_Target)
        {
            // follow the target
            m_CoTransform.position = GameCamera.singleton.GetMainPlanePosition(_Anchor.position);

            if (_MimicRotation)
            {
                Vector3 eulerAngles = _Anchor.eulerAngles;
                if (eulerAngles.x > 180)
                    eulerAngles.x -= 360;
                if (eulerAngles.y > 180)
                    eulerAngles.y -= 360;
                if (eulerAngles.z > 180)
                    eulerAngles.z -= 360;

                m_CoTransform.eulerAngles = Vector3.up * (
                                                 eulerAngles.x * _MimicVector.x +
                                                 eulerAngles.y * _MimicVector.y +
                                                 eulerAngles.z * _MimicVector.z
                                               );
            }

            if (_ScaleChangeFactor != 0)
            {
                m_CoTransform.localScale = Vector3.one + Vector3.one * _Anchor.position.y * _ScaleChangeFactor;
            }
        }

        // if there's no target because the main camera didn't spawn at the Start, try fetching it again, to make sure
        else if (Camera.main)
        {
            m_Target = Camera.main.transform;
        }
    }
}
