/*
 * On Awake, applies a preset wind type at this object's position through WindManager and disables
 * itself; Custom and None skip this. WindSetup holds an editor-limited radius, strength and wave
 * speed.
 */
using UnityEngine;

public class WindAnimZone : MonoBehaviour 
{
    public WindManager.eWindType _Type=WindManager.eWindType.Custom;

    void Awake()
    {
        if(_Type!=WindManager.eWindType.Custom && _Type!=WindManager.eWindType.None)
        {
            TSingleton<WindManager>.singleton.ApplyWind(transform.position, _Type);
            this.enabled=false;
        }
    }
}

[System.Serializable]
public class WindSetup
{
    [Range(0.1f, 15)]
    public float _Radius;

    [Range(0.1f, 5)]
    public float _Strength;

    [Range(1, 100)]
    public float _WaveSpeed;
}
