/*
 * Holds a serializable array of masks, each a sprite asset path string, plus an integer default.
 */
using UnityEngine;
using System;

public class PhoneMask : TSingleton<PhoneMask>
{
    [Serializable]
    public class Mask
    {
        [AssetPath(typeof(Sprite), false)]
        public string _Mask;
    }

    public Mask[] _Masks;
    public int   _DefaultMask;
}
