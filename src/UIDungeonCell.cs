/*
 * Dungeon page cell; each frame the shield glow copies the railing glow's color, keeping the two
 * in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDungeonCell : MonoBehaviour
{
    public Image Monster;
    public Text Count;
    public Image Torch;

    public Image RailingGlow;
    public Image ShieldGlow;

    public int Index
    { get; set; }

    public void Update()
    {
        ShieldGlow.color = RailingGlow.color;
    }
}
