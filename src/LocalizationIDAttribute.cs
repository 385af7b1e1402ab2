/*
 * Editor-only attribute that finds a LocalizationManager when it is constructed, first among
 * loaded objects and otherwise on a prefab loaded from Resources. It then maps a localization ID
 * to text by scanning that manager's rows.
 */
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class LocalizationIDAttribute : PropertyAttribute
{
	private LocalizationManager m_COLocalizationManager;

	public LocalizationIDAttribute()
	{
		var iterator = GameObject.FindObjectsOfType(typeof(LocalizationManager));
		if(iterator.Length > 0)
		{
			m_COLocalizationManager = iterator[0] as LocalizationManager;
		}
		else
		{
			var object_refference = Resources.Load<GameObject>("Singletons/LocalizationManager");
			if(object_refference != null)
			{
				m_COLocalizationManager = object_refference.GetComponent<LocalizationManager>();
			}
		}
	}

	public string GetText(string strLocalizationID)
	{
		//Return text based on the current language
		if(!string.IsNullOrEmpty(strLocalizationID) &&
			m_COLocalizationManager != null &&
			m_COLocalizationManager._Text.Length > 0 &&
			m_COLocalizationManager._Text[0]._Columns.Length > 1)
		{
			// The first row whose first column equals the ID wins, so duplicate IDs resolve to the
			// earliest row; the text comes from the third column.
			for(int i = 0; i < m_COLocalizationManager._Text.Length; ++i)
			{
				if(m_COLocalizationManager._Text[i]._Columns[0] == strLocalizationID)
				{
					return m_COLocalizationManager._Text[i]._Columns[2];
				}
			}
		}

		// Also returned for an empty ID or when no manager was found.
		return string.Empty;
	}
}
