/*
 * Holds one static method, SetupInParent, which takes a child RectTransform and a parent
 * RectTransform.
 */
using UnityEngine;

public static class RectTransformExtension
{
	public static void SetupInParent(RectTransform child, RectTransform parent)
	{
	}
}
