// Stand-in for the Tune SDK's TuneSDK.Tune: the measurement service is not rebuilt; each call is only
// recorded in Calls (the stand-in's own list, not an SDK API).
using System.Collections.Generic;

namespace TuneSDK
{
    public static class Tune
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Init(string advertiserId, string conversionKey) => Calls.Add("Init " + advertiserId + " " + conversionKey);
        public static void SetDebugMode(bool debugMode) => Calls.Add("SetDebugMode " + debugMode);
        public static void SetUserId(string userId) => Calls.Add("SetUserId " + userId);
        public static void MeasureSession() => Calls.Add("MeasureSession");
        public static void MeasureEvent(TuneEvent tuneEvent) => Calls.Add("MeasureEvent " + tuneEvent.name + " level=" + tuneEvent.level);
    }
}
