// Stand-in for UnityEngine.LogType: the kind of a message handed to Application.logMessageReceived.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
