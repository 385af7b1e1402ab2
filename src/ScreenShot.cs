using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Saves a captured picture: TakeScreenShot encodes the texture, writes it under
/// Application.persistentDataPath with the given file name (the file is written off the main
/// thread, the game goes on meanwhile) and hands the file to the device's photo album. IsSaving is
/// true until then; EventScreenshotFinished tells that it is over, saved or not.
/// </summary>
public class ScreenShot : MonoBehaviour
{
	public string _AlbumName = "Screenshots";

	public event Action EventScreenshotFinished;

	private bool m_bIsSaving;

	public bool IsSaving
	{
		get { return m_bIsSaving; }
	}

	public void TakeScreenShot(string strFileName, Texture2D coTexture)
	{
		if (m_bIsSaving)
		{
			Debug.LogWarning("ScreenShot: still saving, " + strFileName + " skipped");
			return;
		}

		m_bIsSaving = true;
		StartCoroutine(Save(strFileName, coTexture));
	}

	private IEnumerator Save(string strFileName, Texture2D coTexture)
	{
		string strPath = Path.Combine(Application.persistentDataPath, strFileName);
		Task coWrite = null;

		try
		{
			// The same encoding as the game's other saved pictures (Util.ShareImage).
			byte[] vData = coTexture.EncodeToPNG();
			coWrite = Task.Run(() => File.WriteAllBytes(strPath, vData));
		}
		catch (Exception e)
		{
			Debug.LogError("ScreenShot: " + e.Message);
		}

		while (coWrite != null && !coWrite.IsCompleted)
		{
			yield return null;
		}

		if (coWrite != null && coWrite.IsFaulted)
		{
			Debug.LogError("ScreenShot: could not write " + strPath + ": " + coWrite.Exception.GetBaseException().Message);
		}
		else if (coWrite != null)
		{
			IDEtceteraWrapper.SaveImageToPhotoAlbum(strPath, strFileName, _AlbumName);
		}

		m_bIsSaving = false;

		if (EventScreenshotFinished != null)
		{
			EventScreenshotFinished();
		}
	}
}
