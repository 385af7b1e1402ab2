/*
 * Declares the iOS wrapper, which adds nothing to its base class.
 */
using UnityEngine;
public class IDFacebookWrapperiOS : IDFacebookWrapper
{
}
