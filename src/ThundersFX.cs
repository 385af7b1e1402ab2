/*
 * Renders a lightning flash as a full-screen overlay. Each LateUpdate, a hidden grab camera
 * renders the scene into a quarter-size texture. That texture is blurred horizontally and then
 * vertically, and the storm material turns it into a thunder texture shown on a quad seen only by
 * an overlay camera. Thunder plays a random sound and calls Flash, which stores the colour and
 * brightness, restarts the timer and enables the component. LateUpdate then animates the colour's
 * alpha along the curve and disables the component once the animation time has passed, unless
 * debug mode keeps it on. Textures and cameras exist only if Awake finds a storm shader and
 * image-effect support.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class ThundersFX : MonoBehaviour 
{
    /// <summary>
    /// Shader for the material that turns the blurred grab into the thunder texture; Awake disables
    /// the component if it is unassigned.
    /// </summary>
    public Shader _StormShader;

    public Shader _OverlayShader;

    public Shader _BlurShader;

	/// <summary>
	/// Passed to the storm material's _Brightness float when Thunder calls Flash.
	/// </summary>
	[Range(0, 1)]
    public float _Brightness=0.1f;

    public Color _FilterColor;

    /// <summary>
    /// Sampled with elapsed seconds divided by _AnimationTime, and the result becomes the flash
    /// colour's alpha; with _AnimationTime 1, 0.25 s after a flash the curve is read at 0.25.
    /// </summary>
    public AnimationCurve _Animation;

    public float _AnimationTime=1f;

    /// <summary>
    /// Thunder picks one of these sound objects at random for each flash and skips sound when the
    /// array is empty.
    /// </summary>
    public GameObject[] _ThunderSfx=null;

    /// <summary>
    /// x is the lower and y the upper bound handed to Random.Range.
    /// </summary>
    public Vector2 _ThunderSfxPitchMinMax=new Vector2(0.8f,1.2f);

    public Vector2 _ThunderSfxVolumeMinMax=new Vector2(0.8f,1f);

    #region Unity_LifeCicle

    /// <summary>
    /// Created on first access with HideAndDontSave, so it is not saved with the scene and
    /// OnDestroy must destroy it explicitly; the overlay and blur properties below follow the same
    /// pattern.
    /// </summary>
    private Material material
    {
        get
        {
            if(!m_StormMaterial)
            {
                m_StormMaterial = new Material(_StormShader);
                m_StormMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_StormMaterial;
        }
    }

    private Material overlayMaterial
    {
        get
        {
            if(!m_OverlayMaterial)
            {
                m_OverlayMaterial = new Material(_OverlayShader);
                m_OverlayMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_OverlayMaterial;
        }
    }

    private Material blurMaterial
    {
        get
        {
            if(!m_BlurMaterial)
            {
                m_BlurMaterial = new Material(_BlurShader);
                m_BlurMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_BlurMaterial;
        }
    }
    
    void Awake() 
    {
        // The 60 fps cap applies only while no quality selection exists.
        if(QualityManager._Selected==null)
            Application.targetFrameRate=60;

        // Returning before InitializeCamerasAndTextures leaves no textures or cameras, and the
        // disabled component runs no LateUpdate.
        if (!_StormShader || !SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        InitializeCamerasAndTextures();
    }

    private void OnDestroy()
    {
        if(m_RenderTexture)
        {
            DestroyImmediate(m_RenderTexture);
            m_RenderTexture=null;
        }
        
        if(m_ThunderTexture)
        {
            DestroyImmediate(m_ThunderTexture);
            m_ThunderTexture=null;
        }
        
        if(m_BlurTempTexture)
        {
            DestroyImmediate(m_BlurTempTexture);
            m_BlurTempTexture=null;
        }
        
        if(m_StormMaterial)
        {
            DestroyImmediate(m_StormMaterial);
            m_StormMaterial=null;
        }
        if(m_OverlayMaterial)
        {
            DestroyImmediate(m_OverlayMaterial);
            m_OverlayMaterial=null;
        }
        if(m_BlurMaterial)
        {
            DestroyImmediate(m_BlurMaterial);
            m_BlurMaterial=null;
        }
        
        if(m_GrabCamera)
        {
            DestroyImmediate(m_GrabCamera);
        }
        if(m_OverlayCamera)
        {
            DestroyImmediate(m_OverlayCamera);
        }
    }

    #endregion

    private void InitializeCamerasAndTextures()
    {
        // The quad is put on the FX layer and the overlay camera culls everything else; if FX is
        // layer 8, the mask 1<<8 is 256.
        int fxLayer = LayerMask.NameToLayer("FX");

        // Texture width and height have been set to 1/4 of the screen manager dimensions. Not the cleanest approach,
        // but works fine using RenderTexture Width and Height as parameter in the Shader used by the plane.
        int textureWidth=ScreenManager.Width/4;
        int textureHeight=ScreenManager.Height/4;

        // Only the grab texture gets a 16-bit depth buffer, because a camera renders scene
        // geometry into it, while the other two only receive blits.
        m_RenderTexture=CreateTexture(ref m_RenderTexture, textureWidth, textureHeight, 16);
        m_ThunderTexture=CreateTexture(ref m_ThunderTexture, textureWidth, textureHeight);
        m_BlurTempTexture=CreateTexture(ref m_BlurTempTexture, textureWidth, textureHeight);

        GameObject objRt=null;
        Camera camRt=null;

        // Grab Camera. This camera is parented to this script transform. Copies the main camera configuration.
        // This camera will render using a Render Texture.
        if(!m_GrabCamera)
        {
            objRt=new GameObject("GrabCamera", typeof(Camera));
            camRt=objRt.GetComponent<Camera>();
            // Copies the same camera config
            camRt.fieldOfView=this.camera.fieldOfView;
            camRt.nearClipPlane=this.camera.nearClipPlane;
            camRt.farClipPlane=this.camera.farClipPlane;
            camRt.cullingMask=this.camera.cullingMask;
            camRt.clearFlags=this.camera.clearFlags;
            camRt.backgroundColor=this.camera.backgroundColor;
            // Left disabled so Unity never renders it on its own; LateUpdate calls Render once per
            // frame instead.
            camRt.enabled=false; // Must be disabled
            // Set parent
            objRt.transform.parent=this.transform;
            camRt.transform.localRotation=Quaternion.identity;
            camRt.transform.localPosition=Vector3.zero;
            // Target Texture
            camRt.targetTexture=m_RenderTexture;

            m_GrabCamera=camRt;
        }

        // Overlay Camera. This camera is parented to this script transform. This camera has a quad object
        // as member showing the thunder texture.
        if(!m_OverlayCamera)
        {
            // Object
            objRt=GameObject.CreatePrimitive(PrimitiveType.Quad);
            objRt.AddComponent<Camera>();
            objRt.name="FX";
            Destroy(objRt.collider);
            // Camera
            camRt=objRt.camera;
            camRt.orthographic=true;
            // An orthographic size of 0.5 with aspect 1 gives a 1x1-unit view, the size of the
            // built-in quad, so the quad at the camera's own origin fills the view; the near plane
            // of -1 keeps it inside the clip range.
            camRt.orthographicSize=0.5f;
            objRt.layer=fxLayer;
            camRt.cullingMask=1<<fxLayer;
            // Drawing one depth above the main camera with no clearing lays the flash over the
            // finished frame.
            camRt.depth=this.camera.depth+1;
            camRt.clearFlags=CameraClearFlags.Nothing;
            camRt.useOcclusionCulling=false;
            camRt.nearClipPlane=-1;
            camRt.farClipPlane=1;
            // Set parent
            camRt.transform.parent=this.transform;
            camRt.transform.localRotation=Quaternion.identity;
            camRt.transform.localPosition=Vector3.zero;
            // Material
            camRt.renderer.material=overlayMaterial;
            // Binding the thunder texture here links the final blit of LateUpdate to what the quad
            // shows.
            camRt.renderer.material.mainTexture=m_ThunderTexture;

            // Set custom aspect ratio
            camRt.aspect=1;

            m_OverlayCamera=camRt;
        }
    }

    /// <summary>
    /// When rt is missing or its size differs from the request, destroys the old texture and
    /// creates a new ARGB32 texture of the requested size and depth.
    /// </summary>
    private RenderTexture CreateTexture(ref RenderTexture rt, int width, int height, int depth=0)
    {
        RenderTexture newRt = null;

        if (rt == null || rt.width != width || rt.height != height)
        {
            if(rt)
            {
                DestroyImmediate (rt);
            }
            
            newRt= new RenderTexture (width, height, depth, RenderTextureFormat.ARGB32);
            newRt.Create();
            newRt.hideFlags = HideFlags.HideAndDontSave;
        }

        return newRt;
    }

    #region Public_Interface

    [ContextMenu("Thunder")]
    public void Thunder()
    {
        // pitch and volume randomization
        if(_ThunderSfx.Length>0)
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays
            // between 0 and Length-1.
            GameObject sfx=_ThunderSfx[Random.Range(0, _ThunderSfx.Length)];
            float pitch=Random.Range(_ThunderSfxPitchMinMax.x, _ThunderSfxPitchMinMax.y);
            float volume=Random.Range(_ThunderSfxVolumeMinMax.x, _ThunderSfxVolumeMinMax.y);

            TSingleton<SfxManager>.singleton.PlayForced(sfx, volume, pitch);
        }

        Flash(_FilterColor, _Brightness);
    }

    public void Flash(Color color, float brightness)
    {
        m_Color=color;
        m_fBrightness=brightness;

        // Resetting to zero restarts the curve from its start, even if a flash is already playing.
        m_fTimer=0;

        Enable(true);
    }

    #endregion

    #region Unity_Updated

    void LateUpdate() 
    {
        m_fTimer += Time.deltaTime;

        if(m_fTimer>=0)
        {
            float ratio=m_fTimer/_AnimationTime;
            
            m_Color.a = _Animation.Evaluate(ratio);
            
            // The component disables itself, which stops these updates until the next Flash
            // re-enables it.
            if(m_fTimer>_AnimationTime)
            {
                Enable(false);
            }
        }
        else
        {
            m_Color.a=0;
        }

        // Debug Updated
        if(_DebugMode && Application.isPlaying)
        {
            UpdatedDebug();
        }
        
        // Rendering and blitting run only in play mode and after Awake has created the textures.
        if(!Application.isPlaying || !m_RenderTexture)
            return;
        
        // Render texture
        m_GrabCamera.Render();
        
        // Main texture and Blur
        material.mainTexture=m_RenderTexture;
        material.SetFloat("_Brightness",m_fBrightness);
        material.color=m_Color;
        
        int width=m_RenderTexture.width;
        int height=m_RenderTexture.height;
        
        // 1 2 3 tex size
        blurMaterial.SetFloat("H_OFFSET_1",1/(float)width);
        blurMaterial.SetFloat("H_OFFSET_2",2/(float)width);
        blurMaterial.SetFloat("H_OFFSET_3",3/(float)width);
        
        blurMaterial.SetFloat("V_OFFSET_1",1/(float)height);
        blurMaterial.SetFloat("V_OFFSET_2",2/(float)height);
        blurMaterial.SetFloat("V_OFFSET_3",3/(float)height);
        
        // Blur x and y
        Graphics.Blit(m_RenderTexture, m_BlurTempTexture, blurMaterial, 0);
        Graphics.Blit(m_BlurTempTexture, m_RenderTexture, blurMaterial, 1);
        
        // Processed texture
        Graphics.Blit(m_RenderTexture, m_ThunderTexture, material);
    }

    private void UpdatedDebug()
    {
        // In debug mode, Thunder fires again once two seconds have passed, which resets the timer,
        // so flashes repeat about every two seconds.
        if(m_fTimer>=2)
        Thunder();
    }

    #endregion

    private void Enable(bool enable)
    {
        // In debug mode the component stays enabled, so LateUpdate keeps running between flashes.
        enabled = _DebugMode ? true : enable;
    }

    #region Invisible_Interface

    private RenderTexture m_RenderTexture;

    private RenderTexture m_ThunderTexture;

    private RenderTexture m_BlurTempTexture;

    private Material m_StormMaterial;

    private Material m_OverlayMaterial;

    private Material m_BlurMaterial;

    #endregion

    #region Zero

    /// <summary>
    /// Seconds since the last Flash; LateUpdate compares it with _AnimationTime.
    /// </summary>
    private float m_fTimer;

    /// <summary>
    /// Flash sets the RGB, and LateUpdate rewrites the alpha every frame from the curve.
    /// </summary>
    private Color m_Color;

    private float m_fBrightness;

    private Camera m_GrabCamera;

    private Camera m_OverlayCamera;

	#endregion

    #region Debug

    public bool _DebugMode;

    #endregion
}
