/*
 * Holds the static delegate that SharedTime.GetTicks calls to read milliseconds since startup.
 */
using System;

namespace SharedLogic.SharedLogic.src.Core {
    public static class SystemTimer {
        // ReSharper disable once BuiltInTypeReferenceStyle
        public static Func<long> GetTimeMsSinceStartup { get; }

        static SystemTimer() {
        }
    }
}
