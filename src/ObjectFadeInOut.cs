/*
 * Fades the alpha of a configured set of mesh renderers, text meshes, sprite renderers and canvas
 * groups through a four-state machine run by Update. Awake wraps each component in a ColorData
 * entry holding its color and an alpha cap, and SetBlend maps 0..1 progress through _Animation
 * onto every entry. Visible starts animated transitions, SetVisible and FadeTime jump straight to
 * a pose, and FastForward completes a running fade. The inherited end callbacks fire when a fade
 * finishes, and objects can be added to or removed from the faded set at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectFadeInOut : ObjectInOut {

	[Header("Components")]
	[ArrayPrettyIndexer(1, "Renderer")]
	public Renderer[] _Renderers;
	[ArrayPrettyIndexer(1, "Text Renderer")]
	public TextMesh[] _TextRenderers;
	[ArrayPrettyIndexer(1, "Sprite Renderer")]
	public SpriteRenderer[] _SpriteRenderers;
	[ArrayPrettyIndexer(1, "Canvas Renderer")]
	public CanvasGroup[] _CanvasRenderers;

	[Header("Main Parameters")]
	public float _FadeInOutTime = 0.5f;
	/// <summary>
	/// Material color property tried first on mesh renderers; when a material lacks it, _Color and
	/// then _TintColor are used instead.
	/// </summary>
	public string _ColorID		= "_Color";
	public bool _DeactivateGameObjectOnHide	= true;
	/// <summary>
	/// Maps linear fade progress to the alpha multiplier; with the default linear curve, halfway
	/// through a fade gives half of each entry's alpha cap.
	/// </summary>
	public AnimationCurve _Animation		= AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f); 

	protected enum EState {
		HIDE_GLOW,
		FADE_IN_GLOW,
		ACTIVE_GLOW,
		FADE_OUT_GLOW
	}
	protected EState m_eState	= EState.ACTIVE_GLOW;

	/// <summary>
	/// Progress in seconds, counting up toward _FadeInOutTime while fading in and down toward zero
	/// while fading out; a reversed fade continues from the current value.
	/// </summary>
	private float m_fTimer;
	private ColorData[] m_vColorData;
	protected float m_fActiveTimer;

	public override bool Visible {
		// Reports hidden both in HIDE_GLOW and when the GameObject itself is inactive, so an
		// object still fading out counts as visible.
		get { return (m_eState != EState.HIDE_GLOW) && gameObject.activeSelf; }
		set 
		{ 
			if(value == true) {
				gameObject.SetActive(true);
				m_fActiveTimer = 0.0f;
				// Only a hidden or fading-out object starts fading in; the timer is kept, so
				// reversing a fade-out at 0.2 of 0.5 seconds takes 0.3 seconds to reach full.
				if(m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW) {
					m_eState = EState.FADE_IN_GLOW;
				}
			}
			else {
				if(m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW) {
					m_eState	= EState.FADE_OUT_GLOW;
				}
			}
			
			enabled = true;
		}
	}

	public override bool IsActive {
		get {
			return (m_eState == EState.ACTIVE_GLOW);
		}
	}

	public float CurrentTime {
		get { return m_fTimer / _FadeInOutTime; }
	}

	public float Alpha {
        get { return _Animation.Evaluate(CurrentTime); }
    }

	protected override void Awake() {
		// Entries are laid out as all renderers, then text meshes, then sprites, then canvas
		// groups; SetMaxAlpha(int) indexes this order, so with two renderers the first text mesh
		// is index 2.
		m_vColorData = new ColorData[_Renderers.Length + _TextRenderers.Length + _SpriteRenderers.Length + _CanvasRenderers.Length];
		for(var i = 0; i < _Renderers.Length; ++i) {
			m_vColorData[i] = new ColorData(_Renderers[i], _ColorID);
		}
		for(var i = 0; i < _TextRenderers.Length; ++i) {
			m_vColorData[_Renderers.Length + i] = new ColorData(_TextRenderers[i]);
		}
		for(var i = 0; i < _SpriteRenderers.Length; ++i) {
			m_vColorData[_Renderers.Length + _TextRenderers.Length + i] = new ColorData(_SpriteRenderers[i]);
		}
		for(var i = 0; i < _CanvasRenderers.Length; ++i) {
			m_vColorData[_Renderers.Length + _TextRenderers.Length + _SpriteRenderers.Length + i] = new ColorData(_CanvasRenderers[i]);
		}

		m_fTimer= _FadeInOutTime;

		// Called last because an ON_AWAKE hide runs SetVisible, which blends through m_vColorData
		// and needs it built first.
		base.Awake();
	}

	void Update() {
		switch(m_eState) {
			case EState.HIDE_GLOW :
				enabled	= false;
				break;
			case EState.FADE_IN_GLOW :
				UpdateFadeInGlow();
				break;
			case EState.ACTIVE_GLOW :
				// ACTIVE_GLOW keeps the component running and calls the overridable UpdateActive
				// hook every frame, which does nothing in this class.
				UpdateActive();
				break;
			case EState.FADE_OUT_GLOW :
				UpdateFadeOutGlow();
				break;
		}
	}

	private void UpdateFadeOutGlow() {
        // Unscaled time keeps fades running when Time.timeScale is zero or slowed.
        m_fTimer	-= Time.unscaledDeltaTime;
		if(m_fTimer > 0.0f) {
			SetBlend(m_fTimer / _FadeInOutTime);
		}
		else {
			m_fTimer		= 0.0f;
            SetBlend(0.0f);
            // The hide is committed before _EvEndHiding fires, so a handler sees Visible false and
            // can start a new fade.
            m_eState        = EState.HIDE_GLOW;
			if(_DeactivateGameObjectOnHide) {
				gameObject.SetActive(false);
			}

			if(_EvEndHiding != null) {
				_EvEndHiding();
			}
        }
	}

	private void UpdateFadeInGlow() {
        m_fTimer        += Time.unscaledDeltaTime;
        if(m_fTimer < _FadeInOutTime) {           
            SetBlend(m_fTimer / _FadeInOutTime);
        }
        else {
			m_fTimer        = _FadeInOutTime;
            SetBlend(1.0f);
            m_eState        = EState.ACTIVE_GLOW;
			m_fActiveTimer  = 0.0f;
			
			if(_EvEndShowing != null) {
				_EvEndShowing();
			}
        }
	}

	protected virtual void UpdateActive() {
	}
	

	protected virtual void SetBlend(float fBlend) {
		// Each entry's alpha becomes the curve value times its cap, e.g. cap 0.8 with a linear
		// curve at 0.5 gives 0.4; SetColor then pushes that alpha to the component.
		var fAlpha	= _Animation.Evaluate(fBlend);
		for(var i = 0; i < m_vColorData.Length; ++i) {
			m_vColorData[i].Alpha	=  fAlpha;
			m_vColorData[i].SetColor(_ColorID, m_vColorData[i].Color);
		}
	}

	public override void SetVisible(bool bVisible) {
		if(bVisible) {
			SetBlend(1.0f);
			m_eState        = EState.ACTIVE_GLOW;
			gameObject.SetActive(true);
			m_fTimer        = _FadeInOutTime;
		}
		else {
			SetBlend(0.0f);
			m_eState        = EState.HIDE_GLOW;
			if(_DeactivateGameObjectOnHide) {
				gameObject.SetActive(false);
			}
			m_fTimer        = 0.0f;
		}
	}

	public override void ResetComponent() {
		SetVisible(false);
	}

	/// <summary>
	/// Caps alpha for the first entry wrapping this renderer and ignores unknown renderers; the
	/// component itself changes only on the next SetBlend or SetColor.
	/// </summary>
	public void SetMaxAlpha(Renderer coRenderer, float fMaxAlpha) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].CORenderer == coRenderer) {
				m_vColorData[i].MaxAlpha	= fMaxAlpha;
				return;
			}
		}
	}

	public void SetMaxAlpha(int nIndex, float fMaxAlpha) {
		
		if(nIndex < m_vColorData.Length) {
			m_vColorData[nIndex].MaxAlpha	= fMaxAlpha;
		}
	}

	public void SetMaxAlpha(TextMesh coTextMesh, float fMaxAlpha) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].COTextMesh == coTextMesh) {
				m_vColorData[i].MaxAlpha	= fMaxAlpha;
				return;
			}
		}
	}

	public void SetColor(Renderer coRenderer, Color vColor) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].CORenderer == coRenderer) {
				m_vColorData[i].SetColor(_ColorID, vColor);
				return;
			}
		}
	}

	public void SetColor(Renderer coRenderer, Color vColor, float fMaxAlpha) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].CORenderer == coRenderer) {
				m_vColorData[i].MaxAlpha	= fMaxAlpha;
				m_vColorData[i].SetColor(_ColorID, vColor);
				return;
			}
		}
	}

	public void SetColor(TextMesh coTextMesh, Color vColor) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].COTextMesh == coTextMesh) {
				m_vColorData[i].SetColor(_ColorID, vColor);
				return;
			}
		}
	}

	public void SetColor(TextMesh coTextMesh, Color vColor, float fMaxAlpha) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].COTextMesh == coTextMesh) {
				m_vColorData[i].MaxAlpha	= fMaxAlpha;
				m_vColorData[i].SetColor(_ColorID, vColor);
				return;
			}
		}
	}

	/// <summary>
	/// Wraps one component of any of the four kinds; each constructor sets one component field, and
	/// SetColor dispatches on the first non-null one.
	/// </summary>
	private class ColorData {
		private Color m_vColor;
		private Renderer	m_CORenderer;
		private TextMesh	m_COTextMesh;
		private SpriteRenderer m_COSpriteRenderer;
		private CanvasGroup m_COCanvas;

		private float m_fMaxAlpha	= 1.0f;

		public ColorData(Renderer coRenderer, string strColorID) {
			m_CORenderer	= coRenderer;
			m_vColor	= GetMaterialColor(m_CORenderer, strColorID);
			// The starting alpha becomes the cap, so a part authored at alpha 0.5 never fades
			// above 0.5; text meshes instead keep the default cap of 1.
			MaxAlpha	= m_vColor.a;
		}
		public ColorData(TextMesh coText) {
			m_COTextMesh	= coText;
			m_vColor	= m_COTextMesh.color;
		}
		public ColorData(SpriteRenderer coSprite) {
			m_COSpriteRenderer	= coSprite;
			m_vColor = m_COSpriteRenderer.color;
			MaxAlpha	= m_vColor.a;
		}
		public ColorData(CanvasGroup coCanvas) {
			m_COCanvas = coCanvas;
			m_vColor	= new Color(1.0f,1.0f,1.0f,m_COCanvas.alpha);
			MaxAlpha	= m_vColor.a;
		}

		

		public Color Color {
			get { return m_vColor; }
		}

		public float MaxAlpha {
			get { return m_fMaxAlpha; }
			set {
				m_fMaxAlpha	= value;
				if(m_vColor.a > m_fMaxAlpha) {
					m_vColor.a	= m_fMaxAlpha;
				}
			}
		}

		public float Alpha {
			set { 
				// Scales the blend by the cap and clamps at the cap: with cap 0.8, value 0.5 gives
				// 0.4 and value 1.2 gives 0.8.
				if((value * m_fMaxAlpha) <= m_fMaxAlpha) {
					m_vColor.a	= value * m_fMaxAlpha;
				}
				else {
					m_vColor.a	= m_fMaxAlpha;
				}
			}
		}
		public TextMesh COTextMesh {
			get { return m_COTextMesh; }
		}
		public Renderer CORenderer {
			get { return m_CORenderer; }
		}
		public SpriteRenderer COSpriteRenderer {
			get { return m_COSpriteRenderer; }
		}
		public CanvasGroup COCanvasRenderer {
			get { return m_COCanvas; }
		}

		public void SetColor(string strColorID, Color vColor) {
			if(vColor.a > m_fMaxAlpha) {
				vColor.a	= m_fMaxAlpha;
			}
			if(m_CORenderer != null) {
				// Material RGB is re-read on every call, so color changes made elsewhere on the
				// material are kept and only alpha is replaced.
				m_vColor	= GetMaterialColor(m_CORenderer, strColorID);
				m_vColor.a	= vColor.a;
				SetMaterialColor(m_CORenderer, m_vColor, strColorID);
			}
			else
			if(m_COTextMesh != null) {
				m_vColor	= vColor;
				m_COTextMesh.color	= m_vColor;
			}
			else
			if(m_COSpriteRenderer != null) {
				m_vColor	= m_COSpriteRenderer.color;
				m_vColor.a	= vColor.a;
				m_COSpriteRenderer.color	= m_vColor;
			}
			else
			if(m_COCanvas != null) {
				m_vColor.a = vColor.a;
				m_COCanvas.alpha = m_vColor.a;
			}
		}
		
		public void SetMaterialColor(Renderer coRenderer, Color coColor, string strColorID) {
			// Renderer.material gives this renderer its own material instance, so other objects
			// sharing the material are not faded with it.
			var material	= coRenderer.material;
			if(material.HasProperty(strColorID)) {
				material.SetColor(strColorID, coColor);
			}
			else
			if(strColorID != "_Color" && material.HasProperty("_Color")) {
				material.color	= coColor;
			}
			else
			if(strColorID != "_TintColor" && material.HasProperty("_TintColor")) {
				material.SetColor("_TintColor", coColor);
			}
        }

		public Color GetMaterialColor(Renderer coRenderer, string strColorID) {
			var material	= coRenderer.material;
			if(material.HasProperty(strColorID)) {
				return material.GetColor(strColorID);
			}
			else
			if(strColorID != "_Color" && material.HasProperty("_Color")) {
				return material.color;
			}
			else
			if(strColorID != "_TintColor" && material.HasProperty("_TintColor")) {
				return material.GetColor("_TintColor");
			}
			else {
				return Color.white;
			}
        }
	
	}

	public override float FadeTime { 
		get { return m_fTimer / _FadeInOutTime; }
		set { 
			// Out-of-range input is clamped, e.g. 1.3 becomes 1 and selects ACTIVE_GLOW; any value
			// strictly between 0 and 1 becomes FADE_IN_GLOW, held because Update is switched off
			// until Visible is set.
			value	= Mathf.Clamp01(value);
			m_fTimer= _FadeInOutTime * value;
			if(value == 0.0f) {
				m_eState	= EState.HIDE_GLOW;
			}
			else
			if(value == 1.0f) {
				m_eState	= EState.ACTIVE_GLOW;
			}
			else {
				m_eState	= EState.FADE_IN_GLOW;
			}
			
			enabled	= false;
			SetBlend(value);
		}
	}
	
	public void AddGameObject(GameObject go) {
		var renderers	= new List<Renderer>();
		var texts = new List<TextMesh>();
		var sprites	= new List<SpriteRenderer>();
		// Includes inactive children. Renderers owned by a text mesh are dropped next, so each
		// text is faded once through its TextMesh entry and not also through its material.
		renderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));	
		texts.AddRange(go.GetComponentsInChildren<TextMesh>(true));	
		sprites.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));	
		for(var i = 0; i < texts.Count; ++i) { 	
			renderers.Remove(texts[i].GetComponent<Renderer>());
		}
		for(var i = 0; i < sprites.Count; ++i) { 	
			renderers.Remove(sprites[i].GetComponent<Renderer>());
		}
		for(var i = renderers.Count-1; i >= 0; --i) {
			if(renderers[i].sharedMaterial == null || (!renderers[i].sharedMaterial.HasProperty(_ColorID) && !renderers[i].sharedMaterial.HasProperty("_Color") && !renderers[i].sharedMaterial.HasProperty("_TintColor"))) {
				print("material " + renderers[i].name + " nie ma materialu z colorem o ID " + _ColorID);
				renderers.RemoveAt(i);
			}
		}
		// Entries are appended after the existing ones with no duplicate check, so adding the same
		// object twice wraps its parts twice; canvas groups are not collected here.
		var clist = new List<ColorData>(m_vColorData);
		for(var i = 0; i < renderers.Count; ++i) {
			clist.Add(new ColorData(renderers[i], _ColorID));
		}
		for(var i = 0; i < texts.Count; ++i) {
			clist.Add(new ColorData(texts[i]));
		}
		for(var i = 0; i < sprites.Count; ++i) {
			clist.Add(new ColorData(sprites[i]));
		}
		m_vColorData = clist.ToArray();
		
		// New entries are blended to the current progress at once so they match what is already on
		// screen.
		SetBlend(CurrentTime);
    }

	public void RemoveGameObject(GameObject go) {
		var renderers	= new List<Renderer>();
		var texts = new List<TextMesh>();
		var sprites	= new List<SpriteRenderer>();
		renderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
		texts.AddRange(go.GetComponentsInChildren<TextMesh>(true));
		sprites.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));
		for(var i = 0; i < texts.Count; ++i) { 	
			renderers.Remove(texts[i].GetComponent<Renderer>());
		}
		for(var i = 0; i < sprites.Count; ++i) { 	
			renderers.Remove(sprites[i].GetComponent<Renderer>());
		}
		for(var i = renderers.Count-1; i >= 0; --i) {
			if(renderers[i].sharedMaterial == null || (!renderers[i].sharedMaterial.HasProperty(_ColorID) && !renderers[i].sharedMaterial.HasProperty("_Color") && !renderers[i].sharedMaterial.HasProperty("_TintColor"))) {
				print("material " + renderers[i].name + " nie ma materialu z colorem o ID " + _ColorID);
				renderers.RemoveAt(i);
			}
		}
		var clist = new List<ColorData>(m_vColorData);
		for(var i = 0; i < renderers.Count; ++i) {
			// Scans backward so RemoveAt keeps unvisited indices valid, and removes every match,
			// including duplicates left by repeated AddGameObject calls.
			for (var j = clist.Count - 1; j >= 0; --j) {
				if(clist[j].CORenderer == renderers[i]) {
					clist.RemoveAt(j);
				}
			}
		}
		for(var i = 0; i < texts.Count; ++i) {
			for (var j = clist.Count - 1; j >= 0; --j) {
				if(clist[j].COTextMesh == texts[i]) {
					clist.RemoveAt(j);
				}
			}
		}
		for(var i = 0; i < sprites.Count; ++i) {
			for (var j = clist.Count - 1; j >= 0; --j) {
				if(clist[j].COSpriteRenderer == sprites[i]) {
					clist.RemoveAt(j);
				}
			}
		}
		m_vColorData = clist.ToArray();
    }

	public override void FastForward() {
		switch(m_eState) {
			case EState.HIDE_GLOW :
				//do nothing
				break;
			case EState.FADE_IN_GLOW :
				// Setting the timer to its end makes the update step take its completion branch,
				// which sets the final blend and state and fires the end callback.
				m_fTimer	= _FadeInOutTime;
				UpdateFadeInGlow();
				break;
			case EState.ACTIVE_GLOW :
				//do nothing 
				break;
			case EState.FADE_OUT_GLOW :
				m_fTimer	= 0.0f;
				UpdateFadeOutGlow();
				break;
		}
	}

	public void PrintRendererData(Renderer coRenderer) {
		for(var i = 0; i < m_vColorData.Length; ++i) {
			if(m_vColorData[i].CORenderer == coRenderer) {
				return;
			}
		}
	}
}
