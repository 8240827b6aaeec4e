/*
 * On its first enable, takes one FightShadow from each direct child, searching that child's
 * subtree including inactive objects. It then sets their alpha to rise with child order up to 0.5,
 * and the Initialized flag stops later enables from redoing this.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FightShadowInitializer : MonoBehaviour
{
    public bool Initialized = false;
    void OnEnable()
    {
        if (!Initialized)
        {
            FightShadow shadow;
            List<FightShadow> shadows = new List<FightShadow>();

            Color maxAlpha = new Color(1, 1, 1, 0.5f);
            Color minAlpha = new Color(1, 1, 1, 0);

            for (int i = 0; i < transform.childCount; ++i)
            {
                shadow = transform.GetChild(i).GetComponentInChildren<FightShadow>(true);
                if (shadow != null)
                {
                    shadows.Add(shadow);
                }
            }

            for (int i = 0; i < shadows.Count; ++i)
            {
                // With 4 shadows the alphas are 0.125, 0.25, 0.375 and 0.5. The last shadow always
                // gets 0.5, and none gets 0.
                shadows[i].Shadow.color = Color.Lerp(minAlpha, maxAlpha, Mathf.Clamp01((float)(i + 1) / shadows.Count));
            }

            Initialized = true;
        }
    }
}
