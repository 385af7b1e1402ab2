/*
 * Fades a set of renderers, text meshes, sprites and UI images in and out by scaling each one's
 * alpha along an animation curve, driven by a four-state machine in Update. Init wraps every
 * target in a ColorData that keeps its authored alpha as a ceiling. SetBlend samples the curve at
 * a normalized time and pushes the scaled alpha into every wrapper, which writes it back to the
 * target while keeping the target's own RGB. Visible starts a fade, the Update step moves m_fTimer
 * with unscaled time, and on reaching an end the state settles and the matching end event fires, a
 * finished fade-out also deactivating the GameObject. Targets can be added or removed at run time,
 * and per-target ceilings and colors can be changed through the SetMaxAlpha and SetColor
 * overloads.
 */
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using UI = UnityEngine.UI;

/////////////////////////////////////////////////////////////////////
public class DialogFadeInOut : DialogInOut
{
    [Header("Dialog Fade In/Out")]
    public AnimationCurve _Animation;
    /// <summary>
    /// Fade duration in seconds; m_fTimer runs between 0 and this value, and CurrentTime divides by
    /// it.
    /// </summary>
    public float _FadeInOutTime = 0.5f;
    /// <summary>
    /// Material color property tried first on Renderer targets; a material lacking it falls back to
    /// _Color and then _TintColor.
    /// </summary>
    public string _ColorID = "_Color";
    /// <summary>
    /// Init concatenates the four target arrays in this order into m_vColorData, and reads all
    /// their lengths, so none of them may be null.
    /// </summary>
    public Renderer[] _Renderers;
    public TextMesh[] _TextRenderers;
    public SpriteRenderer[] _SpriteRenderers;
    public UI.Image[] _ImageRenderers;

    /// <summary>
    /// Seconds into the fade, from 0 (hidden) to _FadeInOutTime (fully shown); fade-in counts up
    /// and fade-out counts down from wherever it currently stands.
    /// </summary>
    private float m_fTimer;
    /// <summary>
    /// One wrapper per target, in Init order followed by anything appended by AddGameObject;
    /// SetMaxAlpha(int) indexes this array.
    /// </summary>
    private ColorData[] m_vColorData;
    /// <summary>
    /// Lets Init run once, whether it is first reached from Awake or from the Alpha setter.
    /// </summary>
    private bool m_bInitPerformed;

    protected EState m_eState = EState.ACTIVE_GLOW;
    /// <summary>
    /// Reset to zero when shown and when a fade-in completes; subclasses advance it in
    /// UpdateActive, as the active-time dialog does.
    /// </summary>
    protected float m_fActiveTimer;

    /////////////////////////////////////////////////////////////////////
    private class ColorData
    {
        /// <summary>
        /// Cached color of the target; its alpha is what SetBlend last computed, while its RGB is
        /// refreshed from the target on every SetColor.
        /// </summary>
        private Color           m_vColor;
        private Renderer        m_CORenderer;
        private TextMesh        m_COTextMesh;
        private SpriteRenderer  m_COSpriteRenderer;
        private UI.Image        m_COImageRenderer;
        /// <summary>
        /// Ceiling for every alpha this wrapper writes; each constructor sets it to the target's
        /// authored alpha, so fades never go above it.
        /// </summary>
        private float           m_fMaxAlpha = 1.0f;

        public ColorData(Renderer coRenderer, string strColorID)
        {
            m_CORenderer    = coRenderer;
            // Renderer colors come from the first material, through GetMaterialColor's property
            // fallback.
            m_vColor        = GetMaterialColor(m_CORenderer, strColorID);
            MaxAlpha        = m_vColor.a;
        }

        public ColorData(TextMesh coText)
        {
            m_COTextMesh    = coText;
            m_vColor        = m_COTextMesh.color;
            MaxAlpha        = m_vColor.a;
        }

        public ColorData(SpriteRenderer coSprite)
        {
            m_COSpriteRenderer  = coSprite;
            m_vColor            = m_COSpriteRenderer.color;

            MaxAlpha            = m_vColor.a;
        }

        public ColorData(UI.Image coImage)
        {
            m_COImageRenderer = coImage;
            m_vColor          = m_COImageRenderer.color;

            MaxAlpha          = m_vColor.a;
        }
        public Color Color
        {
            get { return m_vColor; }
        }

