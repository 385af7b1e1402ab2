/*
 * Serializable glyph record that CustomFont.ParseLayout fills with position, size, offsets and
 * advance, all divided by the font texture's width or height.
 */
using UnityEngine;

[System.Serializable]
public class Character
{
	public int id;
	public string ch;
	public float x;
	public float y;
	public float w;
	public float h;
	public float u;
	public float v;
	public float offset_x;
	public float offset_y;
	public float xadvance;
}
