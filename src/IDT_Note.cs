/*
 * Holds a note's type and text on a GameObject; it has no behaviour.
 */
using UnityEngine;

public class IDT_Note : MonoBehaviour
{
	public IDT_Enums.ENoteType _Type;
	public string _Text;
}
