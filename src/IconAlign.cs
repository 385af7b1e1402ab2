/*
 * Fits a GUI element to the device's safe area. The safe-area rectangle is mapped to world space
 * through a GUI camera. The element is then optionally rescaled and moved to a point given as
 * fractions of that area, plus offsets in units of _VirtualBounds. Awake records the starting
 * scale, and Start resolves the camera and applies the layout. OnEnable and EvScreenRotated
 * reapply the layout later.
 */
using UnityEngine;

public class IconAlign : MonoBehaviour {

	public bool _AlignX = true;
	public bool _AlignY = true;
	 
	 

	public Camera _GUICamera ;
	public Bounds _VirtualBounds;
	public Vector2 _ParentDelta;
	public Vector2 _LocalDelta;

	
	 
	public bool _ScaleX = false;
	public bool _ScaleY = false;

	 
	public float _SizeX = 0.5f;
	public float _SizeY = 0.5f;


	Transform m_COTransform;
	Vector3 m_vOriginalScale = Vector3.one;
	bool m_bWasStart = false;
	 

	   void Awake()
	   {
	   		m_COTransform = transform;
		    Init();   
	   }

	void OnEnable()
	{
		// Skipped before Start, so the camera is resolved before the first layout.
		if (m_bWasStart)
		{
			UpdateLepy(_GUICamera ); 
		}
	}


	void Start()
	{
		if( _GUICamera == null )
			_GUICamera = TSingleton<GUICamera>.singleton._GUICamera;
		
		UpdateLepy(_GUICamera ); 

		m_bWasStart = true;
	}

	void OnDisable(){ 
	 
	 
	}

	public void Init()
	{			 
		m_vOriginalScale = m_COTransform.localScale;  
	}
	
	
	 
	
	
	public void UpdateLepy( Camera GUICamera)
	{
	
		Bounds  b = new Bounds(Vector3.zero , Vector3.zero) ;
		Rect r = SafeArea.NormalizedScreenRect;
 
 
		b.SetMinMax(
			GUICamera.ViewportToWorldPoint( r.min ), 
			GUICamera.ViewportToWorldPoint( r.max ) 
			);  
			
			
		if(_ScaleX || _ScaleY)
		{
			float fScaleX = _VirtualBounds.size.x / b.size.x;  
			float fScaleY = _VirtualBounds.size.y / b.size.y;  


			// Large sentinel so an axis with scaling off never wins Mathf.Min; the element keeps
			// its proportions and fits the tighter enabled axis.
			float fNewScaleX = 100000f; 
			float fNewScaleY = 100000f; 

			if( _ScaleX )
			{
				fNewScaleX = _SizeX / fScaleX;
			}

			if( _ScaleY )
			{  
				fNewScaleY = _SizeY / fScaleY; 
			}  

			m_COTransform.localScale = m_vOriginalScale * Mathf.Min(fNewScaleX, fNewScaleY);
		}
		   
		Vector3 vCenter = m_COTransform.position;
		
		Vector3 vNewPos = b.min;
		vNewPos.z = vCenter.z;
				
		if( _AlignX )
		{
			// Example: a safe area from x -5 to 5, with _ParentDelta.x 0.5 and zero local delta
			// and virtual centre, puts the element at x 0.
			vNewPos.x += b.size.x * _ParentDelta.x + (_LocalDelta.x*2) * _VirtualBounds.extents.x  + _VirtualBounds.center.x ;
		}
		else
		{
			vNewPos.x = vCenter.x ;
		}
		
		if( _AlignY )
		{
			vNewPos.y +=  b.size.y  * _ParentDelta.y +  (_LocalDelta.y * 2) * _VirtualBounds.extents.y + _VirtualBounds.center.y ;
		}
		else
		{
			vNewPos.y = vCenter.y;
		}
		m_COTransform.position = vNewPos;
	}
	
	void EvScreenRotated( ScreenOrientation eScreenOreintation)
	{
		UpdateLepy(_GUICamera);
	}
}
