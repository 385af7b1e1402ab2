/*
 * Subclass adding no members; it inherits all base behaviour, including the BASE config path.
 */
using UnityEngine;

public class IDInAppManagerAmazon : IDInAppManager
{
}
