/*
 * Extension helpers that color a TextMesh either through its own color or through its renderer's
 * material color. Some variants keep the current alpha, and some overloads take an SOColor asset.
 */
using UnityEngine;

public static class TextMeshExtension
{
    public static void SetMaterialColor(this TextMesh coTextMesh, Color vColor)
    {
        coTextMesh.GetComponent<Renderer>().material.color = vColor;
    }

    public static void SetMaterialColor(this TextMesh coTextMesh, SOColor vColor)
    {
        SetMaterialColor(coTextMesh, vColor._Color);
    }

    public static Color GetMaterialColor(this TextMesh coTextMesh)
    {
        return coTextMesh.GetComponent<Renderer>().material.color;
    }

    public static void SetColorKeepAlpha(this TextMesh coTextMesh, Color vColor)
    {
        // Example: a current alpha of 0.3 with new red (1,0,0,1) gives (1,0,0,0.3).
        vColor.a = coTextMesh.color.a;
        coTextMesh.color = vColor;
    }

    public static void SetColor(this TextMesh coTextMesh, SOColor vColor)
    {
        coTextMesh.color = vColor._Color;
    }

    public static void SetColorKeepAlpha(this TextMesh coTextMesh, SOColor vColor)
    {
        SetColorKeepAlpha(coTextMesh, vColor._Color);
    }

    public static void SetMaterialAlphaKeepColor(this TextMesh coTextMesh, float fAlpha)
    {
        Color vNewColor = coTextMesh.GetComponent<Renderer>().material.color;
        vNewColor.a = fAlpha;
        coTextMesh.GetComponent<Renderer>().material.color = vNewColor;
    }

    public static float GetWidth(this TextMesh coTextMesh)
    {
        var pGeometry = coTextMesh.GetComponent<Renderer>();
        // Width of the renderer's world-space bounds, so scale and rotation affect it.
        return pGeometry.bounds.size.x;
    }
}
