/*
 * Shows the frame rate, the inverse of the last frame time, in the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebug : MonoBehaviour
{
    Text Overlay;

    void Awake()
    {
        Overlay = GetComponent<Text>();
    }

    void OnGUI()
    {
        Overlay.text = string.Format("FPS: {0:0.0}", 1 / Time.deltaTime); 
    }
}