        public float MaxAlpha
        {
            get { return m_fMaxAlpha; }
            set 
            { 
                // Lowering the ceiling also lowers the cached alpha, but nothing reaches the
                // target until the next SetColor.
                m_fMaxAlpha = value;
                if ( m_vColor.a > m_fMaxAlpha )
                {
                    m_vColor.a = m_fMaxAlpha;
                }
            }
        }
        public float Alpha
        {
            set
            {
                // Scales a 0..1 blend into 0..ceiling. Example with a ceiling of 0.8: 0.5 gives
                // 0.4, while a curve overshoot of 1.2 gives 0.96, which exceeds 0.8 and so takes
                // the else branch and stores 0.8.
                if ( value * m_fMaxAlpha <= m_fMaxAlpha )
                {
                    m_vColor.a = value * m_fMaxAlpha; 
                }
                else
                {
                    m_vColor.a = m_fMaxAlpha;
                }
            }
        }

        public TextMesh COTextMesh
        {
            get { return m_COTextMesh; }
        }
        public Renderer CORenderer
        {
            get { return m_CORenderer; }
        }
        public SpriteRenderer COSpriteRenderer
        {
            get { return m_COSpriteRenderer; }
        }
        public UI.Image COImageRenderer
        {
            get { return m_COImageRenderer; }
        }      

        public void SetColor(string strColorID, Color vColor)
        {
            // Only the alpha of vColor is used: it is capped at the ceiling and combined with the
            // RGB currently on the target. Example: ceiling 0.5 and vColor alpha 0.9 write 0.5.
            if ( vColor.a > m_fMaxAlpha )
            {
                vColor.a = m_fMaxAlpha;
            }
            
            // Targets are tried in a fixed order and only the first assigned one is written;
            // UnityEngine.Object checks treat destroyed components as absent.
            if (m_CORenderer)
            {
                m_vColor        = GetMaterialColor(m_CORenderer, strColorID);
                m_vColor.a      = vColor.a;
                SetMaterialColor(m_CORenderer, m_vColor, strColorID);
            }
            else if (m_COTextMesh)
            {
                m_vColor        = m_COTextMesh.color;
                m_vColor.a      = vColor.a;
                m_COTextMesh.color = m_vColor;
            }
            else if (m_COSpriteRenderer)
            {
                m_vColor = m_COSpriteRenderer.color;
                m_vColor.a = vColor.a;
                m_COSpriteRenderer.color = m_vColor;
            }
            else if (m_COImageRenderer != null)
            {
                m_vColor                = m_COImageRenderer.color;
                m_vColor.a              = vColor.a;
                m_COImageRenderer.color = m_vColor;
            }
        }

        public void SetMaterialColor(Renderer coRenderer, Color coColor, string strColorID)
        {
            // Reading materials gives this renderer its own material instances, so shared
            // materials used elsewhere are not tinted; every slot receives the same color.
            Material[] coMaterials = coRenderer.materials;

            foreach (Material coMaterial in coMaterials)
            {   
                if (coMaterial != null)
                {
                    // Each material gets the first of the requested property, _Color or _TintColor
                    // that it has; a material with none of them is left unchanged.
                    if ( coMaterial.HasProperty(strColorID))
                    {
                        coMaterial.SetColor(strColorID, coColor);
                    }
                    else if ( strColorID != "_Color" && coMaterial.HasProperty("_Color"))
                    {
                        coMaterial.color = coColor;
                    }
                    else if ( strColorID != "_TintColor" && coMaterial.HasProperty("_TintColor") )
                    {
                        coMaterial.SetColor("_TintColor", coColor);
                    }
                }
            }
        }
        public Color GetMaterialColor(Renderer coRenderer, string strColorID)
        {
            // Only the first material is read, so with several slots the others do not affect the
            // cached color.
            Material coMaterial = coRenderer.material;
            if ( coMaterial.HasProperty(strColorID))
            {
                return coMaterial.GetColor(strColorID);
            }
            else if ( strColorID != "_Color" && coMaterial.HasProperty("_Color"))
            {
                return coMaterial.color;
            }
            else if ( strColorID != "_TintColor" && coMaterial.HasProperty("_TintColor") )
            {
                return coMaterial.GetColor("_TintColor");
            }
            // Fallback when no known color property exists; its alpha of 1 then becomes the
            // wrapper's ceiling.
            return Color.white;
        }
    }

