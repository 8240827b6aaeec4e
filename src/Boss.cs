using System;
using UnityEngine;

/// <summary>
/// Implements boss monster functionality.
/// </summary>
public class Boss : Monster
{
    public void Setup(MonsterTypes type, int pageIndex, int holeIndex)
    {
        // Initialize runs before the sprite is set, so Icon is available.
        this.Initialize();

        var monsters = DataMonsterCollection.Instance.GetMonstersOnPage(pageIndex);

        // The hole index must point to a monster on the page. Any other value throws instead of
        // leaving a boss with no icon.
        if (holeIndex >= 0 && holeIndex < monsters.Count)
        {
            var monsterData = monsters[holeIndex];

            this.Icon.sprite = AssetController.Instance.GetMonsterSprite(monsterData.Type, monsterData.Index, true);
        }
        else
        {
            // Fail fast if monsterindex is not valid in page.
            // You must always set a boss monster up, otherwise it's considered a bug.
            throw new Exception("Unable to setup boss Fight! Invalid hole index = " + holeIndex);
        }
    }

    public override void Confuse(bool confuse = true)
    {
        this.Initialize();

        if (confuse)
        {
            this.confusedVFX.SetActive(confuse);
        }
        else // Boss starts with confusion VFX.
        {
            this.confusedVFX.GetComponent<Animator>().Play("ScaleOut");
        }
    }

    public override void Scale(bool scale)
    {
        // The animation is only triggered when the requested scale differs from Alive, so repeated
        // calls don't restart it.
        if (this.Alive != scale)
        {
            this.Initialize();
            this.GetComponent<Animator>().SetTrigger(scale ? "ScaleIn" : "ScaleOut");
        }
    }
}
