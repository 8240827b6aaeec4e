/*
 * One page of dungeon cells. Initialize collects the child cells once and numbers them in child
 * order. Refresh matches each cell to the monster whose hole index equals the cell's index and
 * shows that monster's sprite and catch count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDungeonPage : MonoBehaviour
{
    List<UIDungeonCell> cells = new List<UIDungeonCell>();
    bool initialized = false;

    public UIScreenDungeon Parent
    { get; private set; }

    public void Initialize(UIScreenDungeon parent)
    {
        if (!initialized)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                cells.Add(transform.GetChild(i).GetComponent<UIDungeonCell>());
                cells[i].Index = i;
            }
            initialized = true;
        }
        Parent = parent;

    }

    public void Refresh(int page)
    {
        List<MonsterData> monstersOnPage = DataMonsterCollection.Instance.GetMonstersOnPage(page);

        int i;

        int min = int.MaxValue;
        i = 0;
        // Finds the lowest catch count on the page. An empty page leaves it at int.MaxValue, and
        // no cell is updated.
        for (; i < monstersOnPage.Count; i++)
        {
            if (monstersOnPage[i].TimesCaught < min)
            {
                min = monstersOnPage[i].TimesCaught;
            }
        }
        bool isNewRow = false;
        bool isNew;

        foreach (UIDungeonCell cell in cells)
        {
            i = 0;
            for (; i < monstersOnPage.Count; i++)
            {
                if (cell.Index == monstersOnPage[i].HoleIndex)
                {
                    cell.Monster.sprite = AssetController.Instance.GetMonsterSprite(monstersOnPage[i].Type, monstersOnPage[i].Index);
                    cell.Monster.gameObject.SetActive(monstersOnPage[i].TimesCaught > 0);
                    // The torch and glows mark monsters caught more often than the least-caught
                    // one: counts 2, 2 and 5 light only the third, and equal counts light none.
                    // Cells without a matching monster keep their previous state.
                    isNew = min < monstersOnPage[i].TimesCaught;

                    isNewRow |= isNew;

                    cell.Torch.gameObject.SetActive(isNew);

                    cell.RailingGlow.gameObject.SetActive(isNew);
                    cell.ShieldGlow.gameObject.SetActive(isNew);
                    


                    cell.Count.text = monstersOnPage[i].TimesCaught.ToString();
                    break;
                }
            }
        }
    }

}
