/*
 * Fades every sprite in _Sprites toward full alpha when the zoom event reports level 0, and toward
 * zero for any other level, shaping the fade with _FadeAnim over _FadeTime seconds.
 */
using UnityEngine;


public class BestiarySelector : MonoBehaviour
{
    public float            _FadeTime           = 1.0f;
    public SpriteRenderer[] _Sprites;
    public AnimationCurve   _FadeAnim;

    float                   m_fAlpha            = 0.0f;
    float                   m_fTargetAlpha      = 1.0f;

    float                   m_fTimer            = 0.0f;

    void Awake()
    {
        Bestiary.EventBestiarySetZoom   += EvBestiarySetZoom;
    }

    void OnDestroy()
    {
        Bestiary.EventBestiarySetZoom   -= EvBestiarySetZoom;
    }

    void Update()
    {
        if ( m_fTimer > 0 )
        {
            m_fTimer            -= Time.deltaTime;

            // For example, with _FadeTime 1 and 0.25 seconds left, the curve is sampled at 0.75.
            float fAlpha        = Mathf.Lerp( m_fAlpha, m_fTargetAlpha, _FadeAnim.Evaluate( Mathf.Clamp01( 1 - m_fTimer / _FadeTime ) ) );

            for ( int i = 0; i < _Sprites.Length; ++i )
            {
                var color       = _Sprites[i].color;
                    color.a     = fAlpha;
                _Sprites[i].color   = color;
            }

            

        }

    }
    
    void EvBestiarySetZoom( int nZoom )
    {
        // Starting from the first sprite's current alpha lets an interrupted fade continue without
        // a jump.
        if ( _Sprites.Length > 0 )
            m_fAlpha            = _Sprites[0].color.a;
        m_fTargetAlpha          = nZoom == 0 ? 1 : 0;
        m_fTimer                = _FadeTime;
    }

}
