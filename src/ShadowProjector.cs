/*
 * Renders blurred projected shadows with an extra camera on this object. In play mode Awake
 * gathers casters and receivers, bakes the projection matrices and, for a static projector, turns
 * the component off until Activate. Each Update draws caster meshes with a falloff material and
 * receiver meshes with a clear material into that camera, then renders it by hand, and
 * OnRenderImage blurs the image into m_ShadowTexture. LateUpdate redraws every receiver on the
 * default layer with a second material that samples m_ShadowTexture through m_mtxProjection.
 * IsActive gates both passes by how many FastPos steps separate the game camera from this
 * projector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ShadowProjector : MonoBehaviour
{
	/// <summary>
	/// Created on first use only when _ShadowBlurShader is assigned, otherwise null; it is hidden
	/// and not saved, so OnDestroy has to destroy it.
	/// </summary>
	private Material ShadowBlurMaterial
	{
		get
		{
			if (!m_ShadowBlurMaterial && _ShadowBlurShader)
			{
				m_ShadowBlurMaterial = new Material(_ShadowBlurShader);
				m_ShadowBlurMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_ShadowBlurMaterial;
		}
	}

	private Transform CoTransform
	{
		get
		{
			if (!m_CoTransform)
			{
				m_CoTransform = transform;
			}
			return m_CoTransform;
		}
	}

	/// <summary>
	/// Cached camera on this object; UpdateProjection takes over its settings and Update renders it
	/// by hand.
	/// </summary>
	private Camera CoCamera
	{
		get
		{
			if (!m_CoCamera)
			{
				m_CoCamera = GetComponent<Camera>();
			}
			return m_CoCamera;
		}
	}

	/// <summary>
	/// Requested size kept in range, so 4096 gives 1024 and 0 gives 2; both textures and the blur
	/// offsets use this value.
	/// </summary>
	private int ShadowResolution
	{
		get
		{
			return Mathf.Clamp(_Resolution, 2, 1024);
		}
	}

	private void Awake()
	{
		// Setup runs only in play mode; in the editor Update rebuilds the matrices every frame and
		// the lists come from the Find Shadow Casters menu item.
		if (Application.isPlaying)
		{
			// A quality setting without shadows removes the whole projector object.
			if (QualityManager._Selected != null && !QualityManager._Selected._RenderShadows)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
			else
			{
				if (QualityManager._Selected != null)
				{
					_Resolution = QualityManager._Selected._ShadowsResolution;
				}
				FindCasters();
				if (GameCamera.singleton != null)
				{
					// Records this projector's FastPos step so IsActive can compare the camera's
					// step against it.
					m_nFastPos = GameCamera.singleton.DistanceToFastPos(CoTransform.position.z);
				}
				foreach (GameObject blobShadow in _BlobShadows)
				{
					if (blobShadow)
					{
						// A blob's renderer stays on only if it was on and its object was active;
						// the object is then shown for static projectors and hidden for animated
						// ones.
						blobShadow.GetComponent<Renderer>().enabled &= blobShadow.activeSelf;
						blobShadow.SetActive(!_AnimatedProjector);
					}
				}
				// A static projector stops updating here, and Update only runs again once Activate
				// turns the component back on.
				enabled = _AnimatedProjector;
				// Matrices are baked once; setting m_bInitialized next keeps Update from
				// recomputing them for a static projector.
				UpdateProjection();
				m_bInitialized = true;
				m_ShadowCastMaterial = new Material(_ShadowCastShader);
				m_ShadowReceiverMaterial = new Material(_ShadowReceiverShader);
				m_ShadowClearMaterial = new Material(_ShadowClearShader);
			}
		}
	}

	private void OnEnable()
	{
		if (GameCamera.singleton != null)
		{
			m_nFastPos = GameCamera.singleton.DistanceToFastPos(CoTransform.position.z);
		}
	}

	private void OnDestroy()
	{
		// Releases every texture and material this component created, the per-object ones through
		// ClearObjects.
		CustomDestroy(m_RenderTexture);
		m_RenderTexture = null;
		CustomDestroy(m_ShadowTexture);
		m_ShadowTexture = null;
		CustomDestroy(m_ShadowBlurMaterial);
		m_ShadowBlurMaterial = null;
		CustomDestroy(m_ShadowCastMaterial);
		m_ShadowCastMaterial = null;
		CustomDestroy(m_ShadowReceiverMaterial);
		m_ShadowReceiverMaterial = null;
		CustomDestroy(m_ShadowClearMaterial);
		m_ShadowClearMaterial = null;
		ClearObjects(ref m_ShadowCasters);
		ClearObjects(ref m_ShadowReceivers);
	}

	/// <summary>
	/// Destroy is deferred and allowed only in play mode, so edit mode uses DestroyImmediate; null
	/// is ignored.
	/// </summary>
	private void CustomDestroy(UnityEngine.Object obj)
	{
		if (obj != null)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(obj);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(obj);
			}
		}
	}

	/// <summary>
	/// _AlwaysActive and edit mode always pass; in play mode the camera must be within the FastPos
	/// window and the projector must be uninitialized, animated or activated.
	/// </summary>
	private bool IsActive()
	{
		if (_AlwaysActive)
		{
			return true;
		}
		bool result = false;
		if (Application.isPlaying)
		{
			// Example: camera step 105 against own 100 gives 5, inside -20..10; camera step 75
			// gives -25 and nothing is drawn. This reads GameCamera.singleton without a null
			// check.
			int nFastPosDelta = GameCamera.singleton.FastPos - m_nFastPos;
			if (nFastPosDelta < -20 || nFastPosDelta > 10)
			{
			}
			else if (!m_bInitialized || _AnimatedProjector || m_bActivated)
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	private void Update()
	{
		if (!IsActive())
		{
			return;
		}
		// Matrices follow the transform every frame in the editor and for animated projectors.
		if (!Application.isPlaying || _AnimatedProjector || !m_bInitialized)
		{
			UpdateProjection();
			m_bInitialized = true;
		}
		// Recreates either texture when it is missing or the clamped resolution has changed.
		CreateTextures();
		int dynamicShadowsLayer = GameSettings.DynamicShadowsLayer;
		foreach (ShadowObject shadowCaster in m_ShadowCasters)
		{
			if (shadowCaster._GameObject && shadowCaster._GameObject.activeSelf && shadowCaster._GameObject.activeInHierarchy)
			{
				Matrix4x4 localToWorld = Matrix4x4.TRS(shadowCaster._Transform.position, shadowCaster._Transform.rotation, shadowCaster._Transform.lossyScale);
				// Maps the caster's local vertices through the falloff matrix so its material can
				// sample _FalloffTexture by distance past the near plane.
				shadowCaster._Material.SetMatrix("_ShadowClip", m_mtxClipping * localToWorld);
				DrawMesh(shadowCaster, dynamicShadowsLayer);
			}
		}
		foreach (ShadowObject shadowReceiver in m_ShadowReceivers)
		{
			if (shadowReceiver._GameObject && shadowReceiver._GameObject.activeSelf && shadowReceiver._GameObject.activeInHierarchy)
			{
				// Receivers go into the shadow camera with the clear material, on the same layer
				// as the casters.
				DrawMesh(shadowReceiver, dynamicShadowsLayer);
			}
		}
		// The camera is disabled, so this manual render draws the meshes queued for it and
		// triggers OnRenderImage.
		CoCamera.Render();
		// The rotation is copied after rendering, so it shows up in the next frame's render.
		if (_MainLightOrientation)
		{
			FixOrientation();
		}
	}

	private void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		// Offsets are in texture units: softness 1 at resolution 128 gives 1/128, about 0.0078,
		// and OFFSET_3 is three times that.
		ShadowBlurMaterial.SetFloat("OFFSETS", 1f * _Softness / (float)ShadowResolution);
		ShadowBlurMaterial.SetFloat("OFFSET_1", 1f * _Softness / (float)ShadowResolution);
		ShadowBlurMaterial.SetFloat("OFFSET_2", 2f * _Softness / (float)ShadowResolution);
		ShadowBlurMaterial.SetFloat("OFFSET_3", 3f * _Softness / (float)ShadowResolution);
		// The blur colour is the inverse of the shadow colour, so a grey 0.3 shadow gives 0.7.
		ShadowBlurMaterial.color = Color.white - _ShadowColor;
		RenderTexture temporary = RenderTexture.GetTemporary(ShadowResolution, ShadowResolution);
		m_ShadowTexture.DiscardContents();
		// Pass 0 goes from the camera image to a temporary texture and pass 1 from there into
		// m_ShadowTexture.
		Graphics.Blit(src, temporary, ShadowBlurMaterial, 0);
		Graphics.Blit(temporary, m_ShadowTexture, ShadowBlurMaterial, 1);
		RenderTexture.ReleaseTemporary(temporary);
		// LateUpdate projects nothing until the first blurred image exists.
		m_bImageReady = true;
	}

	private void LateUpdate()
	{
		if (!IsActive() || !m_bImageReady)
		{
			return;
		}
		int defaultLayer = GameSettings.DefaultLayer;
		foreach (ShadowObject shadowReceiver in m_ShadowReceivers)
		{
			if (shadowReceiver._GameObject && shadowReceiver._GameObject.activeSelf && shadowReceiver._GameObject.activeInHierarchy)
			{
				Transform receiverTransform = shadowReceiver._Transform;
				Matrix4x4 localToWorld = Matrix4x4.TRS(receiverTransform.position, receiverTransform.rotation, receiverTransform.lossyScale);
				shadowReceiver._Material2.SetMatrix("_ShadowProj", m_mtxProjection * localToWorld);
				// Set every frame because CreateTextures may replace m_ShadowTexture after
				// CreateObject stored an earlier one.
				shadowReceiver._Material2.mainTexture = m_ShadowTexture;
				// No camera is passed, so the projected shadow is drawn for every camera.
				Graphics.DrawMesh(shadowReceiver._Mesh, localToWorld, shadowReceiver._Material2, defaultLayer);
			}
		}
	}

	private void DrawMesh(ShadowObject shadowObject, int layer)
	{
		if (shadowObject._GameObject && shadowObject._GameObject.activeSelf && shadowObject._GameObject.activeInHierarchy)
		{
			Transform objectTransform = shadowObject._Transform;
			Matrix4x4 localToWorld = Matrix4x4.TRS(objectTransform.position, objectTransform.rotation, objectTransform.lossyScale);
			// Passing CoCamera limits the mesh to the shadow camera for this frame.
			Graphics.DrawMesh(shadowObject._Mesh, localToWorld, shadowObject._Material, layer, CoCamera);
		}
	}

	private void UpdateProjection()
	{
		Color black = Color.black;
		black.a = 0f;
		// Disabled so it renders only when Update calls Render; the clear colour is black with
		// zero alpha, so pixels without a mesh stay zero in every channel.
		CoCamera.enabled = false;
		CoCamera.renderingPath = RenderingPath.VertexLit;
		CoCamera.aspect = 1f;
		CoCamera.clearFlags = CameraClearFlags.Color;
		CoCamera.backgroundColor = black;
		Matrix4x4 projection;
		if (CoCamera.orthographic)
		{
			// Each side uses half of orthographicSize: size 10 gives bounds of -5..5 at aspect 1.
			float fHalfSize = CoCamera.orthographicSize * 0.5f;
			projection = Matrix4x4.Ortho(0f - fHalfSize * CoCamera.aspect, fHalfSize * CoCamera.aspect, 0f - fHalfSize, fHalfSize, CoCamera.nearClipPlane, CoCamera.farClipPlane);
		}
		else
		{
			projection = Matrix4x4.Perspective(CoCamera.fieldOfView, CoCamera.aspect, CoCamera.nearClipPlane, CoCamera.farClipPlane);
		}
		Matrix4x4 localToWorld = Matrix4x4.TRS(base.transform.position, base.transform.rotation, base.transform.lossyScale);
		Matrix4x4 inverse = localToWorld.inverse;
		Matrix4x4 axes = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
		Matrix4x4 scale = Matrix4x4.Scale(new Vector3(0.5f, 0.5f, 1f));
		Matrix4x4 offset = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0f), Quaternion.identity, Vector3.one);
		// Read right to left: world to projector space, halve x and y, flip z, project, then add
		// 0.5 times w, which after the perspective divide maps -1..1 onto 0..1 texture
		// coordinates.
		m_mtxProjection = offset * projection * axes * scale * inverse;
		// Without a falloff texture m_mtxClipping keeps its earlier value.
		if (!_FalloffTexture)
		{
			return;
		}
		float fInvFalloff = 1f / _FalloffDistance;
		scale = Matrix4x4.Scale(Vector3.one * fInvFalloff);
		offset = Matrix4x4.TRS(Vector3.one * (0f - CoCamera.nearClipPlane), Quaternion.identity, Vector3.one);
		axes = Matrix4x4.identity;
		// Row 0 becomes (0,0,1,0), so the first output is the scaled depth: near 1, distance 10
		// and z 6 give (6-1)/10 = 0.5.
		axes[0, 0] = 0f;
		axes[0, 1] = 0f;
		axes[0, 2] = 1f;
		m_mtxClipping = axes * scale * offset * inverse;
	}

	private void CreateTextures()
	{
		// Only the width is checked because both sides always use the same clamped size.
		if (!m_RenderTexture || m_RenderTexture.width != ShadowResolution)
		{
			CustomDestroy(m_RenderTexture);
			// The camera target gets a 16-bit depth buffer; the shadow texture below has none
			// because it is only blitted into.
			m_RenderTexture = new RenderTexture(ShadowResolution, ShadowResolution, 16, RenderTextureFormat.Default);
			m_RenderTexture.useMipMap = false;
			m_RenderTexture.Create();
			m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;
			CoCamera.targetTexture = m_RenderTexture;
		}
		if (!m_ShadowTexture || m_ShadowTexture.width != ShadowResolution)
		{
			CustomDestroy(m_ShadowTexture);
			m_ShadowTexture = new RenderTexture(ShadowResolution, ShadowResolution, 0, RenderTextureFormat.Default);
			m_ShadowTexture.useMipMap = false;
			m_ShadowTexture.hideFlags = HideFlags.HideAndDontSave;
			m_ShadowTexture.Create();
		}
	}

	[ContextMenu("Main Light Orientation")]
	private void FixOrientation()
	{
		if (_MainLight)
		{
			transform.rotation = _MainLight.transform.rotation;
		}
	}

	[ContextMenu("Find Shadow Casters")]
	private void FindCasters()
	{
		if (_ShadowCastParents != null)
		{
			// Clearing first destroys the old materials, so running the menu item again does not
			// leave them behind.
			ClearObjects(ref m_ShadowCasters);
			foreach (GameObject shadowCastParent in _ShadowCastParents)
			{
				// Passing true includes inactive children; each caster also needs a MeshFilter on
				// the same object.
				ShadowCaster[] componentsInChildren = shadowCastParent.GetComponentsInChildren<ShadowCaster>(true);
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					MeshFilter component = componentsInChildren[j].GetComponent<MeshFilter>();
					if (component)
					{
						m_ShadowCasters.Add(CreateObject(component, _ShadowCastShader, null));
					}
				}
			}
		}
		if (_ShadowReceivers == null)
		{
			return;
		}
		ClearObjects(ref m_ShadowReceivers);
		foreach (MeshFilter meshFilter in _ShadowReceivers)
		{
			if (meshFilter)
			{
				// Receivers get the clear shader for the shadow camera pass and the receiver
				// shader as _Material2 for the projected pass.
				m_ShadowReceivers.Add(CreateObject(meshFilter, _ShadowClearShader, _ShadowReceiverShader));
			}
		}
	}

	/// <summary>
	/// Wraps a mesh filter with its own material instances; a null shader2 leaves _Material2 null,
	/// which is the case for casters.
	/// </summary>
	private ShadowObject CreateObject(MeshFilter mesh_filter, Shader shader, Shader shader2)
	{
		ShadowObject shadowObject = new ShadowObject();
		shadowObject._Mesh = mesh_filter.sharedMesh;
		shadowObject._Transform = mesh_filter.transform;
		shadowObject._GameObject = mesh_filter.gameObject;
		shadowObject._MeshFilter = mesh_filter;
		shadowObject._Renderer = mesh_filter.GetComponent<Renderer>();
		shadowObject._Material = new Material(shader);
		shadowObject._Material.hideFlags = HideFlags.HideAndDontSave;
		shadowObject._Material.mainTexture = _FalloffTexture;
		if (shader2)
		{
			shadowObject._Material2 = new Material(shader2);
			shadowObject._Material2.hideFlags = HideFlags.HideAndDontSave;
			shadowObject._Material2.mainTexture = m_ShadowTexture;
		}
		return shadowObject;
	}

	private void ClearObjects(ref List<ShadowObject> objects)
	{
		foreach (ShadowObject shadowObject in objects)
		{
			// _Material is destroyed immediately in either mode, while _Material2 goes through
			// CustomDestroy, which skips the casters' null.
			UnityEngine.Object.DestroyImmediate(shadowObject._Material);
			CustomDestroy(shadowObject._Material2);
		}
		objects.Clear();
	}

	/// <summary>
	/// Re-enables a static projector, and the flag lets IsActive pass while the camera is in range.
	/// </summary>
	private void Activate()
	{
		enabled = true;
		m_bActivated = true;
	}

	private void Deactivate()
	{
		// Only the flag is cleared and the component stays enabled, so for a static projector
		// without _AlwaysActive IsActive now returns false.
		m_bActivated = false;
	}

	[ContextMenu("Set Ambient Color as Shadow")]
	private void AmbientAsShadowColor()
	{
		// OnRenderImage inverts this colour for the blur material.
		_ShadowColor = RenderSettings.ambientLight;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.matrix = Matrix4x4.TRS(CoTransform.position, CoTransform.rotation, CoTransform.lossyScale);
		// Aspect is forced to 1 to match UpdateProjection; yellow shows the whole frustum and red
		// the span from the near plane to near plus _FalloffDistance.
		CoCamera.aspect = 1f;
		Gizmos.DrawFrustum(Vector3.zero, CoCamera.fieldOfView, CoCamera.farClipPlane, CoCamera.nearClipPlane, CoCamera.aspect);
		Gizmos.color = Color.red;
		Gizmos.DrawFrustum(Vector3.zero, CoCamera.fieldOfView, CoCamera.nearClipPlane, CoCamera.nearClipPlane + _FalloffDistance, CoCamera.aspect);
	}

	/// <summary>
	/// Size before clamping; replaced by the quality setting in play mode.
	/// </summary>
	public int _Resolution = 128;

	public Light _MainLight;

	public bool _MainLightOrientation;

	public GameObject[] _ShadowCastParents;

	public MeshFilter[] _ShadowReceivers;

	public GameObject[] _BlobShadows;

	public Shader _ShadowCastShader;

	public Shader _ShadowReceiverShader;

	public Shader _ShadowClearShader;

	public Shader _ShadowBlurShader;

	public bool _AlwaysActive;

	public Color _ShadowColor;

	public Texture2D _FalloffTexture;

	public float _FalloffDistance = 10f;

	/// <summary>
	/// Animated projectors recompute matrices every frame and stay enabled; static ones bake once
	/// in Awake.
	/// </summary>
	public bool _AnimatedProjector;

	[Range(0f, 5f)]
	public float _Softness = 1f;

	private List<ShadowObject> m_ShadowCasters = new List<ShadowObject>();

	private List<ShadowObject> m_ShadowReceivers = new List<ShadowObject>();

	private Material m_ShadowBlurMaterial;

	private Material m_ShadowCastMaterial;

	private Material m_ShadowReceiverMaterial;

	private Material m_ShadowClearMaterial;

	private RenderTexture m_ShadowTexture;

	private RenderTexture m_RenderTexture;

	/// <summary>
	/// World space to shadow texture coordinates, used by the receivers' second material.
	/// </summary>
	private Matrix4x4 m_mtxProjection;

	/// <summary>
	/// World space to falloff coordinates, used by the casters' material.
	/// </summary>
	private Matrix4x4 m_mtxClipping;

	private bool m_bInitialized;

	private bool m_bActivated;

	/// <summary>
	/// FastPos step for this projector's z position, refreshed in Awake and OnEnable.
	/// </summary>
	private int m_nFastPos;

	private Transform m_CoTransform;

	private Camera m_CoCamera;

	private bool m_bImageReady;

	/// <summary>
	/// Per-mesh record built by CreateObject: scene references plus materials owned by this
	/// projector.
	/// </summary>
	public class ShadowObject
	{
		public MeshFilter _MeshFilter;

		public Mesh _Mesh;

		public Transform _Transform;

		public GameObject _GameObject;

		public Renderer _Renderer;

		public Material _Material;

		public Material _Material2;
	}
}
