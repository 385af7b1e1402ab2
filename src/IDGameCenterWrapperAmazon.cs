/// <summary>
/// Game center AmazonWrapper.
/// </summary>
using UnityEngine;
using P31RestKit;
using P31RestKit.MiniJSON;
using P31RestKit.Internal;

public class IDGameCenterWrapperAmazon : IDGameCenterWrapper
{
    public IDGameCenterWrapperAmazon()
    {
    }
}
