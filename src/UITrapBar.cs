/*
 * Wires each trap button to select its trap, shows each trap's stored count, and greys out and
 * disables the buttons whose count is 0. Buttons and DataTraps.Instance.Traps are matched by list
 * index, and each trap's Changed event reruns RefreshButtons. Pressing a button selects the trap,
 * enables catching and toggles the bar's expand animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITrapBar : MonoBehaviour
{
    private static readonly Color disabled = Color.Lerp(Color.white, Colors.Transparent, .5f);
    bool isTrapAvailable = false;

    public Animator Animator;
    public List<Button> trapButtons = new List<Button>();

    Dictionary<int, Text> counters = new Dictionary<int, Text>();

    bool trapBarExpanded = false;

    #region Unity methods
    void Awake()
    {
        for (int i = 0; i < trapButtons.Count; i++)
        {
            Button btn = trapButtons[i];
            // Copied so that each listener keeps its own index instead of sharing the loop
            // variable.
            int number = i;
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => PressTrap(number));

            Image icon = btn.GetComponentInDescendantsByName<Image>("img_TrapIcon");
            icon.sprite = UIListItemTrap.GetIcon(i);
            icon.color = (DataTraps.Instance.Traps[i].Stored > 0 ? Color.white : disabled);
            DataTraps.Instance.Traps[i].Changed += RefreshButtons;
        }

        foreach (Button btn in trapButtons)
        {
            // The key comes from the name's last digit: with four buttons, a name ending in 3
            // gives |3-4|/4*100 = 25, which RefreshButtons reads for index 0. A repeated digit
            // makes Add throw.
            int key = (int)(100f * (Mathf.Abs(int.Parse(string.Empty + btn.name[btn.name.Length - 1]) - trapButtons.Count) / (float)trapButtons.Count));
            counters.Add(key, btn.GetComponentInDescendantsByName<Text>("txt_Count"));
        }

        RefreshButtons(null);
    }
    #endregion Unity methods

    #region Public methods
    void RefreshButtons(Trap t)
    {
        isTrapAvailable = false;
        for (int i = 0; i < trapButtons.Count; i++)
        {
            int amount = DataTraps.Instance.Traps[i].Stored;
            isTrapAvailable |= amount > 0;
            Button btn = trapButtons[i];
            btn.enabled = amount > 0;

            Image icon = btn.GetComponentInDescendantsByName<Image>("img_TrapIcon");
            icon.color = (amount > 0 ? Color.white : disabled);
            counters[(i + 1) * 25].text = string.Empty + amount;
        }
    }

    public void PressTrap(int trapIndex)
    {
        RefreshButtons(null);
        DataTraps.Instance.Select(trapIndex);
        MonsterController.Instance.EnableCatch();
        Toggle();
    }

    public void Toggle()
    {
        // The trigger is chosen from the state before it is flipped.
        Animator.SetTrigger(trapBarExpanded ? "Collapse" : "Expand");
        trapBarExpanded = !trapBarExpanded;
    }
    #endregion Public methods
}
