/*
 * Scrolls three copies of a prefab endlessly to the right, driven by the game tick rather than by
 * frame time. Awake places the copies in a row going left, with padding between them. When a
 * copy's x reaches its width, it jumps back by the length of the whole row and lands behind the
 * last copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIFastForward : MonoBehaviour
{
    private const float speed = 72; // Pixels per second.
    private static readonly Vector2 direction = new Vector3(1,0); // To the right.

    public GameObject movedPrefab; // Instantiate in code.
    private readonly List<RectTransform> moved = new List<RectTransform>();
    private float padding = 10f; // In pixels. Applies to how far to the left is next element.

    void Awake() {
        moved.Add(CreateInitial());  
        
        for(int i = 0; i < 2; ++i) {
            CreateFollower();
        }        
    }

    void OnEnable() {
        // Subscribed only while enabled, so the row stops moving when the object is disabled.
        GameController.Instance.OnGameTick += Tick;
    }

    void OnDisable() {
        GameController.Instance.OnGameTick -= Tick;
    }

    void Tick(float deltaTime) {
        Vector2 movement = direction*speed*deltaTime;
        foreach(RectTransform g in moved) {
            g.anchoredPosition += movement;
            if (g.anchoredPosition.x >= g.rect.width) {
                Vector2 pos = g.anchoredPosition;
                // Assumes all copies share one width. With width 100, padding 10 and three copies,
                // a copy at 100 jumps to -230, which is 110 left of the trailing copy at -120, so
                // the spacing holds.
                pos.x -= (g.rect.width + padding) * moved.Count;
                g.anchoredPosition = pos;
                g.SetAsLastSibling();
            }
        }
    }
    
    RectTransform CreateInitial() {
        GameObject instance = Instantiate(movedPrefab);
        RectTransform rectTransform = instance.transform as RectTransform;
        rectTransform.SetParent(transform, false);
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = Vector2.one;

        return rectTransform;
    }

    void CreateFollower() {
        CreateFollower(moved.Last());
    }

    void CreateFollower(RectTransform predecessor) {
        GameObject instance = Instantiate(movedPrefab);
        RectTransform rectTransform = instance.transform as RectTransform;
        rectTransform.SetParent(transform, false);
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = predecessor.anchoredPosition - new Vector2(predecessor.rect.width + padding, 0);
        moved.Add(rectTransform);
    }


}
