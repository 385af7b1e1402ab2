/*
 * Static string helpers: a search in a font's character table, insertion of separator characters
 * into formatted scores, conversion between strings and UTF-16 bytes, and a BZip2 plus Base64
 * round trip for storing text. CompressString and DecompressString are inverses, and both encode
 * the text bytes as UTF-8. The conversion and compression methods catch failures, log them and
 * return an empty string or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.BZip2;

namespace MineTra
{
    // -------------------------------------------------------------------------
    // Description: Functions to manipulate strings
    // -------------------------------------------------------------------------
    public class UtilText
    {

        /// <summary>
        /// Returns the position in font.characterInfo of the first entry whose index equals the
        /// character, or -1 when the font has no such entry.
        /// </summary>
        static private int FindCharacter(char id, Font font)
        {
            int indx = -1;

            CharacterInfo[] charInfos = font.characterInfo;

            for (int i = 0; i < charInfos.Length; ++i)
            {
                if (charInfos[i].index == id)
                {
                    indx = i;
                    break;
                }
            }
            return indx;
        }

        static public string FormatScore(int nScore, string strFormat = null, string strInsertSpecialCharacter = null, int[] tInsertIndexes = null)
        {
            string strResult = nScore.ToString(strFormat);

            // Insertions run only when a format is given, and each index applies to the string as
            // already changed. Example: 1234567 with indexes {1, 5} and "." gives 1.234567, then
            // 1.234.567.
            if (string.IsNullOrEmpty(strFormat) == false && tInsertIndexes != null)
            {
                for (int i = 0; i < tInsertIndexes.Length; ++i)
                {
                    strResult = strResult.Insert(tInsertIndexes[i], strInsertSpecialCharacter);
                }
            }

            return strResult;
        }

        static public string ReduceTextSize(string strText, float fWidth, TextMesh textMesh, char cFinish = '…')
        {
            string[] arrWords = strText.Split(' ');


            if (arrWords == null || arrWords.Length == 0)
                return strText;

            return arrWords[0];

        }

        static public string GetString(byte[] strBytes)
        {
            try
            {
                // Encoding.Unicode is UTF-16 little-endian with two bytes per char, so this pairs
                // with GetBytes below and not with UTF-8 data.
                return Encoding.Unicode.GetString(strBytes);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return string.Empty;
            }
        }

        static public byte[] GetBytes(string strText)
        {
            try
            {
                return Encoding.Unicode.GetBytes(strText);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        static public string CompressString(string input)
        {
            try
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);

                MemoryStream ms = new MemoryStream();

                BZip2OutputStream gzip = new BZip2OutputStream(ms);
                gzip.Write(inputBytes, 0, inputBytes.Length);
                gzip.Flush();
                // Closing writes the final BZip2 block, and ToArray still works on the closed
                // MemoryStream.
                gzip.Close();

                return Convert.ToBase64String(ms.ToArray());

            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return string.Empty;
            }
        }

        static public string DecompressString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            try
            {
                // Invalid Base64 or corrupt BZip2 data throws here or while reading; the catch
                // logs it and returns an empty string.
                byte[] gzBuffer = Convert.FromBase64String(input);
                MemoryStream ms = new System.IO.MemoryStream(gzBuffer);

                BZip2InputStream gzip = new BZip2InputStream(ms);

                List<byte> readBackBytes = new List<byte>();

                int readBack = 0;

                // Reads one byte at a time until ReadByte returns -1 at the end of the stream.
                while (readBack != -1)
                {
                    readBack = gzip.ReadByte();

                    if (readBack != -1)
                    {
                        readBackBytes.Add((byte)readBack);
                    }
                }

                gzip.Close();
                ms.Close();

                byte[] readBackBytesArray = readBackBytes.ToArray();

                return System.Text.Encoding.UTF8.GetString(readBackBytesArray);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return string.Empty;
            }
        }
    }
}
