/*
 * Asset pairing one SOColor asset with a list of materials.
 */
using UnityEngine;

public class SOColorToMaterials : ScriptableObject
{
    public SOColor _Color;

    public Material[] _ConnectedMaterials;
}
