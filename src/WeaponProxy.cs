/*
 * Forwards Fire to the first WeaponHostile found under its GameObject and caches it after the
 * first successful lookup.
 */
using UnityEngine;

public class WeaponProxy : MonoBehaviour
{
    private WeaponHostile m_coWeapon;
    private WeaponHostile CoWeapon
    {
        get
        {
	        // The lookup repeats on each access until a weapon is found.
	        if (m_coWeapon == null && gameObject != null)
            {             
				m_coWeapon = gameObject.GetComponentInChildren<WeaponHostile>();       
	        }
	        
            return m_coWeapon;
        } 
    }

    public void Fire()
    {
        if (CoWeapon != null)
        {
            CoWeapon.Fire();
        }
    }
}
