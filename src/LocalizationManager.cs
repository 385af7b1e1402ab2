/*
 * Keeps a persistent singleton of localized strings and textures keyed by text ID, with one column
 * per language. Only on the instance that passes the singleton check, Awake restores or picks the
 * language through PlayerPrefs, then copies the serialized arrays _LanguagesData, _Text and
 * _TextureText into dictionaries. The runtime lookups GetText, GetTextureText and GetFontData read
 * those dictionaries. The table and editor methods work on the serialized arrays directly, so they
 * also work before Awake has run. Changing language through LoadLanguage stores the choice and
 * raises a static event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LocalizationManager: TSingleton<LocalizationManager>
{
    /// <summary>
    /// The numeric values double as column offsets: a text column is the value plus one, so NOTES
    /// reads column 1 and ENGLISH column 2. NOTES (0) also marks "no saved language" in Awake.
    /// </summary>
    public enum ELanguageID
    {
        NOTES = 0,
        ENGLISH = 1,
        FRENCH, 
        ITALIAN,
        GERMAN,
        SPANISH,
        PORTUGUESE,
        POLISH,
        RUSSIAN,
        JAPANESE,
        CHINESE_SIMPLIFIED,
        KOREAN,
        VIETNAMESE,
        INDONESIAN,
    }

    [System.Serializable]
    public class LanguageData
    {
        public ELanguageID _LanguageID;
        public Font _Font = null;


        public void Init()
        {
        }
    }


    [System.Serializable]
    public class Row
    {
        /// <summary>
        /// Column 0 is the text ID used as the dictionary key, and column n+1 holds the text for
        /// language value n.
        /// </summary>
        public string[] _Columns;
    }

    [System.Serializable]
    public class TextureRow
    {
        /// <summary>
        /// Wraps each texture in its own LocalizedTexture with an empty resource path, so
        /// LoadTexture cannot bring these entries back once they are unloaded.
        /// </summary>
        public TextureRow(List<Texture> vRow)
        {
            _LocalizedTextures = new LocalizedTexture[vRow.Count];

            for (int i = 0; i < _LocalizedTextures.Length; ++i)
            {
                _LocalizedTextures[i] = new LocalizedTexture();
                _LocalizedTextures[i].Texture = vRow[i];
            }
        }
        /// <summary>
        /// Leaves the array null, so _LocalizedTextures must be assigned before any other member is
        /// used, since they all read its Length.
        /// </summary>
        public TextureRow()
        {
            _LocalizedTextures = null;
        }

        public LocalizedTexture this[int nIndex]
        {
            get
            {
                // An index at or past the end returns null, but a negative index still throws from
                // the array access.
                if (nIndex < _LocalizedTextures.Length)
                {
                    return _LocalizedTextures[nIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces both the cached texture and the path, and ignores an index past the end.
        /// </summary>
        public void SetTexture(int nIndex, Texture coTexture, string strTexturePath)
        {
            if (nIndex < _LocalizedTextures.Length)
            {
                _LocalizedTextures[nIndex].Texture = coTexture;
                _LocalizedTextures[nIndex]._TextureResourcePath = strTexturePath;
            }
        }

        public void LoadTextures()
        {  
            if (_LocalizedTextures.Length > 0)
            {
                for (int i = 0; i < _LocalizedTextures.Length; ++i)
                {
                    _LocalizedTextures[i].LoadTexture();
                }
            }
        }

        public void UnloadTextures()
        {
            for (int i = 0; i < _LocalizedTextures.Length; ++i)
            {
                _LocalizedTextures[i].UnloadTexture();
            }
        }

        /// <summary>
        /// Loads on demand and returns the cached texture. The result is null when the index is
        /// past the end or the path yields no Texture.
        /// </summary>
        public Texture LoadTexture(int nIndex)
        {
            if (nIndex < _LocalizedTextures.Length)
            {
                _LocalizedTextures[nIndex].LoadTexture();

                return _LocalizedTextures[nIndex].Texture;
            }

            return null;
        }

        public void UnloadTexture(int nIndex)
        {
            if (nIndex < _LocalizedTextures.Length)
            {
                _LocalizedTextures[nIndex].UnloadTexture();
            }
        }

        public int NumTextures
        {
            get
            {
                return _LocalizedTextures.Length;
            }
        }

        /// <summary>
        /// Appends one empty entry (empty path, no texture) by copying the array into a list and
        /// back, so the row grows by exactly one column.
        /// </summary>
        public void AddColumn()
        {
            List<LocalizedTexture> vRow = new List<LocalizedTexture>(_LocalizedTextures);

            vRow.Add(new LocalizedTexture());

            _LocalizedTextures = vRow.ToArray();
        }

        /// <summary>
        /// Later columns shift down by one, and an index past the end does nothing.
        /// </summary>
        public void RemoveColumn(int nIndex)
        {
            if (nIndex < _LocalizedTextures.Length)
            {
                List<LocalizedTexture> vRow = new List<LocalizedTexture>(_LocalizedTextures);

                vRow.RemoveAt(nIndex);

                _LocalizedTextures = vRow.ToArray();
            }
        }

        /// <summary>
        /// Key for m_vTextureText; a duplicate makes Awake throw on Dictionary.Add.
        /// </summary>
        public string _TextID = string.Empty;

        public LocalizedTexture[] _LocalizedTextures; 
    }

    [System.Serializable]
    public class LocalizedTexture
    {
        public LocalizedTexture()
        {
            _TextureResourcePath = string.Empty;

            m_COTexture = null;
        }
        public LocalizedTexture(string strPath)
        {
            _TextureResourcePath = strPath;

        }

        public Texture Texture
        {
            set
            {
                m_COTexture = value;
            }
            get
            {
                return m_COTexture;
            }
        }

        public void LoadTexture()
        {
            // Loads lazily: a texture that is already set is kept, and an empty path loads
            // nothing. The as cast leaves null when the resource is missing or is not a Texture.
            if (m_COTexture == null)
            {
                if (_TextureResourcePath.Length > 0)
                {
                    m_COTexture = Resources.Load(_TextureResourcePath, typeof(Texture)) as Texture;
                }
            }
        }

        public void UnloadTexture()
        {
            if (m_COTexture != null)
            {
                // Releases the asset through Resources and clears the cache, so the next
                // LoadTexture fetches it again from the path.
                Resources.UnloadAsset(m_COTexture);
                m_COTexture = null;
            }
        }

        private Texture m_COTexture;
        public string _TextureResourcePath = string.Empty;
    }

    /// <summary>
    /// Raised only from LoadLanguage(ELanguageID), and only when the language actually changes.
    /// </summary>
    public static event Action<ELanguageID> EventNewLanguageLoaded;

    public ELanguageID SelectedLanguage
    {
        get
        {
            return m_eSelectedLanguage;
        }
    }

    /// <summary>
    /// Shorthand for GetText, so a missing ID logs an error and yields an empty string.
    /// </summary>
    public string this [string id]
    {
        get
        {
            return GetText(id);
        }
    }


    //!! Zu beachten das die Column, Language und Row die gleiche Ordnung hat, wie in der Localization Tabelle
    public LanguageData[] _LanguagesData;
    public Row[] _Text;
    public TextureRow[] _TextureText;

    //Interne Tabellen
    private Dictionary<ELanguageID, LanguageData> m_vData = new Dictionary<ELanguageID, LanguageData>();
    /// <summary>
    /// Holds the same Row objects as _Text, so edits made through SetTextToTable also show up in
    /// GetText.
    /// </summary>
    private Dictionary<string, Row> m_vText = new Dictionary<string, Row>(); 
    private Dictionary<string, TextureRow> m_vTextureText = new Dictionary<string, TextureRow>();

    // Momentanen eingestellte Sprache
    private ELanguageID m_eSelectedLanguage;

    protected override void Awake()
    {
        base.Awake();

        // Only the instance that the base Awake kept as singleton does the setup; any other copy
        // skips persistence and table building.
        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);

            // A stored 0 (NOTES) means no language has been chosen yet; this includes the default
            // when no key exists. In that case the system language is mapped below and saved.
            m_eSelectedLanguage = (ELanguageID)PlayerPrefs.GetInt("SelectedLanguage", 0);

            if (m_eSelectedLanguage == ELanguageID.NOTES)
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:                m_eSelectedLanguage = ELanguageID.ENGLISH;          break;
                    case SystemLanguage.Portuguese:  m_eSelectedLanguage = ELanguageID.PORTUGUESE;       break;
                    case SystemLanguage.French: m_eSelectedLanguage = ELanguageID.FRENCH;         break;
                    case SystemLanguage.Polish:            m_eSelectedLanguage = ELanguageID.POLISH;           break;
                    case SystemLanguage.Italian:           m_eSelectedLanguage = ELanguageID.ITALIAN;          break;
                    case SystemLanguage.Chinese: m_eSelectedLanguage = ELanguageID.CHINESE_SIMPLIFIED;  break;
                    case SystemLanguage.Spanish:      m_eSelectedLanguage = ELanguageID.SPANISH;     break;
                    case SystemLanguage.Russian:      m_eSelectedLanguage = ELanguageID.RUSSIAN;     break;
                    case SystemLanguage.German:       m_eSelectedLanguage = ELanguageID.GERMAN;      break;
                    case SystemLanguage.Japanese:     m_eSelectedLanguage = ELanguageID.JAPANESE;    break;
                    case SystemLanguage.Korean:       m_eSelectedLanguage = ELanguageID.KOREAN;      break;
                    case SystemLanguage.Vietnamese:   m_eSelectedLanguage = ELanguageID.VIETNAMESE;  break;
                    case SystemLanguage.Indonesian:   m_eSelectedLanguage = ELanguageID.INDONESIAN;  break;

                    // Any system language not listed above falls back to English.
                    default: m_eSelectedLanguage = ELanguageID.ENGLISH;                      break;

                }

                PlayerPrefs.SetInt("SelectedLanguage", (int)m_eSelectedLanguage);
            }

            for (int i = 0; i < _LanguagesData.Length; ++i)
            {
                _LanguagesData[i].Init();
                // Dictionary.Add throws on a duplicate language ID, and the two loops below throw
                // on a duplicate text ID or texture ID. Any of these aborts the rest of Awake,
                // including LoadLanguage.
                m_vData.Add(_LanguagesData[i]._LanguageID, _LanguagesData[i]);
            }

            for (int i = 0; i < _Text.Length; ++i)
            {
                m_vText.Add(_Text[i]._Columns[0], _Text[i]);
            }
        

            for (int i = 0; i < _TextureText.Length; ++i)
            {
                m_vTextureText.Add(_TextureText[i]._TextID, _TextureText[i]);
            }

            LoadLanguage();
        }
    }

    /// <summary>
    /// This is a dictionary lookup that is filled in Awake, and an unregistered language throws
    /// KeyNotFoundException. GetFontDataFromTable instead scans the serialized array and returns
    /// null.
    /// </summary>
    public LanguageData GetFontData(ELanguageID eLanguageID)
    {
        return m_vData[eLanguageID];
    }

    public LanguageData GetFontDataFromTable(ELanguageID eLanguageID)
    {
        for (int i = 0; i < _LanguagesData.Length; ++i)
        {
            if (_LanguagesData[i]._LanguageID == eLanguageID)
                return _LanguagesData[i];
        }
        return null;

    }

    /// <summary>
    /// Replaces _Text with one Row per inner list, copying each list into a new array, while an
    /// empty list leaves the table unchanged. The dictionary built in Awake is not refreshed.
    /// </summary>
    public void SetLocalizationFromEditor(List<List<string>> vText)
    {
        if (vText.Count > 0)
        {
            _Text = new Row[vText.Count];

            for (int i = 0; i < vText.Count; ++i)
            {
                _Text[i] = new Row();

               _Text[i]._Columns = vText[i].ToArray();
            }
        }
    }

    /// <summary>
    /// Returns copies of each row's columns, so editing the result leaves _Text untouched until it
    /// is passed back to SetLocalizationFromEditor.
    /// </summary>
    public List<List<string>> GetLocalizationForEditor()
    {
        List<List<string>> vText = new List<List<string>>();

        for (int i = 0; i < _Text.Length; ++i)
        {
            vText.Add(new List<string>(_Text[i]._Columns));
        }

        return vText;
    }

    /// <summary>
    /// Returns the live TextureRow objects, not copies.
    /// </summary>
    public List<TextureRow> GetLocalizationTextureForEditor()
    {
        List<TextureRow> vText = new List<TextureRow>();

        for (int i = 0; i < _TextureText.Length; ++i)
        { 
            vText.Add(_TextureText[i]);
        }

        return vText;
    }

    /// <summary>
    /// Rebuilds every row from resource paths and IDs only, so textures already loaded in the
    /// incoming rows are not carried over. An empty list leaves _TextureText unchanged.
    /// </summary>
    public void SetLocalizationFromEditor(List<TextureRow> vText)
    {
        if (vText.Count > 0)
        {
            _TextureText = new TextureRow[vText.Count];

            for (int i = 0; i < vText.Count; ++i)
            {
                _TextureText[i] = new TextureRow();

                _TextureText[i]._LocalizedTextures = new LocalizedTexture[vText[i].NumTextures];

                for (int j = 0; j < _TextureText[i]._LocalizedTextures.Length; ++j)
                {
                    _TextureText[i]._LocalizedTextures[j] = new LocalizedTexture(vText[i]._LocalizedTextures[j]._TextureResourcePath);
                }

                _TextureText[i]._TextID = vText[i]._TextID;
            }
        }
    }

    public string GetText(string strID)
    {
        try
        {
            // Example: with RUSSIAN (8) selected this reads column 9. A missing ID, or a row too
            // short for that column, is caught, logged and turned into an empty string.
            return m_vText[strID]._Columns[(int)m_eSelectedLanguage + 1];
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + " -> No Localized String ID -> " + strID);
            return string.Empty;
        }
    }

    /// <summary>
    /// A reverse lookup over the serialized rows: returns the nIDColum entry of the first row whose
    /// nLanguageCoumn entry equals strText exactly, or an empty string.
    /// </summary>
    public string GetTextID(string strText, int nIDColum, int nLanguageCoumn)
    {

        for (int i = 0; i < _Text.Length; ++i)
        {   
            if (_Text[i]._Columns[nLanguageCoumn] == strText)
            {
                return _Text[i]._Columns[nIDColum];
            }
        }
        return string.Empty;

    }

    public Texture GetTextureText(string strID)
    {
        // Texture columns use the language value without the +1 offset, so ENGLISH (1) loads entry
        // 1. A missing ID throws instead of being logged, and an index past the row's end yields
        // null.
        return m_vTextureText[strID].LoadTexture((int)m_eSelectedLanguage);
    }

    public string GetText(ELanguageID elanguageID, string strID)
    {
        try
        {
            return m_vText[strID]._Columns[(int)elanguageID + 1];
        }
        catch
        {
            Debug.LogError(string.Format("Nie znaleziono tekstu [{0}]->{1}", elanguageID, strID));
            return string.Empty;
        }
    }

    /// <summary>
    /// Linear scan of _Text that works before Awake; the first row with a matching ID wins.
    /// </summary>
    public string GetTextFromTable(ELanguageID elanguageID, string strID)
    {

        for (int i = 0; i < _Text.Length; ++i)
        {
            if (_Text[i]._Columns[0] == strID)
            {
                return _Text[i]._Columns[(int)elanguageID + 1];
            }
        }
        return string.Empty;

    }

    /// <summary>
    /// Writes into the first row with the ID only, and does nothing if no row matches.
    /// </summary>
    public void SetTextToTable(ELanguageID elanguageID, string strID, string strValue)
    {
        for (int i = 0; i < _Text.Length; ++i)
        {
            if (_Text[i]._Columns[0] == strID)
            {
                _Text[i]._Columns[(int)elanguageID + 1] = strValue;
                break;
            }
        }

    }

    //!! Zu beachten die die Language-Index muss um -1 nach das die ersten Zeile nicht zu der Sprache gehört
    public List<char> GetUsedCharacters(ELanguageID eLanguageID)
    {
        // The dictionary serves as a set of distinct characters, and the returned order follows
        // dictionary enumeration, which is not guaranteed. Example: rows "aba" and "bc" give a, b
        // and c.
        Dictionary<char, char> vChars = new Dictionary<char, char>();

        int languageIndex = (int)eLanguageID + 1;

        // Starts at row 1, so the first row's text is left out.
        for (int i = 1; i < _Text.Length; ++i)
        { 
            for (int j = 0; j < _Text[i]._Columns[languageIndex].Length; ++j)
            {
                if (vChars.ContainsKey(_Text[i]._Columns[languageIndex][j]) == false)
                {
                    vChars.Add(_Text[i]._Columns[languageIndex][j], _Text[i]._Columns[languageIndex][j]);
                }
            }
        }

     

        return new List<char>(vChars.Values);
    }

    public string GetWholeText(ELanguageID eLanguageID)
    {
        string strWholeText = string.Empty;

        int languageIndex = (int)eLanguageID + 1;

        for (int i = 1; i < _Text.Length; ++i)
        {
            // Rows are joined with no separator, so "Hi" and "Yo" give "HiYo".
            strWholeText += _Text[i]._Columns[languageIndex];            
        }

        return strWholeText;

    }

    public void LoadLanguage(ELanguageID eLanguageID)
    {
        // Selecting the current language again neither saves it nor raises the event.
        if (m_eSelectedLanguage != eLanguageID)
        {
            m_eSelectedLanguage = eLanguageID;

            PlayerPrefs.SetInt("SelectedLanguage", (int)m_eSelectedLanguage);

            if (EventNewLanguageLoaded != null)
            {
                EventNewLanguageLoaded(eLanguageID);
            }
        }
    }


    public void LoadLanguage()
    {
    }



}
