/*
 * Moves one arrow from Start to Destination on each fight tick and destroys it on arrival. Its
 * OnDestroy unregisters it from its tower and calls Hit on its Goal monster. An arrow is a
 * firework if the Rocket spell is active when SetChannel runs. A firework flies with a Spine
 * animation, plays an explosion on arrival and is destroyed when that explosion ends. SetChannel
 * must run before the first tick because it sets IsFirework.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{
	public Vector2 Start
	{
		get;
		set;
	}
	
	public Vector2 Destination
	{
		get;
		set;
	}
	
	public Monster Goal
	{
		get;
		set;
	}
	
	public ArcherTower Tower
	{
		get;
		set;
	}

	public bool IsFirework
	{
		get;
		private set;
	}
	
	private RectTransform MyTransform
	{
		get
		{
			return gameObject.GetComponent<RectTransform>();
		}
	}

	public Entity.DamageChannel Channel
	{
		get;
		set;
	}

	public void SetChannel(Entity.DamageChannel channel)
	{
		Channel = channel;
		IsFirework = SpellController.Instance.IsSpellActive(Spells.Rocket);
		if(!IsFirework)
		{
			gameObject.GetComponentInChildren<Image>().sprite = AssetController.Instance.GetArrow(channel);
		}
		else
		{
			Spine.Unity.SkeletonGraphic sk = transform.GetChild(0).GetComponent<Spine.Unity.SkeletonGraphic>();
			// End is raised for every finished track entry, so the private Remove checks for the
			// explosion animation itself.
			sk.AnimationState.End += Remove;
			sk.AnimationState.SetAnimation(0, "fly", true);
		}
	}

	private void Tick(float deltaTime)
	{
		movementTimer += deltaTime;
		// Flight lasts 0.4 s in a straight line, or 0.8 s with a Back ease for fireworks. EaseIn
		// clamps the time, so the position stops at Destination.
		MyTransform.anchoredPosition = Start + (Destination - Start) * Easings.EaseIn(movementTimer / (IsFirework ? 0.8f : 0.4f), IsFirework ? EasingTypes.Back : EasingTypes.Linear);
		// Arrival means being within 12 units. Ticks keep coming while a firework explodes, so
		// Explode guards with exploded.
		if(Vector2.Distance(MyTransform.anchoredPosition, Destination) < 12.0f)
		{
			if(IsFirework)
			{
				Explode();
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	public void Remove(Spine.TrackEntry trackEntry)
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Explode queues explo twice on track 1. The first End seen while explo is current is skipped,
	/// and the second one unsubscribes and destroys the arrow.
	/// </summary>
	private void Remove(Spine.AnimationState state, int trackIndex)
	{
		if(state.GetCurrent(trackIndex).Animation.Name == "explo")
		{
			if(skip)
			{
				skip = false;
			}
			else
			{
				state.End -= Remove;
				Remove(new Spine.TrackEntry());
			}
		}
	}

	private bool exploded;
	private bool skip;
	private void Explode()
	{
		if(!exploded)
		{
			Spine.Unity.SkeletonGraphic sk = transform.GetChild(0).GetComponent<Spine.Unity.SkeletonGraphic>();
			sk.AnimationState.SetAnimation(1, "explo", false);
			sk.AnimationState.AddAnimation(1, "explo", false, 0.1f);
			skip = true;
			exploded = true;
		}
	}

	float movementTimer;

	private void OnEnable()
	{
		FightController.Instance.OnTick += Tick;
	}

	private void OnDisable()
	{
		FightController.Instance.OnTick -= Tick;
	}

	private void OnDestroy()
	{
		FightController.Instance.OnTick -= Tick;
		Tower.Remove(this);
		// Hit is called whenever the arrow is destroyed, including by the tower's DestroyArrows,
		// not only on arrival.
		if(Goal != null)
		{
			Goal.Hit();
		}
	}
}
