using UnityEngine;

public class CubeText : MonoBehaviour
{
    public string _Text;
    public float _Size;
    public float _LifeMin;
    public float _LifeMax;
    public Gradient _Color;
    public bool _InitOnStart;

    void Start()
    {
        if (_InitOnStart && CubeFonts.singleton != null)
            CubeFonts.singleton.Generate(_Text, this);
    }

    public void Generate(string text)
    {
        if (CubeFonts.singleton != null)
            CubeFonts.singleton.Generate(text, this);
    }
}
