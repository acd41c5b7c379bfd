/*
 * Gives millisecond timestamps based on UTC. Once SyncTime has run, they are shifted by the offset
 * measured against a server. GetTicks reads the SystemTimer delegate.
 */
using System;
using ConcreteSharedLogic.src;
using Networking;

namespace SharedLogic.SharedLogic.src.Core {
    public static class SharedTime {
        public static long GetDiffWithServer => _diff;
        private const int MagicTimeUnworking = 120000;
        private static long _diff;
        public static bool Synced = false;
        private static bool MoreThenZero;

        public static Action UnsyncTimeDetect = () => { };

        /// <summary>
        /// Timestamps count milliseconds from DateTime's year-1 origin, because they come from
        /// Ticks. The server offset applies only when requested, synced and not in local-state
        /// mode.
        /// </summary>
        public static long GetTimestamp(bool synced = true) {
            if (UnitySharedLogic.UseLocalState)
                synced = false;

            var now = DateTime.UtcNow;

            var ms = now.Ticks / TimeSpan.TicksPerMillisecond;
            // Example: with _diff 100, a local value of 1500 returns 1400.
            return synced && Synced ? ms - _diff : ms;
        }

        public static long GetTicks() {
            return SystemTimer.GetTimeMsSinceStartup();
        }


        private static bool CheckTicks(long ticks) {
            return true;
        }


        /// <summary>
        /// Inverse of GetTimestamp's units; the resulting DateTime has an unspecified Kind.
        /// </summary>
        public static DateTime DateTimeFromMs(long ms) {
            return new DateTime(ms * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// data holds 8 bytes of DateTime ticks and is reversed in place on big-endian hosts.
        /// </summary>
        public static void SyncTime(byte[] data, long sended) {
            if (!NetworkManager.IsLittleEndian)
                Array.Reverse(data);

            var now = BitConverter.ToInt64(data, 0) / TimeSpan.TicksPerMillisecond;

            // Example: sended 1000 and a remote time of 900 ms give _diff 100, which GetTimestamp
            // subtracts.
            _diff = sended - now;
            Synced = true;
        }

        /// <summary>
        /// Integer division truncates: 1999 becomes 1.
        /// </summary>
        public static long FromMSToSec(long time) // FromMillisecondsToSeconds
        {
            return time / 1000;
        }

        public static DateTime GetDateTime()
        {
            return DateTimeFromMs(GetTimestamp());
        }
    }
}
