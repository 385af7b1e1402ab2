/*
 * Empty subclass of IDFacebookWrapper that adds and overrides nothing.
 */
using UnityEngine;



public class IDFacebookWrapperAmazon : IDFacebookWrapper
{
}
