/*
 * Adds no overrides, so it acts as the inert base adapter, named Unknown.
 */
using UnityEngine;
using Prime31;

public class IDAdsAdapter_Amazon : IDAdsAdapter
{
}
