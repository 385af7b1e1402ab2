/*
 * Loads numbered avatar textures and prefabs from Resources, and after a language change adjusts
 * the player's national avatar. The language event only sets m_bUpdateAvatar; the work happens
 * later in UpdateAvatar, on resume from pause, which then clears the flag.
 */
using UnityEngine;

public class AvatarsManager : TSingleton<AvatarsManager> {
    
    private const int NATIONAL_AVATAR_START_ID = 40;
    public const int MAX_AVATAR_ID = 35;
   
    private bool m_bUpdateAvatar;
    
    protected override void SingletonStart() {
        base.SingletonStart();

        if( this == TSingleton<AvatarsManager>.singleton ) {
            // This subscription is removed again in OnDestroy, and only the singleton does either.
            LocalizationManager.EventNewLanguageLoaded += EvLanguageChanged;
        }
    }

    protected override void OnDestroy() {
        if( this == TSingleton<AvatarsManager>.singleton ) {
            LocalizationManager.EventNewLanguageLoaded -= EvLanguageChanged;
        }
        base.OnDestroy();
    }
    
    public Texture2D GetAvatar( int nID ) {
        // Ids outside 0..35 and 40..51 fall back to 0. D2 pads to two digits, so 7 loads IDService_Avatar_07,
        // while 36 or -1 loads IDService_Avatar_00.
        if( nID < 0 || ( nID > MAX_AVATAR_ID && ( nID < NATIONAL_AVATAR_START_ID || nID > 51 ) ) )
            nID = 0;
        return Resources.Load< Texture2D >( "Avatars/IDService_Avatar_" + nID.ToString( "D2" ) );
    }

    public GameObject GetAvatarPrefab( int nID ) {
        if( nID < 0 || ( nID > MAX_AVATAR_ID && ( nID < NATIONAL_AVATAR_START_ID || nID > 51 ) ) )
            nID = 0;
        GameObject prefab = Resources.Load< GameObject >( "Avatars/Prefabs/IDService_Avatar_" + nID.ToString( "D2" ) );
        // Returns a new instance each call, or null when the prefab is missing.
        if( prefab != null )
            return (GameObject)Instantiate( prefab );
        return null;
    }

    private void EvLanguageChanged( LocalizationManager.ELanguageID eNewLanguageLoaded ) {
        m_bUpdateAvatar = true;
    }

    private void OnApplicationPause( bool bPause ) {
        if( !bPause )
            UpdateAvatar( );
    }

    private void UpdateAvatar( ) {
        // Example: after a language change with PlayerAvatarId 45, which lies in 40..51 and
        // differs from 51, UpdateAvatar(51, null) runs; an id of 12 is left alone. Either way the
        // flag is cleared, so each language change is handled once.
        if( m_bUpdateAvatar ) {
            if( 
               TSingleton<IDServiceGameCenter>.singleton.PlayerAvatarId >= NATIONAL_AVATAR_START_ID && 
               TSingleton<IDServiceGameCenter>.singleton.PlayerAvatarId <= 51 ) // 51 id flagi w POLSKIE.
            {
                int NewMAVName = 51; // Polski Flag.
                if( NewMAVName != TSingleton<IDServiceGameCenter>.singleton.PlayerAvatarId )
                    TSingleton<IDServiceGameCenter>.singleton.UpdateAvatar( NewMAVName, null );
            }
            m_bUpdateAvatar = false;
        }
    }

    private void EvBtnBackFromOptionsPressed( ) {
        UpdateAvatar( );
    }
}
