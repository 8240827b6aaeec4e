// Stand-in for UnityEngine.HideInInspector: hides a field from the inspector; no meaning here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
