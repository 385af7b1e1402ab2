using UnityEngine;

public class CloudsCamera : MonoBehaviour
{
    public bool renderClouds;
    public bool enableParticleClouds;
    public MeshFilter cloudsPlane;
    Camera mainCamera;
    public LayerMask cloudsLayerMask;
    public LayerMask unitsLayerMask;

    public GameObject clouds;
    public GameObject particleClouds;

    public Material cameraFxMaterial;
    public int resolution = 128;

    void Start()
    {
        mainCamera = Camera.main;

        if (!renderClouds)
        {
            gameObject.SetActive(false);
            return;
        }

        if (clouds)
        {
            clouds.SetActive(!enableParticleClouds);
        }

        if (particleClouds)
        {
            particleClouds.SetActive(enableParticleClouds);
        }

        camera.enabled = true;

        CreatePlane();

        float aspect = (float)Screen.width / (float)Screen.height;
        float t = (1 - aspect) * 0.5f;

        RenderTexture rt = new RenderTexture(Mathf.RoundToInt(aspect * resolution), resolution, 16, RenderTextureFormat.ARGB32);
        rt.isPowerOfTwo = true;
        rt.Create();

        Material material = cloudsPlane.renderer.material;
        material.mainTexture = rt;

        if (cameraFxMaterial)
        {
            Color tintColor = new Color(0f, 0f, 0f, 0f);

            cameraFxMaterial.SetColor("_FlashColor", tintColor);
            cameraFxMaterial.SetTextureScale("_VignetteTex", new Vector2(aspect, 1f));
            cameraFxMaterial.SetTextureOffset("_VignetteTex", new Vector2(t, 0f));
        }

        camera.targetTexture = rt;

        int cloudsLayerID = 1 << LayerMask.NameToLayer("Clouds");
        camera.cullingMask = cloudsLayerMask;
        mainCamera.cullingMask &= ~cloudsLayerID;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if (cameraFxMaterial)
            Graphics.Blit(src, dst, cameraFxMaterial);
        else
            Graphics.Blit(src, dst);
    }

    void CreatePlane()
    {
        // create the clouds plane to cover the screen from the viewers perspective
        Vector3[] vertices = new Vector3[4];
        Vector2[] uvs = new Vector2[4];
        int[] triangles = new int[6];

        // lower left
        Vector3 screenPos1 = new Vector3(0, 0, 1);
        // upper left
        Vector3 screenPos2 = new Vector3(0, Screen.height, 1);
        // upper right
        Vector3 screenPos3 = new Vector3(Screen.width, Screen.height, 1);
        // lower right
        Vector3 screenPos4 = new Vector3(Screen.width, 0, 1);

        Vector3 parentPos = transform.parent.parent.position;
        vertices[0] = mainCamera.ScreenToWorldPoint(screenPos1) - parentPos;
        vertices[1] = mainCamera.ScreenToWorldPoint(screenPos2) - parentPos;
        vertices[2] = mainCamera.ScreenToWorldPoint(screenPos3) - parentPos;
        vertices[3] = mainCamera.ScreenToWorldPoint(screenPos4) - parentPos;

        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(0, 1);
        uvs[2] = new Vector2(1, 1);
        uvs[3] = new Vector2(1, 0);

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 0;
        triangles[4] = 2;
        triangles[5] = 3;

        Mesh mesh = new Mesh();

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.SetTriangles(triangles, 0);
        mesh.Optimize();
        mesh.RecalculateBounds();

        cloudsPlane.mesh = mesh;
    }
}
