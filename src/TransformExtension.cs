/*
 * Transform helpers that find a descendant by name and build a root-to-node path of names.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtension
{
    public static Transform FindChildRecursively(this Transform coTransform, string strChildName)
    {
        // Direct children are checked first, then each child's subtree in turn, so below the first
        // level the first match in child order wins.
        Transform coChild = coTransform.FindChild(strChildName);
        if (coChild)
            return coChild;

        for (int i = 0, count = coTransform.childCount; i < count; ++i)
        {
            if (coChild = coTransform.GetChild(i).FindChildRecursively(strChildName))
                return coChild;
        }

        return null;
    }

    public static string GetHierarhyPath(this Transform coTransform)
    {
        List<string> kNames = new List<string>();
        kNames.Add(coTransform.name);
        Transform coParent = coTransform.parent;
        while (coParent != null)
        {
            kNames.Insert(0, coParent.name);
            coParent = coParent.parent;
        }
        // Example: Button under Panel under Canvas gives Canvas->Panel->Button.
        return string.Join("->", kNames.ToArray());
    }
}
