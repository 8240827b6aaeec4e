/*
 * Spawns arrow objects for one tower during a fight and keeps track of them until they end. Each
 * Shoot overload instantiates the normal or firework prefab under ArrowsContainer at the tower's
 * anchored position, gives it a random damage channel, aims it at the target and turns it along
 * its flight line. A destroyed arrow calls Remove on its tower, and DestroyArrows clears every
 * tracked arrow when the fight ends or aborts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ArcherTower : MonoBehaviour 
{
	public GameObject ArrowPrefab;
	public GameObject ArrowFireworksPrefab;
	public RectTransform ArrowsContainer;
	public float SpeedFallOfMax = 0.00275f;

	List<Arrow> arrows = new List<Arrow>();

	/// <summary>
	/// Built once for all towers. The integer Random.Range excludes its upper bound, so each shot
	/// picks an index from 0 to Length - 1.
	/// </summary>
	private static Entity.DamageChannel[] channels = (Entity.DamageChannel[])System.Enum.GetValues(typeof(Entity.DamageChannel));

	public void Shoot(Monster goal)
	{
		if(FightController.Instance.IsActive)
		{
			// The prefab is chosen per shot, so arrows already in flight keep their kind when the
			// Rocket spell starts or ends. If the chosen prefab is unassigned, no arrow is fired.
			GameObject arrowPrefab = SpellController.Instance.IsSpellActive(Spells.Rocket) ? ArrowFireworksPrefab : ArrowPrefab;
			if(arrowPrefab)
			{
				GameObject arrowObject = Instantiate(arrowPrefab);
				RectTransform rect = arrowObject.GetComponent<RectTransform>();
				rect.SetParent(ArrowsContainer);
				rect.anchoredPosition = ((RectTransform)transform).anchoredPosition;
				// Resets the scale after reparenting so the container's scale does not resize the
				// arrow.
				rect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				
				Arrow arrow = arrowObject.GetComponent<Arrow>();
				arrow.SetChannel(channels[UnityEngine.Random.Range(0, channels.Length)]);
				arrow.Start = rect.anchoredPosition;
				arrow.Destination = ((RectTransform)goal.transform).anchoredPosition;
				arrow.Goal = goal;
				arrow.Tower = this;
				arrows.Add(arrow);
				// Turns the arrow about world z by the negated angle from Start to Destination so
				// it points along its path.
				rect.Rotate(0, 0, -GameUtility.GetAngleBetweenTwoPoints(arrow.Start, arrow.Destination), Space.World);
			}
		}
	}

	public void Shoot(Catapult goal)
	{
		if(FightController.Instance.IsActive)
		{
			GameObject arrowPrefab = SpellController.Instance.IsSpellActive(Spells.Rocket) ? ArrowFireworksPrefab : ArrowPrefab;
			if(arrowPrefab)
			{
				GameObject arrowObject = Instantiate(arrowPrefab);
				RectTransform rect = arrowObject.GetComponent<RectTransform>();
				rect.SetParent(ArrowsContainer);
				rect.anchoredPosition = ((RectTransform)transform).anchoredPosition;
				rect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				
				Arrow arrow = arrowObject.GetComponent<Arrow>();
				arrow.SetChannel(channels[UnityEngine.Random.Range(0, channels.Length)]);
				arrow.Start = rect.anchoredPosition;
				arrow.Destination = ((RectTransform)goal.transform).anchoredPosition;
				// Catapult shots carry no Goal, so destroying the arrow calls Hit on nothing.
				arrow.Goal = null;
				arrow.Tower = this;
				arrows.Add(arrow);
				rect.Rotate(0, 0, -GameUtility.GetAngleBetweenTwoPoints(arrow.Start, arrow.Destination), Space.World);
			}
		}
	}

	public void Remove(Arrow a)
	{
		if(arrows.Contains(a))
		{
			arrows.Remove(a);
		}
	}
	
	private void DestroyArrows()
	{
		// Destroy is deferred to the end of the frame. The arrows' OnDestroy calls to Remove
		// therefore run after Clear and find nothing to remove.
		foreach(Arrow a in arrows)
		{
			Destroy(a.gameObject);
		}
		arrows.Clear();
	}

	private void OnEnable()
	{
		FightController.Instance.OnEndBegan += DestroyArrows;
		FightController.Instance.OnAbort += DestroyArrows;
	}
	
	private void OnDisable()
	{
		FightController.Instance.OnEndBegan -= DestroyArrows;
		FightController.Instance.OnAbort -= DestroyArrows;
	}
}
