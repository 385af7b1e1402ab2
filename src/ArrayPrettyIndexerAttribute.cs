/*
 * A property attribute holding a start index, a prefix that defaults to "Element", and optional
 * per-element prefixes that only the three-argument constructor sets.
 */
using UnityEngine;

public class ArrayPrettyIndexerAttribute : PropertyAttribute 
{
	public int _StartIndex;
	public string _Prefix = "Element";
    public string[] _InitPrefixes;

    public ArrayPrettyIndexerAttribute(int nStartIndex, string strPrefix) 
    { 
        _StartIndex = nStartIndex; 
        _Prefix = strPrefix; 
    }

    public ArrayPrettyIndexerAttribute(int nStartIndex, string strPrefix, string[] tInitPrefixes) 
    { 
        _StartIndex = nStartIndex; 
        _Prefix = strPrefix;
        _InitPrefixes = tInitPrefixes;
    }
}
