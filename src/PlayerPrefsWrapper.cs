/*
 * Offers static wrappers over Unity's PlayerPrefs in two flavours. Plain methods read and write
 * entries directly, and "Secure" methods route through the nested SecurePrefs class. SecurePrefs
 * XORs both the key name and the value with a repeating byte key and stores the result as a
 * dash-separated hex string, under an encrypted name. Because XOR is its own inverse, one routine
 * serves both Encrypt and Decrypt. The same name therefore always maps to the same stored key.
 * SecurePrefs can also move an entry between the encrypted and plain forms.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;


public static class PlayerPrefsWrapper
{
    private static byte[] m_tByteKey = new byte[]{1,2,3,4,5,6};

    /// <summary>
    /// Falls back to the default when TryParse fails, including on null or empty input; float
    /// parsing follows the current culture.
    /// </summary>
    public static int ParseInt(string strValue, int nDefaultValue = 0)
    {
        int nParsedValue;
        if (int.TryParse(strValue, out nParsedValue))
        {
            return nParsedValue;
        }

        return nDefaultValue;
    }

    public static float ParseFloat(string strValue, float fDefaultValue = 0.0f)
    {
        float fParsedValue;
        if (float.TryParse(strValue, out fParsedValue))
        {
            return fParsedValue;
        }

        return fDefaultValue;
    }

    public static bool HasKey(string strKey)
    {
        return PlayerPrefs.HasKey(strKey);
    }

    public static bool HasKeySecure(string strKey)
    {
        return SecurePrefs.HasKey(strKey);
    }

    public static void DeleteKey(string strKey)
    {
        PlayerPrefs.DeleteKey(strKey);
    }

    public static void DeleteKeySecure(string strKey)
    {
        SecurePrefs.DeleteKey(strKey);
    }

    public static void LoadRepository(string repository_name)
    {

    }

    public static void SaveRepository(string repository_name)
    {

    }

    public static void SaveRepositoryCloud(string repository_name)
    {

    }

    public static void DeleteRepository(string repository_name)
    {
        if (PlayerPrefs.HasKey(repository_name))
            PlayerPrefs.DeleteKey(repository_name);
    }

    public static bool GetBoolean(string strPrefName)
    {
        // Booleans are stored as ints, 1 for true and 0 for false; a missing key reads as 0 and so
        // as false, and any nonzero stored value reads as true.
        return Convert.ToBoolean(PlayerPrefs.GetInt(strPrefName, 0));
    }

    public static void SetBoolean(string strPrefName, bool bValue)
    {
        PlayerPrefs.SetInt(strPrefName, Convert.ToInt32(bValue));
    }

    // Unsecure
    public static void SetInt(string strKey, int nValue)
    {
        PlayerPrefs.SetInt(strKey, nValue);
    }

    public static void SetIntSecure(string strKey, int nValue)
    {
        SecurePrefs.SetInt(strKey, nValue);
    }

    public static int GetInt(string strKey, int nDefaultValue = 0)
    {
        return PlayerPrefs.GetInt(strKey, nDefaultValue);
    }

    public static int GetIntSecure(string strKey, int nDefaultValue = 0)
    {
        return SecurePrefs.GetInt(strKey, nDefaultValue);
    }

    // Unsecure
    public static void SetFloat(string strKey, float fValue)
    {
        PlayerPrefs.SetFloat(strKey, fValue);
    }

    public static void SetFloatSecure(string strKey, float fValue)
    {
        SecurePrefs.SetFloat(strKey, fValue);
    }

    public static float GetFloat(string strKey, float fDefaultValue = 0.0f)
    {
        return PlayerPrefs.GetFloat(strKey, fDefaultValue);
    }

    public static float GetFloatSecure(string strKey, float fDefaultValue = 0.0f)
    {
        return SecurePrefs.GetFloat(strKey, fDefaultValue);
    }

    // Unsecure
    public static void SetString(string strKey, string strValue)
    {
        PlayerPrefs.SetString(strKey, strValue);
    }

    public static void SetStringSecure(string strKey, string strValue)
    {
        SecurePrefs.SetString(strKey, strValue);
    }

    public static string GetString(string strKey, string strDefaultValue = "")
    {
        return PlayerPrefs.GetString(strKey, strDefaultValue);
    }

    public static string GetStringSecure(string strKey, string strDefaultValue = "")
    {
        return SecurePrefs.GetString(strKey, strDefaultValue);
    }

    /// <summary>
    /// BitConverter.ToString renders each byte as two hex digits joined by dashes, so 3 bytes
    /// become "0A-1B-2C"; an empty input is returned as an empty string without encoding.
    /// </summary>
    public static string Encrypt(string strDecrypted)
    {
        if (strDecrypted != string.Empty)
        {
            Byte[] tData = Util.GetBytes(strDecrypted);
            EncryptDecrypt(tData, m_tByteKey);
            return BitConverter.ToString(tData);
        }
        return string.Empty;
    }
    
    public static string Decrypt(string strEncrypted)
    {
        if (strEncrypted != string.Empty)
        {
            // n bytes produce 3n-1 characters, so (length+1)/3 recovers n; for example, "0A-1B"
            // (length 5) gives 2 bytes, read at offsets 0 and 3.
            Int32 size = (strEncrypted.Length + 1)/3;
            Byte[] tData = new Byte[size];
            for (int i=0; i<size; ++i)
            {
                tData[i] = Convert.ToByte(strEncrypted.Substring(i*3,2), 16);
            }
            EncryptDecrypt(tData, m_tByteKey);
            return Util.GetString(tData);
        }
        
        return string.Empty;
    }

    /// <summary>
    /// XORs the data in place with the key, cycling through the key; with a 3-byte key, data index
    /// 4 uses key byte 1. Null or empty arguments throw before any byte changes.
    /// </summary>
    public static void EncryptDecrypt(byte[] data, byte[] key)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        if (key == null)
        {
            throw new ArgumentNullException("key");
        }

        if (key.Length == 0)
        {
            throw new ArgumentOutOfRangeException("key cannot be empty");
        }

        var currentKeyIdx = 0;
        for (int currentDataIdx = 0; currentDataIdx < data.Length; currentDataIdx++)
        {
            data[currentDataIdx] = (byte)(data[currentDataIdx] ^ key[currentKeyIdx]);

            currentKeyIdx++;
            if (currentKeyIdx >= key.Length) currentKeyIdx = 0;
        }
    }

    [Conditional("ENABLE_LOGS")]
    private static void Log(string strLog)
    {
    }

    public static class SecurePrefs 
    {
        /// <summary>
        /// The enum values double as indexes into s_GetPrefs and s_SetPrefs, so their order must
        /// match the order of the lambdas in those arrays.
        /// </summary>
        public enum KeyType
        {
            Float,
            Int,
            String,
        }

        private delegate object GetKeyDelegate(string name,string defaultValue);

        private delegate object SetKeyDelegate(string name,string value);

        /// <summary>
        /// Readers for plain, unencrypted entries; an empty default string means 0 for numbers, and
        /// a non-empty one is parsed and throws if it is malformed.
        /// </summary>
        private static GetKeyDelegate[] s_GetPrefs = new GetKeyDelegate[] 
        {
            (string name,string defaultValue) => { return defaultValue != string.Empty ? PlayerPrefsWrapper.GetFloat(name,float.Parse(defaultValue)) : PlayerPrefsWrapper.GetFloat(name,0.0f);},       
            (string name,string defaultValue) => { return defaultValue != string.Empty ? PlayerPrefsWrapper.GetInt(name,int.Parse(defaultValue)) : PlayerPrefsWrapper.GetInt(name,0);},        
            (string name,string defaultValue) => { return PlayerPrefsWrapper.GetString(name,defaultValue);} 
        };

        /// <summary>
        /// Writers for plain entries; each parses the string for its type, throwing on bad input,
        /// and returns the stored value boxed.
        /// </summary>
        private static SetKeyDelegate[] s_SetPrefs = new SetKeyDelegate[]
        {
            (string name, string value) => { float f = float.Parse(value);PlayerPrefsWrapper.SetFloat(name,float.Parse(value)); return f;},
            (string name, string value) => { int i = int.Parse(value); PlayerPrefsWrapper.SetInt(name, i); return i;},
            (string name, string value) => { PlayerPrefsWrapper.SetString(name,value); return value;}
        };

        public static bool HasKey(string name)
        {
            return PlayerPrefsWrapper.HasKey(PlayerPrefsWrapper.Encrypt(name));
        }

        /// <summary>
        /// The plain, unencrypted key is checked only when allowUncrypted is true; otherwise the
        /// result is false.
        /// </summary>
        public static bool HasKey(string name,bool allowUncrypted)
        {
            string encrypted_name = PlayerPrefsWrapper.Encrypt(name);
            if (PlayerPrefsWrapper.HasKey(encrypted_name)) 
            {
                return true;
            } 
            return allowUncrypted ? PlayerPrefsWrapper.HasKey(name) : allowUncrypted;
        }
        
        /// <summary>
        /// Removes both the encrypted entry and any plain entry with the same name.
        /// </summary>
        public static void DeleteKey(string name)
        {
            DeleteKey(name,true);
        }

        public static void DeleteKey(string name,bool allowUncrypted)
        {
            string encrypted_name = PlayerPrefsWrapper.Encrypt(name);
            if(PlayerPrefsWrapper.HasKey(encrypted_name))
            {
                PlayerPrefsWrapper.DeleteKey(encrypted_name);
            }
            if(allowUncrypted && PlayerPrefsWrapper.HasKey(name))
            {
                PlayerPrefsWrapper.DeleteKey(name);
            }
        }
        
        public static void SetInt(string name, int value)
        {
            SetString(name, value.ToString(),KeyType.Int);
        }
        
        /// <summary>
        /// A stored value that fails to parse is logged and replaced by the default instead of
        /// throwing.
        /// </summary>
        public static int GetInt(string name, int defaultValue)
        {
            try
            {
                return int.Parse(GetString(name, defaultValue.ToString(),KeyType.Int));
            }
            catch(System.Exception ex)
            {
                Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + ex.Message);
                return defaultValue;
            }
        }
        
        public static void SetFloat(string name, float value)
        {
            SetString(name, value.ToString(),KeyType.Float);
        }
        
        public static float GetFloat(string name, float defaultValue)
        {
            try
            {
                return float.Parse(GetString(name,defaultValue.ToString(),KeyType.Float));
            }
            catch (System.Exception ex)
            {
                Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + ex.Message);
                return defaultValue;
            }
        }
        
        public static void SetString(string name, string value)
        {
            SetString(name,value,KeyType.String);
        }

        
        public static string GetString(string name, string defaultValue)
        {
            return GetString(name,defaultValue,KeyType.String);
        }
       
        /// <summary>
        /// Decrypts the value, writes it back as a plain typed entry, and then deletes only the
        /// encrypted copy; allowUncrypted is false here so the freshly written plain entry
        /// survives. Returns null when no encrypted entry exists.
        /// </summary>
        public static object FromEncryptedToUnencrypted(string name,KeyType type)
        {
            if(HasKey(name))
            {
                string value = GetString(name,string.Empty,type);
                object newValue = s_SetPrefs[(int)type](name,value);
                DeleteKey(name,false);
                return newValue;
            }
            return null;
        }

         public static object FromUnencrypredToEncrypted(string name,KeyType type)
         {
            if(PlayerPrefsWrapper.HasKey(name))
            {
                // The empty default makes a numeric read fall back to 0; the plain entry is
                // deleted before its value is re-saved under the encrypted name.
                object value = s_GetPrefs[(int)type](name,string.Empty);
                PlayerPrefsWrapper.DeleteKey(name);
                SetString(name,value.ToString(),type);
                return value;
            }
            return null;
         }

        /// <summary>
        /// Both the name and the value are encrypted; an empty value is stored as an empty string.
        /// </summary>
        private static void SetString(string name, string value,KeyType type)
        {
            string encrypted_name = PlayerPrefsWrapper.Encrypt(name);
            string encrypted_value = PlayerPrefsWrapper.Encrypt(value);
            PlayerPrefsWrapper.SetString(encrypted_name, encrypted_value);
        }

        /// <summary>
        /// A missing key returns defaultValue as given, without decrypting it, which lets GetInt
        /// and GetFloat parse their own default back.
        /// </summary>
        private static string GetString(string name, string defaultValue,KeyType type)
        {
            string encrypted_name = PlayerPrefsWrapper.Encrypt(name);
            if (PlayerPrefsWrapper.HasKey(encrypted_name))
            {
                string encrypted_value = PlayerPrefsWrapper.GetString(encrypted_name, string.Empty);
                string value = PlayerPrefsWrapper.Decrypt(encrypted_value);
                return value;
            }
            return defaultValue;
        }
    }
}
