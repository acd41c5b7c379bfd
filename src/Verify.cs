/*
 * Downloads server configuration JSON from a fixed URL and exposes parts of it through properties.
 * Start launches the JsonGet coroutine, which deserializes the response into VerifyServers. The
 * result is reported through the static OnJsonLoaded event: true on success, and false on a
 * network error or a parsing exception. The properties look up the parsed data by fixed keys, so
 * they can only be read after JsonLoaded becomes true.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Грузит текст json с данными серверов.
/// </summary>
public class Verify : SingletonMonoBehaviour<Verify>
{
    #region consts
    private const string CONFIGS_URL = "http://203.0.113.10/RaftConfig";
    #endregion
    /// <summary>
    /// Stays null until a download parses, and every accessor below dereferences it.
    /// </summary>
    private VerifyServers _verifiServers;

    #region Configs Data Access

    public JsonCollection PrimaryMultiplayerServer
    {
        // Throws KeyNotFoundException if the JSON lacks the "MultiplayerServer" entry or its
        // "Primary" key; the other server properties use the same two-level lookup.
        get { return _verifiServers.Servers["MultiplayerServer"].JsonDict["Primary"]; }
    }
    public JsonCollection SecondaryMultiplayerServer
    {
        get { return _verifiServers.Servers["MultiplayerServer"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryRatingServer
    {
        get { return _verifiServers.Servers["Ratings"].JsonDict["Primary"]; }
    }
    public JsonCollection SecondaryRatingServer
    {
        get { return _verifiServers.Servers["Ratings"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryBundleServer
    {
        get { return _verifiServers.Servers["Bundles"].JsonDict["Primary"]; }
    }
    public JsonCollection SecondaryBundleServer
    {
        get { return _verifiServers.Servers["Bundles"].JsonDict["Secondary"]; }
    }

    public JsonCollection PrimaryBillingServer
    {
        get { return _verifiServers.Servers["Billings"].JsonDict["Primary"]; }
    }
    public JsonCollection SecondaryBillingServer
    {
        get { return _verifiServers.Servers["Billings"].JsonDict["Secondary"]; }
    }

    public AppVersions SupportedAppVersions
    {
        get { return _verifiServers.Versions.Android; }
    }

    public bool JsonLoaded
    {
        get;
        private set;
    }
    
    public static event Action<bool> OnJsonLoaded;

    public PaymentTimers Timers {
        get { return _verifiServers.Timers; }
    }

    /// <summary>
    /// Lets Json.NET assign properties that have private setters when it builds the configuration
    /// objects.
    /// </summary>
    private JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new JsonNet.PrivateSettersContractResolvers.PrivateSetterContractResolver()
    };
    #endregion

    private void Start()
    {
        StartVerify();
        // Although this runs after StartVerify, it cannot overwrite a success: the coroutine runs
        // here only up to its WWW yield, and its result arrives on a later frame.
        JsonLoaded = false;
    }

    /// <summary>
    /// Each call starts a separate download, so it can be called again after OnJsonLoaded(false).
    /// </summary>
    public void StartVerify() {
        StartCoroutine(JsonGet());
    }

    // Сетевые коорутины
    private IEnumerator JsonGet()
    {
        var www = new WWW(CONFIGS_URL);
        yield return www;
        if (www.error == null)
        {
            try
            {
                // If deserialization throws, the assignment never happens, so JsonLoaded and the
                // previous _verifiServers stay as they were.
                _verifiServers = JsonConvert.DeserializeObject<VerifyServers>(www.text, _jsonSettings);
                JsonLoaded = true;
                Debug.Log("OnJsonLoaded");
                if (OnJsonLoaded != null) {
                    OnJsonLoaded(JsonLoaded);
                }
            }
            catch
            {
                if (OnJsonLoaded != null) {
                    OnJsonLoaded(false);
                }
            }
        }
        else {
            if (OnJsonLoaded != null) {
                OnJsonLoaded(false);
            }
        }
    }
}

public class VerifyDictionary
{
    public Dictionary<string, JsonCollection> JsonDict = new Dictionary<string, JsonCollection>();
}


/// <summary>
/// Содержит словарь с именами серверов и их конфигурацией Primary и Secondary.
/// </summary>
public class VerifyServers {

    public PaymentTimers Timers;
    public PlatfromCollection Versions;
    /// <summary>
    /// The outer key is the service name ("MultiplayerServer", "Ratings", "Bundles" or "Billings"),
    /// and the inner JsonDict key is "Primary" or "Secondary".
    /// </summary>
    public Dictionary<string, VerifyDictionary> Servers = new Dictionary<string, VerifyDictionary>();
}
