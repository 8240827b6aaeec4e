// Stand-in for UnityEngine.SerializeField: marks a private field as saved by the engine (JsonUtility fills such fields).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
