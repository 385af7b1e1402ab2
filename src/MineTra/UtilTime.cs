/*
 * Saves and restores DateTime values as en-US formatted strings through PlayerPrefsWrapper, with
 * plain and Secure variants, and measures the time elapsed since a saved value. Each load defaults
 * to the current time when the key is absent. Parse failures are logged and give either the
 * current time or a zero span. GetPassedTimeSinceLastTime reads with the plain GetString, which
 * matches SaveTime.
 */
using System;
using System.Text;


using UnityEngine;
using System.Globalization;

namespace MineTra
{
    // -------------------------------------------------------------------------
    // Description: Functions to manipulate with time
    // -------------------------------------------------------------------------
    public class UtilTime
    {
        static public TimeSpan GetPassedTimeSinceLastTime(string strTimeID)
        {
            CultureInfo provider = new CultureInfo("en-US");

            // A missing key defaults to now, so a first call reports roughly zero elapsed time.
            string strDate = PlayerPrefsWrapper.GetString(strTimeID, DateTime.Now.ToString(provider.DateTimeFormat));

            DateTime cLastTime;


            try
            {
                cLastTime = DateTime.Parse(strDate, provider);

                DateTime cCurrentTime = DateTime.Now;

                return cCurrentTime.Subtract(cLastTime);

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

            CultureInfo provider = new CultureInfo("en-US");


            // Formatting with the en-US DateTimeFormat uses the general pattern without fractions,
            // so loaded times lose their milliseconds. Parsing with the same provider reads the
            // value back whatever the device culture is.
            PlayerPrefsWrapper.SetString(strTimeID, cDate.ToString(provider.DateTimeFormat));
        }

        static public void SaveTimeSecure(string strTimeID, DateTime cDate)
        {
            CultureInfo provider = new CultureInfo("en-US");


            PlayerPrefsWrapper.SetStringSecure(strTimeID, cDate.ToString(provider.DateTimeFormat));
        }

        static public DateTime LoadTime(string strTimeID)
        {
            CultureInfo provider = new CultureInfo("en-US");

            string strDate = PlayerPrefsWrapper.GetString(strTimeID, DateTime.Now.ToString(provider.DateTimeFormat));

            try
            {
                return DateTime.Parse(strDate, provider);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);

                return DateTime.Now;
            }
        }

        static public DateTime LoadTimeSecure(string strTimeID)
        {
            CultureInfo provider = new CultureInfo("en-US");

            string strDate = PlayerPrefsWrapper.GetStringSecure(strTimeID, DateTime.Now.ToString(provider.DateTimeFormat));

            try
            {
                return DateTime.Parse(strDate, provider);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);

                return DateTime.Now;
            }
        }

        static public string GetTimeStamp()
        {
            // Local time as 14 digits with the year first, so the stamps sort as text in time
            // order.
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }



    }
}
