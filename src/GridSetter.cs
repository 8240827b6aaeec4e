/*
 * Resizes grid cells on enable so that constraintCount columns fill the rect's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridSetter : MonoBehaviour
{
    private void OnEnable()
    {
        var rect = gameObject.GetComponent<RectTransform>();
        var grid = gameObject.GetComponent<GridLayoutGroup>();

        if (grid != null && rect != null)
        {
            var size = grid.cellSize;
            // Example: width 500, padding 10 + 10, spacing 20 and 3 columns give floor((500 - 60)
            // / 3) = 146.
            size.x = Mathf.Floor((rect.rect.width - (grid.padding.left + grid.padding.right + grid.spacing.x*(grid.constraintCount - 1))) / grid.constraintCount);
            grid.cellSize = size;
        }
    }
}
