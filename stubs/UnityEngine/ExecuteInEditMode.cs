// Stand-in for UnityEngine.ExecuteInEditMode: lets a behaviour run in the editor; no meaning here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
