/*
 * Adds nothing; on iOS the inherited IDFacebookWrapper_Legacy behavior runs unchanged.
 */
using UnityEngine;


using Prime31;

public class IDFacebookWrapperiOS_Legacy : IDFacebookWrapper_Legacy 
{
}
