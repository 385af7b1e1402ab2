/*
 * Holds feature switches fetched from the game server as static flags, plus a region code, and
 * announces each refresh through EventRefreshedConfig. Only the instance that is the singleton
 * fetches at Awake. It fetches again when the app resumes and when the internet check reports a
 * connection. config_requested blocks overlapping requests until onGetConfig answers. The region
 * starts as the device's country code and is replaced when the country request returns a parsable
 * answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class NetConfig : TSingleton<NetConfig> {
    public static event System.Action EventRefreshedConfig;

    public static bool GlobalPush, Wrecks, News, Statistics, Scores, Counters, Tournaments, IDLeaderboards;
    public static string region;

    bool config_requested;

    protected override void Awake()
    {
      base.Awake();
      // Only the instance registered as singleton sets up state and subscribes, so duplicate
      // instances do nothing here.
      if(this == TSingleton<NetConfig>.singleton)
      {
          UpdateConfig();

          region = IDEtceteraWrapper.GetCountryCode();

          DownloadConfig();

          SystemManager.EventEndRefreshingInternetConnection+=EvEndRefreshingInternetConnection;
      }
    }
    protected override void OnDestroy()
    {
        if(this == TSingleton<NetConfig>.singleton)
        {
            SystemManager.EventEndRefreshingInternetConnection-=EvEndRefreshingInternetConnection;
        }
        base.OnDestroy();
    }

    public void DownloadConfig() {
        // The flag stays set from sending until onGetConfig runs, so calls in between are ignored.
        // With no connection nothing is sent and the flag stays clear.
        if(config_requested)
            return;
            
        if(Application.internetReachability != NetworkReachability.NotReachable) {
            config_requested = true;
            NetTransporter.SendData("get_config_android", string.Empty, onGetConfig, false);

            // also get country
            StartCoroutine("GetCountry");
        }
    }

    IEnumerator GetCountry() {
        WWW www = new WWW("http://game-server.example/getcountry");
        yield return www;

        // A transport error or a body of "error" leaves the region unchanged.
        if(string.IsNullOrEmpty(www.error)) {
            if(!string.IsNullOrEmpty(www.text) && www.text != "error") {
                ProcessCountry(www.text); 
            }
        }
    }

    void OnApplicationPause(bool bPause) {
        // Resuming from pause triggers a fresh fetch.
        if(!bPause) {
            DownloadConfig();
        }
    }

    void ProcessCountry(string data) {
        Dictionary<string, string> JSON = null;
        
        try {
            // A body that is not a JSON object leaves JSON null, so the region is kept.
            JSON = Json.decode<Dictionary<string, string>> (data);
        } catch(System.Exception) {
        }
        
        if(JSON != null) {
            region = JSON["country"];
        }
    }

    void UpdateConfig() {
    }

    void onGetConfig(bool result, string data) {
        JsonArray JSON = null;

        try {
            JSON = Json.decode<JsonArray>(data);
        } catch(System.Exception) {
        }

        // Clearing the flag on a parse failure lets the next trigger try again.
        if(JSON == null) {
            config_requested = false;
            return;
        }

        // All flags are reset before the list is read, so any feature missing from the answer is
        // off. For example, ["news","scores"] turns on only News and Scores; unknown names are
        // ignored.
        GlobalPush = Wrecks = News = Statistics = Scores = Counters = Tournaments = IDLeaderboards = false;

        for(int i = 0; i != JSON.Count; i++) {
            string name = JSON[i].ToString();

            if(name == "global")
                GlobalPush = true;
            if(name == "wrecks")
                Wrecks = true;
            if(name == "news")
                News = true;
            if(name == "stats")
                Statistics = true;
            if(name == "scores")
                Scores = true;
            if(name == "counters")
                Counters = true;
            if(name == "tournaments")
                Tournaments = true;
            if(name == "leaderboards")
                IDLeaderboards = true;
        }

        UpdateConfig();

        // Listeners are told only after a successful parse.
        if(EventRefreshedConfig!=null)
            EventRefreshedConfig();
        config_requested = false;
    }
    
    private void EvEndRefreshingInternetConnection(bool bIsInternetConnection)
    {
        if(bIsInternetConnection)
            DownloadConfig();
    }
}
