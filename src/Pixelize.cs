/*
 * Draws the assigned render texture to the screen instead of the camera's image, also in the
 * editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Pixelize : MonoBehaviour
{
	public RenderTexture Source;

	private void Start()
	{
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(Source, destination);
	}
}
