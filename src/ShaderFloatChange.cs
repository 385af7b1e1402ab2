/*
 * Gives every listed renderer one shared runtime copy of _Material. Every frame it writes _Value
 * into the copy's float property _PropertyName, so the value can be animated without changing the
 * asset. The copy is destroyed along with this component.
 */
using UnityEngine;

public class ShaderFloatChange : MonoBehaviour
{
	public float _Value;
	public string _PropertyName;
	public Renderer[] _Renderers;
	public Material _Material;

	Material m_MaterialCopy;

	void Start()
	{
		m_MaterialCopy = Instantiate( _Material ) as Material;

		foreach( Renderer rend in _Renderers )
		{
			rend.material = m_MaterialCopy;
		}
	}

	void Update()
	{
		m_MaterialCopy.SetFloat( _PropertyName, _Value );
	}

	void OnDestroy()
	{
		if( m_MaterialCopy != null )
		{
			Destroy( m_MaterialCopy );
		}
	}

	[ContextMenu( "GetRenderersInChildren" )]
	void GetRenderers()
	{
		_Renderers = GetComponentsInChildren<Renderer>();
	}
}
