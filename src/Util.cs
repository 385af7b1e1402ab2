using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using System.IO;

static public class Util
{
	static public void SetMaterialColor(Material coMaterial, Color coColor)
	{
		if (coMaterial.HasProperty("_Color"))
		{
			coMaterial.color = coColor;
		}
		else
		{
			coMaterial.SetColor("_TintColor", coColor);
		}
	}
	
	static public void SetMaterialColorKeepAlpha(Material coMaterial, Color coColor)
	{
		if (coMaterial.HasProperty("_Color"))
		{
			coColor.a = coMaterial.color.a;
			coMaterial.color = coColor;
		}
		else
		{
			coColor.a = coMaterial.GetColor("_TintColor").a;
			coMaterial.SetColor("_TintColor", coColor);
		}
	}
	
	static public void SetMaterialKeepAlpha(Renderer coRenderer, Material coMaterial)
	{
		if (coRenderer && coMaterial)
		{
			string strRendererProperty = ((coRenderer.material.HasProperty("_Color")) ? "_Color" : "_TintColor");
			string strMaterialProperty = ((coMaterial.HasProperty("_Color")) ? "_Color" : "_TintColor");
			
			Color oldColor = coRenderer.material.GetColor(strRendererProperty);
			
			coRenderer.material = coMaterial;
			
			Color newColor = coRenderer.material.GetColor(strMaterialProperty);
			
			newColor.a = oldColor.a;
			
			coRenderer.material.SetColor(strMaterialProperty, newColor);
		}
	}
	
	static public void SetTextColorKeepAlpha(TextMesh coTextMesh, Color vColor)
	{
		vColor.a = coTextMesh.color.a;
		coTextMesh.color = vColor;
	}
	
	static public float Angle(Vector3 from, Vector3 to)
	{
		float signed = Vector3.Cross(from, to).y < 0 ? -1f : 1f;
		return Vector3.Angle(to, from) * signed;
	}
	
	// Floating point equality comparison approximation
	static public bool Approximately(float a, float b, float epsilon)
	{
		return Mathf.Abs(a - b) < epsilon;
	}
	
	// Linear interpolation
	static public float Lerp(float a, float b, float t)
	{
		return (1-t)*a + b*t;
	}
	
	static public float Slerp(float a, float b, float t)
	{
		float sinT = Mathf.Sin(t*Mathf.PI/2);
		return Mathf.Lerp(a, b, sinT);
	}
	
	static public GameObject Find(string name)
	{
		GameObject goExists = GameObject.Find(name);

		if (goExists == null)
		{
			throw new System.Exception("Brakuje obiektu: " + name);
		}

		return goExists;
	}

	static public Component FindObjectOfType(Type type)
	{
		UnityEngine.Object goExists = UnityEngine.Object.FindObjectOfType(type);

		if (goExists == null)
		{
			throw new MissingComponentException("Brakuje obiektu o typie " + type.Name);
		}

		return (Component)goExists;
	}

	static public GameObject FindGameObjectWithTag(string tag)
	{
		GameObject goExists = GameObject.FindWithTag(tag);

		if (goExists == null)
		{
			throw new MissingComponentException("Brakuje obiektu o tagu " + tag);
		}

		return goExists;
	}

	static public void EnableGameObject(string name, bool enable = true)
	{
		GameObject goExists = GameObject.Find(name);

		if (goExists)
		{
			goExists.SetActive(enable);
		}
	}

