/*
 * Empty ScriptableObject base plus a parameterless marker attribute allowed on classes only.
 */
using System;
using UnityEngine;

public class CustomAsset : ScriptableObject
{
}

[AttributeUsage(AttributeTargets.Class)]
public class CustomAssetAttribute : System.Attribute
{
	public CustomAssetAttribute(){}
}
