/*
 * Catch overlay that shows the cages for the caught monster's page. Awake collects a UICage from
 * each child of the first child, then checks every game tick until the monster collection is ready
 * and subscribes Setup to each monster's OnCatch. Setup records the caught monster and fills in
 * every cage. MovedIn reveals that monster's cage. When a cage's animation ends, TriggerMoveOut
 * plays MoveOut, and MovedOut disables the overlay.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOverlayCatch : UIOverlay {
    private MonsterData caught;
    private List<UICage> cages = new List<UICage>();

	private void Awake() {
        // base.Awake registers and hides the overlay before the cages are gathered.
        base.Awake();

        UICage cage;

        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
            cage = transform.GetChild(0).GetChild(i).GetComponent<UICage>();
            // A cage's position in cages is the hole index that Setup and MovedIn match against,
            // so a child without a UICage shifts every later index.
            if (cage != null)
            {
                cages.Add(cage);

                cage.OnAnimationEnd += TriggerMoveOut;
            }
        }

        GameController.Instance.OnGameTick += InitializeSetup;
	}

    private void InitializeSetup(float deltaTime)
    {
        // Stays subscribed and retries each tick until the collection reports it is initialized.
        if (!DataMonsterCollection.Instance.IsInitialized)
            return;

        foreach (var mon in DataMonsterCollection.Instance.Monsters)
        {
            mon.OnCatch += Setup;
        }

        GameController.Instance.OnGameTick -= InitializeSetup;
    }

    public override void InitializeCustom() {
        base.InitializeCustom();
    }

    private void Setup(MonsterData data)
    {
        caught = data;

        List<MonsterData> monsterOnPage = DataMonsterCollection.Instance.GetMonstersOnPage(caught.PageIndex);
        UICage cage;

        bool showMonster = false;
        // Finds the lowest TimesCaught on the page and how many monsters share it: counts 2,1,1
        // give minCount 1 with two at the minimum.
        int minCount = int.MaxValue;
        for (int i = 0; i < monsterOnPage.Count; i++)
            minCount = Mathf.Min(minCount, monsterOnPage[i].TimesCaught);

        int catchesWithMinimumCount = 0;
        for (int i = 0; i < monsterOnPage.Count; i++)
        {
            if (minCount == monsterOnPage[i].TimesCaught)
                catchesWithMinimumCount++;
        }
      
        for (int i = 0; i < cages.Count; i++)
        {
            cage = cages[i];
            // A cage with no monster whose HoleIndex matches keeps its previous state.
            foreach (MonsterData mon in monsterOnPage)
            {
                if (mon.HoleIndex == i)
                {
                    //Show monster silouette
                    showMonster = mon != caught && mon.TimesCaught > 0;
                    // CaughtAgain holds only for the caught monster with TimesCaught above one.
                    // Otherwise its monster and railing stay hidden until MovedIn.
                    cage.CaughtAgain = mon == caught && mon.TimesCaught > 1;
                    // Glow is off only when a monster is the single least-caught one on its page:
                    // with counts 2,1,1 every cage glows, and with 2,2,1 only the last one
                    // doesn't.
                    cage.Glow = (minCount < mon.TimesCaught || catchesWithMinimumCount > 1);
                    cage.Monster.gameObject.SetActive(showMonster);

                    cage.Monster.sprite = AssetController.Instance.GetMonsterSprite(mon.Type, mon.Index, false);
                    cage.MonsterSilouette.sprite = cage.Monster.sprite;
                    //Show railings and the monster
                    cage.Railing.SetActive(showMonster || cage.CaughtAgain);
                    break;
                }
            }
        }
    }

    public void MovedIn()
    {
        if (caught != null)
        {
            // HoleIndex is used directly as an index into cages, so it must be below cages.Count.
            cages[caught.HoleIndex].PlayAnimation();

            cages[caught.HoleIndex].Railing.SetActive(true);
            cages[caught.HoleIndex].Monster.gameObject.SetActive(true);
        }
        // Cleared so that a second MovedIn without a new catch does nothing.
        caught = null;
    }

    public void TriggerMoveOut()
    {
        GetComponent<Animator>().Play("MoveOut");
    }

    public void MovedOut()
    {
        Disable();
    }
}
