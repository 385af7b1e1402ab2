/*
 * Scrolls textures over time for each ShiftData entry, either by moving a material's texture
 * offset or by adding to the mesh's first or second UV set. Start resolves the material or mesh
 * each entry works on, Update advances them by _ShiftSpeed per second, and OnDestroy destroys the
 * per-renderer material copies used by PRIVATE entries.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ShiftData
{
    public IDT_Enums.EShiftChannels _Shift;
    public string _TextureChannel = "_MainTex";
    public Vector2 _ShiftSpeed;
    public int _MaterialIndex;
    public IDT_Enums.EMaterialInstance _MaterialType;
    public IDT_Enums.EUVChannel _UVChannel;

    [HideInInspector]
    public Material m_Material;
}

public class ZALNORIA_UniversalShifter : MonoBehaviour 
{
    public ShiftData[] _Shifts;

    private Renderer m_CoRenderer;

    private MeshFilter m_CoMeshFilter;
    private Mesh m_Mesh;

    private void Start()
    {
        m_CoRenderer = renderer;
        m_CoMeshFilter = GetComponent<MeshFilter>();

        if (m_CoRenderer)
        {
            foreach (ShiftData Data in _Shifts)
            {
                if (Data._Shift == IDT_Enums.EShiftChannels.TEXTURE)
                {
                    // SHARED changes the material that every renderer using it sees; otherwise the
                    // renderer's own material copy is used and later destroyed in OnDestroy.
                    if (Data._MaterialType == IDT_Enums.EMaterialInstance.SHARED)
                        Data.m_Material = m_CoRenderer.sharedMaterials[Data._MaterialIndex];
                    else
                        Data.m_Material = m_CoRenderer.materials[Data._MaterialIndex];
                }
                else
                {
                    if (m_CoMeshFilter)
                    {
                        // All UV entries share this one mesh.
                        m_Mesh = m_CoMeshFilter.mesh;
                    }
                }
            }
        }
    }

    private void Update()
    {
        foreach (ShiftData Data in _Shifts)
        {
            if (Data._Shift == IDT_Enums.EShiftChannels.TEXTURE)
            {
                Vector2 TexturePos = Data.m_Material.GetTextureOffset(Data._TextureChannel);

                // Speed is in UV units per second: _ShiftSpeed (0.5, 0) moves a full texture width
                // every two seconds.
                TexturePos += Data._ShiftSpeed * Time.deltaTime;

                // Wraps both components once either passes ±1; C# % keeps the sign, so (1.02,
                // -0.5) becomes (0.02, -0.5).
                if (TexturePos.x > 1f || TexturePos.x < -1f || TexturePos.y > 1f || TexturePos.y < -1f)
                {
                    TexturePos.x = TexturePos.x % 1f;
                    TexturePos.y = TexturePos.y % 1f;
                }

                Data.m_Material.SetTextureOffset(Data._TextureChannel, TexturePos);
            }
            else
            {
                if (Data._UVChannel == IDT_Enums.EUVChannel.UV)
                {
                    // Mesh.uv returns an array copy, so the shifted array must be assigned back
                    // for the change to take effect.
                    Vector2[] UV = m_Mesh.uv;

                    for (int i = 0; i < UV.Length; i++)
                    {
                        UV[i] += Data._ShiftSpeed * Time.deltaTime;
                    }

                    m_Mesh.uv = UV;

                    m_CoMeshFilter.mesh = m_Mesh;
                }
                else
                {
                    Vector2[] UV = m_Mesh.uv2;

                    for (int i = 0; i < UV.Length; i++)
                    {
                        UV[i] += Data._ShiftSpeed * Time.deltaTime;
                    }

                    m_Mesh.uv2 = UV;

                    m_CoMeshFilter.mesh = m_Mesh;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (m_CoRenderer)
        {
            foreach (ShiftData Data in _Shifts)
            {
                // Only INSTANCE texture entries own their material; shared ones are left alone.
                if (Data._Shift == IDT_Enums.EShiftChannels.TEXTURE && Data._MaterialType == IDT_Enums.EMaterialInstance.INSTANCE)
                    DestroyImmediate(Data.m_Material);
            }
        }

        if (m_Mesh)
            DestroyImmediate(m_Mesh);
    }
}
