/*
 * Renames the adapter and keeps the base behaviour; its Start override only calls the base.
 */
using UnityEngine;

public class IDAdsAdapter_Offline : IDAdsAdapter
{
    public override string AdapterName
    {
        get { return "Offline"; }
    }

    protected override void Start()
    {
        base.Start();
    }
}
