/*
 * Subclasses IDGameCenterWrapper without overriding anything; its only member is an empty public
 * constructor.
 */
using UnityEngine;

public class IDGameCenterWrapperiOS  : IDGameCenterWrapper
{
    #region Constructors

	public IDGameCenterWrapperiOS() {}

    #endregion
}
