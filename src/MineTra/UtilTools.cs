/*
 * Copies public instance field values between two objects that may be of different types, matching
 * fields by name and exact field type.
 */
using System.Linq;

using System.Security.Cryptography;

using System.Reflection;
using UnityEngine;

namespace MineTra
{
    // -------------------------------------------------------------------------
    // Description: Some usefull functions
    // -------------------------------------------------------------------------
    public class UtilTools
    {
        static public void CopyPublicFields(object from, object to)
        {
            if (from == null)
            {
                Debug.Log("UtilTools->CopyPublicFields-> val from == null!");
                return;
            }

            if (to == null)
            {
                Debug.Log("UtilTools->CopyPublicFields-> val to == null!");
                return;
            }
            
            // toFieldInfo lists the fields of from's type and fromFieldInfo those of to's type.
            // Each target field takes the value of the first source field with the same name and
            // type, and unmatched fields keep their values. Null arguments are only logged.
            FieldInfo[] toFieldInfo = from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            FieldInfo[] fromFieldInfo = to.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

            for (int i = 0; i < fromFieldInfo.Length; ++i)
            {
                for (int j = 0; j < toFieldInfo.Length; ++j)
                {
                    if (fromFieldInfo[i].Name == toFieldInfo[j].Name && fromFieldInfo[i].FieldType == toFieldInfo[j].FieldType)
                    {

                        fromFieldInfo[i].SetValue(to, toFieldInfo[j].GetValue(from));
                        break;
                    }

                }
            }
        }
    }
}
