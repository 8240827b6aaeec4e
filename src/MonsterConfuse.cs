/*
 * ScaleOut hides this object unless the Flash spell is still active.
 */
using UnityEngine;

public class MonsterConfuse : MonoBehaviour
{
	/*
	 * EVENTS
	 */

	public void ScaleOut()
	{
        if (!SpellController.Instance.IsSpellActive(Spells.Flash))
            gameObject.SetActive(false);
	}
}
