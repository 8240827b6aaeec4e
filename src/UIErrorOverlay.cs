/*
 * Error panel that hides itself on Awake and reappears with its text set when Show is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIErrorOverlay : MonoBehaviour 
{
    public Text Message;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show(string message)
    {
        gameObject.SetActive(true);
        Message.text = message;
    }
}
