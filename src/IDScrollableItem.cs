using UnityEngine;

/// <summary>
/// Represents an instance of an item for an scrollable list.
/// </summary>
public class IDScrollableItem : MonoBehaviour
{
	//
	// Attributes
	//
	
	/// <summary>
	/// Size of the item.
	/// </summary>
	public Vector2 _Size;
	
	[Header("Debug Settings")]
	public bool _DrawGizmos;
	
	//
	// Accessor
	//
	
	public Vector3 LocalPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}
	
	public Vector3 Size
	{
		get { return _Size; }
	}
	
	public Vector2 Extends
	{
		get { return Size * 0.5f; }
	}
	
	//
	// Methods
	//
	
	public void MoveItemVertical(float fDeltaY)
	{
		LocalPosition += new Vector3(0, fDeltaY, 0);
	}
	
	public void MoveItemHorizontal(float fDeltaX)
	{
		LocalPosition += new Vector3(fDeltaX, 0, 0);
	}
	
	private void OnDrawGizmos()
	{
		if (_DrawGizmos)
		{
			Gizmos.DrawWireCube(transform.position, new Vector3(_Size.x, _Size.y, 1));
		}
	}
}
