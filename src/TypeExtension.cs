/*
 * Checks whether a type or one of its base classes is assignable to an interface type, walking up
 * the base chain while a base exists.
 */
using System;
using UnityEngine;

public static class TypeExtension
{
    public static bool HasInterface(this Type original, Type interfaceType)
    {
        Type type = original;
        while (type.BaseType != null)
        {
            if (interfaceType.IsAssignableFrom(type))
            {
                return true;
            }

            type = type.BaseType;
        }

        return false;
    }
}
