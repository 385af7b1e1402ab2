/*
 * Static pass-through from game code to the Prime31 FlurryAnalytics plugin, with one method for
 * each analytics call used.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryWrapper {
    
    public static void adsClearKeywords( ) {
        // Logs a warning and does nothing else.
        Debug.LogWarning( "FlurryWrapper->adsClearKeywords->Metoda nie zaimplementowana dla Androida !" );
    }
    
    public static void startSession( string strKeyiOS, string strKeyAndroid, bool bInitializeAds ) {
        bool bIsInitializingAdProvidersAllowed = false;
        // Only strKeyAndroid reaches the plugin, and ad-provider initialization is always passed
        // as false; strKeyiOS and bInitializeAds are not read.
        Prime31.FlurryAnalytics.startSession( strKeyAndroid, bIsInitializingAdProvidersAllowed );
    }

    public static void logEvent( string eventName, bool isTimed ) {
        Prime31.FlurryAnalytics.logEvent( eventName, isTimed ); 
    }

    public static void logEvent( string eventName, Dictionary<string,string> parameters, bool isTimed ) {
        Prime31.FlurryAnalytics.logEvent( eventName, parameters, isTimed ); 
    }

    public static void endTimedEvent( string eventName ) {
        Prime31.FlurryAnalytics.endTimedEvent( eventName ); 
    }

    public static void endTimedEvent( string eventName, Dictionary<string,string> parameters ) {
        Prime31.FlurryAnalytics.endTimedEvent( eventName ); 
    }

    public static void SetUserID( string userID ) {
        Prime31.FlurryAnalytics.setUserID( userID );
    }
}
