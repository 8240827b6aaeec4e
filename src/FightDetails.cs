using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts showing the damage of the last fight tick, click and flash.
/// </summary>
public class FightDetails : MonoBehaviour
{
    public static FightDetails Instance;

    public Text EnemyDamageText;
    public Text PlayerDamageText;
    public Text PlayerDamageClickText;
    public Text FlashDamageText;

    private void Awake()
    {
        Instance = this;
    }
}
