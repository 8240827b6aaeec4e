/*
 * Runs the meteor spell effect. While the Meteor spell is active, registered Meteor objects are
 * switched on one by one at short random intervals, and each flies from above its parent down to
 * its starting position, then explodes. Once every meteor has launched, the controller clears the
 * flags and keeps going, so meteors fall until the spell ends or the fight aborts or ends. Each
 * meteor moves through its own tick subscriptions, held only while it is enabled, and turns itself
 * off when ExplosionEnd is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Meteor : MonoBehaviour
{
    public MeteorEvent OnExplosionEnd;

    public float LifeTime { get; private set; }
    public float LifeTimeMax { get; private set; }
    public bool Triggered { get; set; }
    public bool CalculatedSource { get; private set; }
    public Vector2 Source { get; set; }
    public Vector2 Destination { get; set; }

    public Animator Animator { get { return GetComponent<Animator>(); } }

    /*
     * METHODS
     */

    public delegate void MeteorEvent(Meteor m);

    private void Awake()
    {
        // The layout position is the impact point. It is read once, before any enable moves the
        // meteor.
        Destination = ((RectTransform)transform).anchoredPosition;
    }

    private void OnEnable ()
	{
        Triggered = true;
        SetToSource();
        LifeTime = 0f;
        // Each fall lasts a random 0.75 to 1.25 seconds of tick time.
        LifeTimeMax = UnityEngine.Random.Range(0.75f, 1.25f);
        Animator.Play("Fly");

        // Both kinds of tick advance the flight. OnDisable removes the same handlers, so
        // re-enabling does not stack them.
        FightController.Instance.OnTick += Tick;
        FightController.Instance.OnTickInBetween += Tick;
	}

    private void OnDisable()
    {
        FightController.Instance.OnTick -= Tick;
        FightController.Instance.OnTickInBetween -= Tick;
    }

    private void Tick (float deltaTime)
    {
        if(LifeTime < LifeTimeMax)
        {
            // Clamping stops the last step from overshooting: 1.3 s into a 1.2 s flight still
            // lands exactly on Destination.
            LifeTime += deltaTime;
            ((RectTransform)transform).anchoredPosition = Vector2.Lerp(Source, Destination, Mathf.Clamp01(LifeTime / LifeTimeMax));
        }

        // After arrival, Explode is requested on every tick until the meteor is disabled.
        if(LifeTime >= LifeTimeMax)
            Animator.Play("Explode");
    }

    private void SetToSource ()
	{
        // Computed once and cached. x matches the impact point, and y is half the parent's height
        // plus the meteor's height plus 128: for a 1080-tall parent and a 64-tall meteor, 540 + 64
        // + 128 = 732.
        if (!CalculatedSource)
        {
            RectTransform parentRT = (RectTransform)transform.parent;
            RectTransform rt = (RectTransform)transform;

            Vector3 source = Destination;
            source.y = (parentRT.rect.height * 0.5f) + rt.rect.height + 128f;

            Source = source;
            CalculatedSource = true;
        }

        ((RectTransform)transform).anchoredPosition = Source;
    }

    public void ExplosionEnd()
    {
        if (OnExplosionEnd != null)
            OnExplosionEnd(this);

        // Deactivating runs OnDisable, which unsubscribes from the ticks.
        gameObject.SetActive(false);
    }
}

public class MeteorController : FXController
{
	private static MeteorController unique;
	public float MeteorTimerMin = 0.025f;
	public float MeteorTimerMax = 0.15f;

	private List<Meteor> meteors = new List<Meteor>();
    private int meteorsTriggered = 0;
    private float nextMeteor = 0f;

	private MeteorController()
	{
	}

	public static MeteorController Instance
	{
		get
		{
			if (unique == null)
				unique = new MeteorController();

			return unique;
		}
	}

    public override void Initialize()
    {
        if (!initialized)
        {
            FightController.Instance.OnAbort += DeactivateFX;
            FightController.Instance.OnEndBegan += DeactivateFX;
            FightController.Instance.OnTick += Tick;

            initialized = true;
        }

        // Counts as initialized only once at least one meteor is registered.
        IsInitialized = initialized && meteors.Count > 0;
    }

	public void Add (Meteor m)
	{
        if (!meteors.Contains(m))
            meteors.Add(m);
	}

	private void Tick (float deltaTime)
	{
        if (SpellController.Instance.IsSpellActive(Spells.Meteor) && IsProcessing)
        {
            nextMeteor -= deltaTime;
            if (nextMeteor <= 0f)
            {
                SetMeteorActive(UnityEngine.Random.Range(0, meteors.Count));
                // When every meteor has launched, the flags and counter reset and IsProcessing
                // turns back on. nextMeteor stays at or below zero, so the next round starts on
                // the following tick.
                IsProcessing = (meteorsTriggered < meteors.Count);

                if (IsProcessing)
                    nextMeteor += UnityEngine.Random.Range(MeteorTimerMin, MeteorTimerMax);
                else
                {
                    foreach (Meteor m in meteors)
                        m.Triggered = false;

                    meteorsTriggered = 0;
                    IsProcessing = true;
                }
            }
        }
    }

    public override void ActivateFX()
    {
        if (SpellController.Instance.IsSpellActive(Spells.Meteor) && !IsProcessing)
        {
            Reset();

            meteorsTriggered = 0;
            nextMeteor = 0f;
            IsProcessing = true;
        }
    }

    public override void DeactivateFX()
    {
        foreach (Meteor m in meteors)
            m.gameObject.SetActive(false);
    }

    private void SetMeteorActive (int meteorIndex)
	{
        // From an index that is already triggered, walks forward cyclically to the next
        // untriggered meteor.
        if (meteorIndex >= 0 && meteorIndex < meteors.Count)
        {
            if (!meteors[meteorIndex].Triggered)
            {
                meteorsTriggered++;
                meteors[meteorIndex].gameObject.SetActive(true);
            }
            else if (meteorsTriggered < meteors.Count)
                SetMeteorActive((meteorIndex + 1) % meteors.Count);
        }
    }

    private void Reset()
    {
        foreach (Meteor m in meteors)
        {
            m.Triggered = false;
            m.gameObject.SetActive(false);
        }
    }
}
