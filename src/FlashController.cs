/*
 * Drives the flash spell effect. Flash objects register with the controller, and on each fight
 * tick while the Flash spell is active the controller shows them one at a time, in random order
 * and at random intervals. Once every registered flash has shown, it clears their flags, confuses
 * the monsters and stops until ActivateFX starts another round. Each Flash marks itself triggered
 * when enabled and hides itself when AnimationEnd is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Flash : MonoBehaviour
{
    public FlashEvent OnAnimationEnd;

    public bool Triggered { get; set; }

    public delegate void FlashEvent(Flash f);

    private void OnEnable()
    {
        // Enabling restarts Idle and sets Triggered, which is how activation by SetFlashActive
        // gets recorded.
        GetComponent<Animator>().Play("Idle");
        Triggered = true;
    }

    public void AnimationEnd()
    {
        if (OnAnimationEnd != null)
            OnAnimationEnd(this);

        // Listeners run before deactivation, so they still see the flash active.
        gameObject.SetActive(false);
    }
}

public class FlashController : FXController
{
    private static FlashController unique;
    public float FlashTimerMin = 0.15f;
    public float FlashTimerMax = 0.35f;

    private List<Flash> flashs = new List<Flash>();
    private int flashsTriggered = 0;
    private float nextFlash = 0f;

    private FlashController()
    {
    }

    public static FlashController Instance
    {
        get
        {
            if (unique == null)
                unique = new FlashController();

            return unique;
        }
    }

    public override void Initialize()
    {
        if (!initialized)
        {
            FightController.Instance.OnTick += Tick;
            FightController.Instance.OnAbort += DeactivateFX;
            FightController.Instance.OnEndBegan += DeactivateFX;

            initialized = true;
        }

        // This stays false until at least one flash is registered, even after the events are
        // hooked. Calling Initialize again rechecks it.
        IsInitialized = initialized && flashs.Count > 0;
    }

    public void Add (Flash f)
    {
        if (!flashs.Contains(f))
            flashs.Add(f);
    }

    private void Tick(float deltaTime)
    {
        if (IsProcessing && SpellController.Instance.IsSpellActive(Spells.Flash))
        {
            nextFlash -= deltaTime;
            if (nextFlash <= 0f)
            {
                SetFlashActive(UnityEngine.Random.Range(0, flashs.Count));
                // Processing ends once the counter reaches the flash count and, unlike the meteor
                // loop, is not restarted here. The monsters are confused only after the full
                // round.
                IsProcessing = (flashsTriggered < flashs.Count);

                // Adding to the remaining time keeps any overshoot: at -0.05 plus a draw of 0.2,
                // the next flash comes 0.15 later.
                if (IsProcessing)
                    nextFlash += UnityEngine.Random.Range(FlashTimerMin, FlashTimerMax);
                else
                {
                    foreach (Flash f in flashs)
                        f.Triggered = false;
                    flashsTriggered = 0;

                    MonsterController.Instance.ConfuseMonsters(true);
                }
            }
        }
    }

    public override void ActivateFX()
    {
        if (!IsProcessing && SpellController.Instance.IsSpellActive(Spells.Flash))
        {
            // Reset keeps the flash list; only flags and visibility are cleared.
            Reset();

            flashsTriggered = 0;
            nextFlash = 0f;
            IsProcessing = true;
        }
    }

    public override void DeactivateFX()
    {
        // Hides every flash but leaves the flags, the counter and IsProcessing as they are.
        foreach (Flash f in flashs)
            f.gameObject.SetActive(false);
    }

    private void SetFlashActive(int flashIndex)
    {
        // An index that is already triggered moves on cyclically to the next untriggered flash.
        // With four flashes and index 2 triggered, it tries 3, then 0.
        if (flashIndex >= 0 && flashIndex < flashs.Count)
        {
            if (!flashs[flashIndex].Triggered)
            {
                flashsTriggered++;
                flashs[flashIndex].gameObject.SetActive(true);
            }
            else if (flashsTriggered < flashs.Count)
                SetFlashActive((flashIndex + 1) % flashs.Count);
        }
    }

    private void Reset()
    {
        foreach (Flash f in flashs)
        {
            f.Triggered = false;
            f.gameObject.SetActive(false);
        }
    }
}
