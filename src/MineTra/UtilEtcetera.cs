using UnityEngine;

namespace MineTra
{
	/// <summary>
	/// Picture helpers.
	/// </summary>
	public class UtilEtcetera
	{
		/// <summary>
		/// Renders the cameras, in the given order (each over the previous, as on screen), into one
		/// picture of the given size and returns it (read back for saving, not uploaded for drawing);
		/// null cameras are skipped.
		/// </summary>
		static public Texture2D GetScreenShot(Camera[] vCameras, int nWidth, int nHeight, int nDepthBuffer)
		{
			RenderTexture coTarget = RenderTexture.GetTemporary(nWidth, nHeight, nDepthBuffer);
			RenderTexture coOldActive = RenderTexture.active;

			foreach (Camera coCamera in vCameras)
			{
				if (coCamera == null)
				{
					continue;
				}

				RenderTexture coOldTarget = coCamera.targetTexture;
				coCamera.targetTexture = coTarget;
				if ((nWidth != Screen.width) || (nHeight != Screen.height))
				{
					coCamera.ResetAspect();
				}
				coCamera.Render();
				coCamera.targetTexture = coOldTarget;
			}

			RenderTexture.active = coTarget;
			Texture2D coTexture = new Texture2D(nWidth, nHeight, TextureFormat.ARGB32, false);
			coTexture.ReadPixels(new Rect(0, 0, nWidth, nHeight), 0, 0);

			RenderTexture.active = coOldActive;
			RenderTexture.ReleaseTemporary(coTarget);

			return coTexture;
		}
	}
}
