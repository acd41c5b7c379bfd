// Plain stand-in for the DevToDev SDK's internals that its shipped public part (src/DevToDev,
// src/DTDEditor) calls: there is no DevToDev server, so nothing is sent and nothing is verified.
// A receipt always answers ReceiptNotValid and a time check TimeNotValid, through the callback.
using System;
using UnityEngine;

namespace DevToDev
{
    public enum ReceiptVerificationStatus
    {
        ReceiptValid,
        ReceiptNotValid
    }

    public enum TimeVerificationStatus
    {
        TimeValid,
        TimeNotValid
    }

    public delegate void OnReceiptVerifyCallback(ReceiptVerificationStatus status);

    public delegate void OnTimeVerifyCallback(TimeVerificationStatus status);
}

namespace DevToDev.Logic
{
    public class AsyncOperationDispatcher
    {
        // Everything here runs on the main thread already.
        public void DispatchOnMainThread(Action action)
        {
            action();
        }
    }

    public class SDKClient
    {
        public static SDKClient Instance { get; } = new SDKClient();

        public AsyncOperationDispatcher AsyncOperationDispatcher { get; } = new AsyncOperationDispatcher();

        public bool AssertWorkAllow()
        {
            return true;
        }
    }

    public static class CheatClient
    {
        public static void VerifyPayment(string receipt, string signature, string publicKey, OnReceiptVerifyCallback callback)
        {
            Debug.Log("DevToDev: receipt not verified (no verification server)");
            callback(ReceiptVerificationStatus.ReceiptNotValid);
        }
    }

    public class TimeManager
    {
        public static TimeManager Instance { get; } = new TimeManager();

        public void CheckTime(OnTimeVerifyCallback callback)
        {
            Debug.Log("DevToDev: device time not verified (no time server)");
            callback(TimeVerificationStatus.TimeNotValid);
        }
    }

    public static class UnityPlayerPlatform
    {
        public static bool isUnityWSAPlatform()
        {
            return false;
        }
    }
}

namespace DTDEditor
{
    public enum DTDPlatform
    {
        Android
    }
}
