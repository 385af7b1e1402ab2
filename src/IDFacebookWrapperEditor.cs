/*
 * Declares the editor wrapper, which adds nothing to its base class.
 */
using UnityEngine;
public class IDFacebookWrapperEditor : IDFacebookWrapper
{
}
