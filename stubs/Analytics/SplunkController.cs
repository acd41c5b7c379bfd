// Plain stand-in for the Splunk analytics plugin (GALMEZA.Plugins.Splunk): nothing is sent anywhere;
// Init starts the session and logs it.
using UnityEngine;

namespace GALMEZA.Plugins.Splunk
{
    public static class SplunkController
    {
        public static bool IsSessionStarted { get; private set; }

        public static void Init()
        {
            IsSessionStarted = true;
            Debug.Log("SplunkController.Init: session started");
        }
    }
}
