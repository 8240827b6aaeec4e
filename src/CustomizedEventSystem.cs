/*
 * An EventSystem subclass that adds no behavior of its own.
 */
using UnityEngine.EventSystems;

public class CustomizedEventSystem : EventSystem
{
}
