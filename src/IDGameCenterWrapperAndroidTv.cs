/*
 * Subclasses IDGameCenterWrapper without overriding anything; its only member is an empty public
 * constructor.
 */
using UnityEngine;

public class IDGameCenterWrapperAndroidTv  : IDGameCenterWrapper
{
    #region Constructors

	public IDGameCenterWrapperAndroidTv() {}

    #endregion
}
