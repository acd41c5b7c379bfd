using System;
using DevToDev.Logic;
using DevToDev.Core.Utils;
using DevToDev.Cheat;
using UnityEngine;

namespace DevToDev
{
    /// <summary>
    /// Public action button type.
    /// </summary>

    public enum ActionType
    {
        ActionDeeplink = 1,
        ActionClose = 2
    }

    /// <summary>
    /// A action button.
    /// </summary>
    public class ActionButton
    {
        internal ActionButton()
        {

        }

        internal ActionButton(DevToDev.Core.Utils.JSONNode json)
        {
            // Each property is set only when its key is present. Missing keys leave null strings
            // and an ActionType of 0, which is not a defined member.
            if(json["actionType"] != null) this.ActionType = (ActionType)json["actionType"].AsInt;
            if(json["actionString"] != null) this.ActionString = (String)json["actionString"];
            if(json["id"] != null) this.Id = (String)json["id"];
            if(json["text"] != null)
            {
                // On iOS the text is percent-decoded, so "Buy%20now" becomes "Buy now". Other
                // platforms keep the raw text.
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    this.Text = Uri.UnescapeDataString((String)json["text"]);
                }
                else
                {
                    this.Text = (String)json["text"];
                }
            }
        }

        // Action type user had chose
        public ActionType ActionType { get; internal set; }
        // Action string user had chose if you set action to "Web page" or "Deeplink"
        public String ActionString { get; internal set; }
        // Action button Id.
        public String Id { get; internal set; }
        // Text in button.
        public String Text { get; internal set; }

    }

    /// <summary>
    /// Anti cheat API for DevToDev.
    /// </summary>
	public static class AntiCheat
	{

        /// <summary>
        /// Verify validity of in-app purchase transaction using Google Play services or Apple StoreKit framework.
        /// </summary>
        /// <param name="receipt">Google or Apple receipt of in-app purchase</param>
        /// <param name="signature">Google signature or Apple transaction identificator</param>
        /// <param name="callback">Execute when the result of a verification is obtained.</param>
        public static void VerifyReceipt(String receipt, String signature, String publicKey, OnReceiptVerifyCallback callback) {

            // When the SDK refuses work, this returns silently and the callback is never invoked.
            if(!SDKClient.Instance.AssertWorkAllow()) return;

            // Verification runs only on Android, iOS and WSA builds. Elsewhere the callback is
            // never called.
            if(Application.platform != RuntimePlatform.Android && 
               Application.platform != RuntimePlatform.IPhonePlayer && 
               !UnityPlayerPlatform.isUnityWSAPlatform()) return;

            // A null receipt or callback returns silently. A null signature or publicKey is passed
            // through unchanged.
            if (receipt == null || callback == null) return;

            // Post concrete interactions line up
            SDKClient.Instance.AsyncOperationDispatcher.DispatchOnMainThread( () =>
            {
                CheatClient.VerifyPayment( receipt, signature, publicKey, callback);
            });
        }

        /// <summary>
        /// Verify user device time.
        /// </summary>
        public static void VerifyTime(OnTimeVerifyCallback callback)
        {
            // As with receipts, a refused SDK or a null callback means the callback is never
            // invoked.
            if (!SDKClient.Instance.AssertWorkAllow()) return;

            if (callback == null) return;

            // Post concrete interactions line up
            SDKClient.Instance.AsyncOperationDispatcher.DispatchOnMainThread(() =>
            {
                TimeManager.Instance.CheckTime(callback);
            });
        }
    }
}
