/*
 * Asset holding one color, white by default, plus a description.
 */
using UnityEngine;

public class SOColor : ScriptableObject
{
	public Color _Color = Color.white;

	public string _Description = string.Empty;
}
