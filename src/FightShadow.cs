/*
 * Gives typed access to the Image on the same GameObject, fetched anew on each read.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightShadow : MonoBehaviour
{
    public Image Shadow
    {
        get
        {
            return GetComponent<Image>();
        }
    }
}
