/*
 * Editor-only property attribute that carries a type and a boolean flag; it is applied only in
 * builds that define UNITY_EDITOR.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class AssetPathAttribute : PropertyAttribute
{
    public readonly Type m_SelectedType;
    public readonly bool m_bOnlyResources;

    public AssetPathAttribute(Type cType, bool onlyResources)
    {
        this.m_SelectedType = cType;
        this.m_bOnlyResources = onlyResources;
    }
}
