/*
 * Only renames the adapter; every ad call keeps the inert base defaults.
 */
using UnityEngine;

public class IDAdsAdapter_Vungle : IDAdsAdapter
{
    public override string AdapterName
    {
        get { return "Vungle"; }
    }
}