    /// <summary>
    /// HIDE_GLOW and ACTIVE_GLOW are resting states; the two fade states move m_fTimer toward one
    /// end and then settle into the matching resting state.
    /// </summary>
    protected enum EState
    {
        HIDE_GLOW,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW,
    }

    ////////////////////////////////////////
    public override bool Visible
    {
        get
        {
            // Counts as visible while fading in or out, and only while the GameObject itself is
            // active.
            return m_eState != EState.HIDE_GLOW && gameObject.activeSelf;
        }
        set
        {
            if (value)
            {
                // The object is activated first so Update runs. Interrupting a fade-out switches
                // direction without touching m_fTimer, so the fade-in resumes from the current
                // level; showing while active or fading in only resets the active timer.
                gameObject.SetActive(true);
                m_fActiveTimer = 0;
                if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)
                {
                    m_eState = EState.FADE_IN_GLOW;
                }
            }
            else
            {
                // Hiding from HIDE_GLOW or FADE_OUT_GLOW changes nothing; from FADE_IN_GLOW the
                // fade-out starts at the current timer rather than from full.
                if (m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW)
                {
                    m_eState = EState.FADE_OUT_GLOW;
                }
            }
        }
    }

    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE_GLOW; }
    }
    public float CurrentTime
    {
        get
        {
            // Normalized fade position: 0 when hidden, 1 when fully shown.
            return m_fTimer / _FadeInOutTime;
        }
    }

    public float Alpha
    {
        get
        {
            // Curve value at the current position, that is, the blend factor before each target's
            // ceiling is applied.
            return Evaluate(CurrentTime);
        }

        set
        {
            // May be set before Awake, hence the lazy Init.
            if (!m_bInitPerformed)
            {
                Init();
            }

            // The value is a normalized position run through the curve, not a raw alpha. It
            // changes neither m_fTimer nor the state, so in a fade state the next Update
            // overwrites it.
            float fNormalizedTime = Mathf.Clamp01( value );
            SetBlend(fNormalizedTime);
        }
    }
    /////////////////////////////////////////////////////////////////////
    protected override void Awake()
    {    
        // Builds the wrappers before the base Awake runs.
        Init();

        base.Awake();
    }

    private void Init()
    {
        // Runs once; m_fTimer starts at the full fade time to match the initial ACTIVE_GLOW state,
        // so a later hide fades out from fully shown.
        if (!m_bInitPerformed)
        {
            // Create array
            m_vColorData = new ColorData[_Renderers.Length + _TextRenderers.Length + _SpriteRenderers.Length + _ImageRenderers.Length];

            // Renderers
            for (int i = 0; i < _Renderers.Length; ++i)
            {
                // Targets are laid out as renderers, then text meshes, sprites and images.
                // Example: 2 renderers and 1 text mesh put the text at index 2 and the first
                // sprite at index 3.
                m_vColorData[i] = new ColorData(_Renderers[i], _ColorID);
            }

            // Text
            for (int i = 0; i < _TextRenderers.Length; ++i)
            {
                m_vColorData[_Renderers.Length + i] = new ColorData(_TextRenderers[i]);
            }

            // Sprite
            for (int i = 0; i < _SpriteRenderers.Length; ++i)
            {
                m_vColorData[_Renderers.Length + _TextRenderers.Length + i] = new ColorData(_SpriteRenderers[i]);
            }
            
            // Image
            for (int i = 0; i < _ImageRenderers.Length; ++i)
            {
                m_vColorData[_Renderers.Length + _TextRenderers.Length + _SpriteRenderers.Length + i] = new ColorData(_ImageRenderers[i]);
            }

            // Set initial time
            m_fTimer = _FadeInOutTime;

            m_bInitPerformed = true;
        }
    }

    /////////////////////////////////////////////////////////////////////
    void Update()
    {
        // HIDE_GLOW does no work; ACTIVE_GLOW defers to the UpdateActive hook.
        switch (m_eState)
        {
            case EState.HIDE_GLOW:
                break;

            case EState.FADE_IN_GLOW:
                UpdateFadeInGlow();
                break;

            case EState.ACTIVE_GLOW:
                UpdateActive();
                break;

            case EState.FADE_OUT_GLOW:
                UpdateFadeOutGlow();
                break;
        }
    }

    void UpdateFadeOutGlow()
    {
        // Unscaled time keeps fades running while Time.timeScale is 0. Example: fade time 0.5,
        // timer 0.5 and a 0.1 frame leave 0.4, a blend position of 0.8.
        m_fTimer -= Time.unscaledDeltaTime;
        if (m_fTimer > 0)
        {
            float fNormalizedTime = m_fTimer / _FadeInOutTime;
            SetBlend(fNormalizedTime);
        }
        else
        {
            // The timer is pinned to 0 and alpha snapped to the curve start; state and GameObject
            // are switched off before _EvEndHiding fires, so handlers already see the dialog
            // hidden.
            m_fTimer = 0;
            SetBlend(0);
            
            m_eState = EState.HIDE_GLOW;
            gameObject.SetActive(false);

            if (_EvEndHiding != null)
            {
                _EvEndHiding();
            }
        }
    }

    void UpdateFadeInGlow()
    {
        // Mirror of the fade-out: counts up, and an overshoot is pinned to the full fade time.
        m_fTimer += Time.unscaledDeltaTime;
        if (m_fTimer < _FadeInOutTime)
        {
            float fNormalizedTime = m_fTimer / _FadeInOutTime;
            SetBlend(fNormalizedTime);
        }
        else
        {
            m_fTimer = _FadeInOutTime;
            SetBlend(1);
            
            // The active timer restarts so UpdateActive measures from the end of the fade-in;
            // _EvEndShowing fires with the state already ACTIVE_GLOW.
            m_eState = EState.ACTIVE_GLOW;
            m_fActiveTimer = 0f;

            if (_EvEndShowing != null)
            {
                _EvEndShowing();
            }
        }
    }

    protected virtual void UpdateActive()
    {        
    }

    void SetBlend(float fBlend)
    {       
        // fBlend is a normalized position; the curve turns it into a factor that each wrapper
        // scales by its own ceiling.
        float fAlpha = Evaluate(fBlend);

        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            m_vColorData[i].Alpha = fAlpha;
            // The wrapper's cached color is passed back, so only the new alpha lands on the
            // target.
            m_vColorData[i].SetColor(_ColorID, m_vColorData[i].Color);
        }
    }

    public override void SetVisible(bool bVisible)
    {
        // Jumps straight to an end with no fade, setting colors, state, activity and timer, and
        // fires the matching end event synchronously.
        if (bVisible)
        {
            SetBlend(1);
            m_eState = EState.ACTIVE_GLOW;
            gameObject.SetActive(true);
            m_fTimer = _FadeInOutTime;
            if (_EvEndShowing != null)
            {
                _EvEndShowing();
            }
        }
        else
        {
            SetBlend(0);
            m_eState = EState.HIDE_GLOW;
            gameObject.SetActive(false);
            m_fTimer = 0;
            if (_EvEndHiding != null)
            {
                _EvEndHiding();
            }
        }
    }

    public override void ResetComponent()
    {
        // Resets by snapping hidden, which also fires _EvEndHiding.
        SetVisible(false);
    }

    public void SetMaxAlpha(Renderer coRenderer, float fMaxAlpha)
    {
        // Only the first entry for this renderer changes; the new ceiling reaches the screen at
        // the next SetBlend or SetColor.
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                break;
            }
        }
    }
    public void SetMaxAlpha( int nIndex, float fMaxAlpha)
    {
        // Indexes follow m_vColorData order; an index at or past the end is ignored.
        if ( nIndex < m_vColorData.Length )
        {
            m_vColorData[nIndex].MaxAlpha = fMaxAlpha;
        }
    }
    public void SetMaxAlpha(TextMesh coTextMesh, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                break;
            }
        }
    }

    public void SetColor(Renderer coRenderer, Color vColor)
    {
        // Applies only vColor's alpha, capped at the ceiling, to the first matching entry.
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                m_vColorData[i].SetColor(_ColorID, vColor);
                break;
            }
        }
    }

    public void SetColor(Renderer coRenderer, Color vColor, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                // The ceiling is set before the color so vColor's alpha is capped against the new
                // value.
                m_vColorData[i].MaxAlpha = fMaxAlpha; 
                m_vColorData[i].SetColor(_ColorID, vColor);
                break;
            }
        }
    }

    public void SetColor(TextMesh coTextMesh, Color vColor)
    {
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
                m_vColorData[i].SetColor(_ColorID, vColor);
                break;
            }
        }
    }

    public void SetColor(TextMesh coTextMesh, Color vColor, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                m_vColorData[i].SetColor(_ColorID, vColor);
                break;
            }
        }
    }

    public void AddGameObject(GameObject go)
    {

        List<Renderer> vRenderers = new List<Renderer>();
        List<TextMesh> vTextes = new List<TextMesh>();
        List<SpriteRenderer> vSprites = new List<SpriteRenderer>();
        // Searches inactive children too, and only MeshRenderer, so other Renderer types are not
        // picked up here.
        vRenderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
        vTextes.AddRange(go.GetComponentsInChildren<TextMesh>(true));
        vSprites.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));

        for ( int i = 0; i < vTextes.Count; ++i )
        {
            // A TextMesh draws through a renderer on its own GameObject; removing that renderer
            // leaves the text to be faded through the TextMesh color alone.
            vRenderers.Remove(vTextes[i].GetComponent<Renderer>());
        }

        for ( int i = 0; i < vSprites.Count; ++i )
        {
            vRenderers.Remove(vSprites[i].GetComponent<Renderer>());
        }

        // Walks backwards so RemoveAt skips nothing; renderers whose shared material has none of
        // the three color properties are dropped.
        for (int i = vRenderers.Count - 1; i >= 0; --i)
        {
            if (vRenderers[i].sharedMaterial == null ||
                ( vRenderers[i].sharedMaterial.HasProperty(_ColorID) == false && 
                vRenderers[i].sharedMaterial.HasProperty("_Color") == false &&
                vRenderers[i].sharedMaterial.HasProperty("_TintColor") == false))
            {
                vRenderers.RemoveAt(i);
            }
        }

        // Existing entries keep their places, so indexes used by SetMaxAlpha(int) stay valid, and
        // new ones are appended as renderers, text meshes, then sprites. Duplicates are not
        // checked: adding the same object twice tracks its targets twice.
        List<ColorData> vColorsList = new List<ColorData>(m_vColorData);

        for ( int i = 0; i < vRenderers.Count; ++i )
        {
            vColorsList.Add(new ColorData(vRenderers[i], _ColorID ));
        }

        for (int i = 0; i < vTextes.Count; ++i)
        {
            vColorsList.Add(new ColorData(vTextes[i]));
        }

        for (int i = 0; i < vSprites.Count; ++i)
        {
            vColorsList.Add(new ColorData(vSprites[i]));
        }

        m_vColorData = vColorsList.ToArray();
        // New targets take their ceiling from their current alpha and are brought straight to the
        // present fade level.
        SetBlend( CurrentTime );
    }
    public void RemoveGameObject(GameObject go)
    {
        List<Renderer> vRenderers = new List<Renderer>();
        List<TextMesh> vTextes = new List<TextMesh>();
        List<SpriteRenderer> vSprites = new List<SpriteRenderer>();
        vRenderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
        vTextes.AddRange(go.GetComponentsInChildren<TextMesh>(true));
        vSprites.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));

        for ( int i = 0; i < vTextes.Count; ++i )
        {
            vRenderers.Remove(vTextes[i].GetComponent<Renderer>());
        }

        for ( int i = 0; i < vSprites.Count; ++i )
        {
            vRenderers.Remove(vSprites[i].GetComponent<Renderer>());
        }

        for (int i = vRenderers.Count - 1; i >= 0; --i)
        {
            if (vRenderers[i].sharedMaterial == null ||
                (vRenderers[i].sharedMaterial.HasProperty(_ColorID) == false &&
                vRenderers[i].sharedMaterial.HasProperty("_Color") == false &&
                vRenderers[i].sharedMaterial.HasProperty("_TintColor") == false))
            {
                vRenderers.RemoveAt(i);
            }
        }

        // The same discovery and filtering as AddGameObject decides what to drop; every entry
        // matching a found component is removed, duplicates included, and removed targets keep the
        // alpha last written to them.
        List<ColorData> vColorsList = new List<ColorData>(m_vColorData);

        for (int i = 0; i < vRenderers.Count; ++i)
        {
            // Backward inner loops let RemoveAt run without skipping entries.
            for (int j = vColorsList.Count - 1; j >= 0; --j)
            {
                if (vColorsList[j].CORenderer == vRenderers[i])
                {
                    vColorsList.RemoveAt(j);
                }
            }
        }
        for (int i = 0; i < vTextes.Count; ++i)
        {
            for (int j = vColorsList.Count - 1; j >= 0; --j)
            {
                if (vColorsList[j].COTextMesh == vTextes[i])
                {
                    vColorsList.RemoveAt(j);
                }
            }
        }
        for (int i = 0; i < vSprites.Count; ++i)
        {
            for (int j = vColorsList.Count - 1; j >= 0; --j)
            {
                if (vColorsList[j].COSpriteRenderer == vSprites[i])
                {
                    vColorsList.RemoveAt(j);
                }
            }
        }

        m_vColorData = vColorsList.ToArray();
    }

    public override void FastForward()
    {
        // Completes a running fade at once: the timer is set to its end and one step runs, which
        // lands in the completion branch even with a zero frame delta, so colors, state and end
        // events come out as in a normal finish.
        switch (m_eState)
        {
            case EState.HIDE_GLOW:
                break;

            case EState.FADE_IN_GLOW:
                m_fTimer = _FadeInOutTime;
                UpdateFadeInGlow();
                break;

            case EState.ACTIVE_GLOW:
                break;

            case EState.FADE_OUT_GLOW:
                m_fTimer = 0;
                UpdateFadeOutGlow();
                break;
        }
    }

    /////////////////////////////////////////////////////////////////////
    public override float FadeTime
    {
        get { return _FadeInOutTime; }
        set
        {
            // Keeps the same progress under the new duration: 0.25 s into a 0.5 s fade is 50%, so
            // switching to 2 s moves the timer to 1 s. The ratio needs the old duration, hence the
            // order.
            m_fTimer = (m_fTimer / _FadeInOutTime) * value;
            _FadeInOutTime = value;
        }
    }

    public void PrintRendererData( Renderer coRenderer )
    {
        for (int i = 0; i < m_vColorData.Length; ++i)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                return;
            }
        }
    }

    [ContextMenu("Find Renderers")]
    public void FindRenderers()
    {
        // Overwrites all four serialized target arrays from this object's children, inactive ones
        // included, leaving out renderers owned by text, sprite or image objects and those whose
        // shared material has no usable color property. m_vColorData is not rebuilt, because Init
        // runs once per instance.
        List<Renderer> vRenderers = new List<Renderer>();
        vRenderers.AddRange(gameObject.GetComponentsInChildren<MeshRenderer>(true));
        _TextRenderers      = gameObject.GetComponentsInChildren<TextMesh>(true);
        _SpriteRenderers    = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        _ImageRenderers     = gameObject.GetComponentsInChildren<UI.Image>(true);

        for (int i = 0; i < _TextRenderers.Length; ++i)
        {
            vRenderers.Remove(_TextRenderers[i].GetComponent<Renderer>());
        }

        for (int i = 0; i < _SpriteRenderers.Length; ++i)
        {
            vRenderers.Remove(_SpriteRenderers[i].GetComponent<Renderer>());
        }

        for (int i = 0; i < _ImageRenderers.Length; ++i)
        {
            vRenderers.Remove(_ImageRenderers[i].GetComponent<Renderer>());
        }

        for (int i = vRenderers.Count - 1; i >= 0; --i)
        {
            if (vRenderers[i].sharedMaterial == null ||
               (vRenderers[i].sharedMaterial.HasProperty(_ColorID) == false &&
               vRenderers[i].sharedMaterial.HasProperty("_Color") == false &&
               vRenderers[i].sharedMaterial.HasProperty("_TintColor") == false))
            {
                vRenderers.RemoveAt(i);
            }
        }

        _Renderers = vRenderers.ToArray();
    }

    /////////////////////////////////////////////////////////////////////
    protected virtual float Evaluate(float fNormalizedTime)
    {
        // Samples the curve at the normalized position 0..1; subclasses may map it differently.
        return _Animation.Evaluate(fNormalizedTime);
    }

    /////////////////////////////////////////////////////////////////////
    [Conditional("UNITY_EDITOR")]
    protected static void Log(string strLog)
    {
        // Through the Conditional attribute, calls are compiled in only where UNITY_EDITOR is
        // defined, and elsewhere their arguments are not evaluated.
        Debug.Log(strLog);
    }
}
