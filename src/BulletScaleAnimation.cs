/*
 * Plays _Animation once over 1/_Speed seconds, scaling the object by the curve times _BaseScale
 * and Scale, then disables itself.
 */
using UnityEngine;

public class BulletScaleAnimation : MonoBehaviour 
{
    public AnimationCurve _Animation;

    public float _Speed = 1;

    public float _BaseScale = 1;

    private float m_fTimer = 0;
    private float m_fScale = 1;

    private Transform m_CoTransform;

    void Awake()
    {
        m_CoTransform = transform;
        m_fScale = _BaseScale;

        SetScale(_Animation.Evaluate(0));
    }

    /// <summary>
    /// Example: value 2 with _BaseScale 0.5 gives a multiplier of 1.
    /// </summary>
    public float Scale { set { m_fScale = value*_BaseScale; } }

    private void SetScale(float fScale)
    {
        m_CoTransform.localScale = Vector3.one * fScale;
    }

    void Update()
    {
        m_fTimer += _Speed * Time.deltaTime;

        // Clamping holds the curve's end value once the timer passes 1; e.g. _Speed 2 finishes
        // after 0.5 s.
        float fRatio = _Animation.Evaluate(Mathf.Clamp01(m_fTimer));
        SetScale(fRatio*m_fScale);

        // Disable script when the animation is finished
        if (m_fTimer >= 1)
        {
            enabled = false;
        }
    }
}
