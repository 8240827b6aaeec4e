/*
 * Applies FontToSet once to every Text under this object, inactive ones included, on whichever of
 * Start or OnEnable comes first; the reset flag blocks later calls. While FontToSet is null,
 * nothing is applied and a later call can still run.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontResetter : MonoBehaviour
{
    public Font FontToSet;

    private bool reset = true;

    private void Start()
    {
        SetFonts();
    }

    private void OnEnable()
    {
        SetFonts();
    }

    private void SetFonts()
    {
        if (FontToSet != null && reset)
        {
            foreach (var text in gameObject.GetComponentsInChildren<Text>(true))
            {
                text.font = FontToSet;
            }
            reset = false;
        }
    }
}