	static public TimeSpan GetPassedTimeSinceLastTime(string strTimeID)
	{
		CultureInfo cultureInfo = new CultureInfo("en-US");
		string strSavedTime = PlayerPrefsWrapper.GetString(strTimeID, DateTime.Now.ToString(cultureInfo.DateTimeFormat));
		
		try
		{
			DateTime dtSavedTime = DateTime.Parse(strSavedTime, cultureInfo);
			return DateTime.Now.Subtract(dtSavedTime);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);
			return new TimeSpan(0, 0, 0);
		}
	}

	static public TimeSpan GetPassedTime(DateTime prevDate, DateTime nextDate)
	{
		return nextDate.Subtract(prevDate);
	}
	
	static public void SaveTime(string strTimeID, DateTime cDate)
	{
		CultureInfo cultureInfo = new CultureInfo("en-US");
		PlayerPrefsWrapper.SetString(strTimeID, cDate.ToString(cultureInfo.DateTimeFormat));
	}

	static public DateTime LoadTime(string strTimeID)
	{
		CultureInfo cultureInfo = new CultureInfo("en-US");
		string strSavedTime = PlayerPrefsWrapper.GetString(strTimeID, DateTime.Now.ToString(cultureInfo.DateTimeFormat));
		
		try
		{
			return DateTime.Parse(strSavedTime, cultureInfo);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);
			return DateTime.Now;
		}
	}
	
	static public string GetTimeStamp()
	{
		return System.DateTime.Now.ToString("yyyyMMddHHmmss");
	}

	static public string GetString(byte[] strBytes)
	{
		return Encoding.Unicode.GetString(strBytes);
	}
	
    static public byte[] GetBytes(string strText)
	{
		return Encoding.Unicode.GetBytes(strText);
	}

	static public string[] ReadAllLines(string path)
	{
		return File.ReadAllLines(path);
	}

	static public void WriteAllLines(string path, string[] vAllLines)
	{
		File.WriteAllLines(path, vAllLines);
	}

	static public byte[] ReadAllBytes(string filename)
	{
        if(!File.Exists(filename))
            return null ;
            
		var fileLength = new System.IO.FileInfo(filename).Length;
		byte[] fileContent;

		using (System.IO.BinaryReader fileReader = new System.IO.BinaryReader(File.Open(filename, System.IO.FileMode.Open)))
		{			
			// Create a byte array of file stream length
			fileContent = new byte[fileLength];

			// Read block of bytes from stream into the byte array
			fileContent = fileReader.ReadBytes((int)fileLength);
		}		
		return fileContent;
	}

	static public void WriteAllBytes(string filename, byte[] bytes)
	{
		using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(File.Open(filename, System.IO.FileMode.Create)))
		{
			// Write all the bytes in the byte[] into the file
			writer.Write(bytes, 0, bytes.Length);
        }
    }

	static public string ReadAllText(string filename)
	{
		string tResult = string.Empty;
		
		using (StreamReader stream = new StreamReader(filename, true))
        {
        	tResult = stream.ReadToEnd();
        }
		
		return tResult;
	}

	static public void WriteAllText(string filename, string contents)
	{
		using (StreamWriter outfile = new StreamWriter(filename))
		{
			outfile.Write(contents);
		}
	}
	
	static public Texture2D GetScreenShot(Camera coCamera, int nWidth, int nHeight, int nDepthBuffer)
	{
		RenderTexture rtOld = RenderTexture.GetTemporary(nWidth, nHeight, nDepthBuffer);

		RenderTexture.active = rtOld;
        coCamera.targetTexture = rtOld;
		
		// For fix bug with resoulton screenshot
		if ((nWidth != Screen.width) || (nHeight != Screen.height))
		{
			coCamera.ResetAspect();
		}
		
		coCamera.Render();
		
		Texture2D tmpTexture = new Texture2D(rtOld.width, rtOld.height, TextureFormat.ARGB32, false);
		tmpTexture.ReadPixels(new Rect(0, 0, rtOld.width, rtOld.height), 0, 0);
        
        coCamera.targetTexture = null;
		
		RenderTexture.active = null;
		
		RenderTexture.ReleaseTemporary(rtOld);
		
		return tmpTexture;
	}

	static public void OpenFacebookPage(string strFacebookHttp, string strFacebookLink)
	{
		float fTimeStarted = Time.timeSinceLevelLoad;

		Application.OpenURL(strFacebookLink);

		if (Time.timeSinceLevelLoad - fTimeStarted <= 1.0f)
		{
			Application.OpenURL(strFacebookHttp);
		}
	}

	static private int FindCharacter(char id, Font font)
	{
		int result = -1;
		
		CharacterInfo[] details = font.characterInfo;
		for (int i = 0; i < details.Length; i++)
		{
			if (details[i].index == id)
			{
				result = i;
				break;
			}
		}
		
		return result;
	}
	
	public static string ReduceTextSize(string strText, float fWidth, TextMesh textMesh, char cFinish = 'Ж')
	{
		string savetxt = textMesh.text;
		string[] text = strText.Split(' ');
		
		if ((text == null) || (text.Length == 0))
		{
			return strText;
		}
		
		return text[0];
	}
	
	public static void ShareImage(string strFileName, Texture2D coTexture2D, string strAlbumName, string strTitle, string strSubject, string strText, string strLink, Action actionCanceled, Action<string> actionCompleted)
	{
		try
		{
			byte[] data = coTexture2D.EncodeToPNG();
			string strPath = Application.persistentDataPath + "/" + strFileName;
			
#if UNITY_EDITOR
			Util.WriteAllBytes(strPath, data);
			return;
#endif
			
			FileStream fileStream = new FileStream(strPath, FileMode.Create, System.IO.FileAccess.Write);
			
			fileStream.Write(data, 0, data.Length);
			fileStream.Close();
			
			ShareImage(strPath, strAlbumName, strTitle, strSubject, strText, strLink, actionCanceled, actionCompleted);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[] { "OK" });
		}
	}
	
	public static void ShareScreenshot(string strFileName, string strAlbumName, string strTitle, string strSubject, string strText, string strLink, Action actionCanceled = null, Action<string> actionCompleted = null)
	{
		try
		{
			Application.CaptureScreenshot(strFileName);
			
			// Application.CaptureScreenshot saves to here
			string strPath = Application.persistentDataPath + "/" + strFileName;
			
#if UNITY_EDITOR
			return;
#endif
			
			ShareImage(strPath, strAlbumName, strTitle, strSubject, strText, strLink, actionCanceled, actionCompleted);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[] { "OK" });
		}
	}
	
	
	
	public static void ShareImage(string strPath, string strAlbumName, string strTitle, string strSubject, string strText, string strLink, Action actionCanceled = null, Action<string> actionCompleted = null)
	{
		try
		{
			PlayerPrefsWrapper.SetString("ShareImgPath", strPath);
			
			Prime31.EtceteraAndroid.shareWithNativeShareIntent(strText, strSubject, strTitle, strPath);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[] { "OK" });
		}
	}
	
	
	private static void EvShareCanceled()
	{
		EvShareCompleted("Canceled");
	}
	
	private static void EvShareCompleted(string strType)
	{
		string strPath = PlayerPrefsWrapper.GetString("ShareImgPath", string.Empty);
		
		if (strPath != string.Empty)
		{
			try
			{
				File.Delete(strPath);
			}
			catch (Exception ex)
			{
				Debug.LogError("EvShareCompleted: Nie udalo sie usunac pliku " + strPath + " -> " + ex.Message);
			}
		}
	}
	
	public static byte[] GetCRC(byte[] tData)
	{
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
		{
			return md5.ComputeHash(tData);
		}
	}
	
	public static bool CompareCRC(byte[] tData1, byte[] tData2)
	{
		if ((tData1 == null) ||
			(tData2 == null) ||
			(tData1.Length != tData2.Length))
		{
			return false;
		}
		
		for (int i = 0; i < tData1.Length; ++i)
		{
			if (tData1[i] != tData2[i])
			{
				return false;
			}
		}
		
		return true;
	}
}
