/*
 * Subclasses IDGameCenterWrapper without overriding anything; its only member is an empty public
 * constructor.
 */
using UnityEngine;

public class IDGameCenterWrapperWP : IDGameCenterWrapper
{
    #region Constructors

	public IDGameCenterWrapperWP() {}

    #endregion
}
