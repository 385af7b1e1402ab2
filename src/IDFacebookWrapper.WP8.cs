/*
 * Empty subclass of IDFacebookWrapper that inherits all its behaviour unchanged.
 */
using UnityEngine;


public class IDFacebookWrapperWP : IDFacebookWrapper
{
}
