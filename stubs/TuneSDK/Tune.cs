// Stand-in for the Tune SDK's TuneSDK.Tune: the measurement service is not rebuilt; the calls do nothing.
namespace TuneSDK
{
    public static class Tune
    {
        public static void Init(string advertiserId, string conversionKey) { }
        public static void SetDebugMode(bool debugMode) { }
        public static void SetUserId(string userId) { }
        public static void MeasureSession() { }
        public static void MeasureEvent(TuneEvent tuneEvent) { }
    }
}
