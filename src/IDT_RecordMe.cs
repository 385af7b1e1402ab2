/*
 * Empty marker; IDT_Recorder records each transform under it that carries this component.
 */
using UnityEngine;

public class IDT_RecordMe : MonoBehaviour
{
}
