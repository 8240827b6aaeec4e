/*
 * Popup that shows up to four received currency amounts, each in its own panel with a matching
 * icon. Show hides every panel, fills one panel per currency in list order, then moves the first
 * two panels so that one to four entries sit centred in a 2x2 grid, and fires Open. Close only
 * fires the Close trigger, and Deactivate hides the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINotificationReceiveResources : MonoBehaviour {

    public Text[] TextsAmount;
    public Image[] ImagesIcon;
    public GameObject[] ResourcePanels;

    public Sprite IconGold, IconStone, IconWood, IconGems, IconCrystals, IconEmeralds;
    public GameObject BackgroundShine;
    public Animator animator;
    public GameObject CooldownInfoText;


    public static UINotificationReceiveResources Instance
    {
        get;
        private set;
    }

    public void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show(List<GameCurrencies> currencies, List<double> amounts, bool showCooldownInfo = false)
    {
        gameObject.SetActive(true);
        // Set on every Show, so the cooldown note never carries over from an earlier call.
        CooldownInfoText.SetActive(showCooldownInfo);

        foreach (var panel in ResourcePanels)
        {
            panel.SetActive(false);
        }

        // currencies and amounts are parallel lists and may hold no more entries than there are
        // panels.
        for (int i = 0; i < currencies.Count; i++)
        {
            ResourcePanels[i].SetActive(true);
            TextsAmount[i].text = GameUtility.GetFormattedGameResource(amounts[i]);

            switch (currencies[i])
            {
                case GameCurrencies.Gold:
                    ImagesIcon[i].sprite = IconGold;
                    break;
                case GameCurrencies.Stone:
                    ImagesIcon[i].sprite = IconStone;
                    break;
                case GameCurrencies.Wood:
                    ImagesIcon[i].sprite = IconWood;
                    break;
                case GameCurrencies.Gems:
                    ImagesIcon[i].sprite = IconGems;
                    break;
                case GameCurrencies.Crystal:
                    ImagesIcon[i].sprite = IconCrystals;
                    break;
				case GameCurrencies.Premium:
                    ImagesIcon[i].sprite = IconEmeralds;
					break;
                // A currency not listed here keeps whatever sprite that panel showed last.
                default:
                    break;
            }
        }

        // Layout by count, with panels 120 units apart: 1 puts panel 0 at the centre, 2 puts
        // panels 0 and 1 at (-120,0) and (120,0), 3 centres panel 0 on top at (0,120) with panel 1
        // at (120,-120), and 4 fills the grid.
        ResourcePanels[0].transform.localPosition = new Vector3(currencies.Count % 2 == 1 ? 0 : -120, 
            currencies.Count > 2 ? 120 : 0);
        ResourcePanels[1].transform.localPosition = new Vector3(120, 
            currencies.Count > 3 ? 120 : (currencies.Count > 2 ? -120 : 0));
        // Panels 2 and 3 always sit on the bottom row, so Show needs at least four panels even for
        // a single currency.
        ResourcePanels[2].transform.localPosition = new Vector3(-120, -120);
        ResourcePanels[3].transform.localPosition = new Vector3(120, -120);

        animator.SetTrigger("Open");
    }

    public void Close()
    {
        animator.SetTrigger("Close");
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        BackgroundShine.transform.Rotate(Vector3.back * Time.deltaTime * 64);
    }
}
