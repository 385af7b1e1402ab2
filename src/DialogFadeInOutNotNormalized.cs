/*
 * Samples the curve in seconds rather than 0 to 1: halfway through a 2-second fade it reads the
 * curve at 1.0.
 */
using UnityEngine;

public class DialogFadeInOutNotNormalized : DialogFadeInOut
{
    //////////////////////////////////////////////////
    protected override float Evaluate(float fNormalizedTime)
    {
        return _Animation.Evaluate(fNormalizedTime * _FadeInOutTime);
    }
}
