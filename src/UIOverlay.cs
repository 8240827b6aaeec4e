/*
 * Base class for full-screen overlays. On Awake each overlay registers with OverlayController
 * under its Identifier and then hides. Initialize runs the subclass hook once and marks success
 * only if the hook doesn't throw. Disable hides the overlay and then raises OnAnimationEnd.
 */
using UnityEngine;
using System;

public class UIOverlay : MonoBehaviour, IInitializable
{
    public delegate void OverlayEvent();
    public OverlayEvent OnAnimationEnd;

    public Overlays Identifier;
    public bool IsInitialized { get; set; }

    protected void Awake()
    {
        OverlayController.Instance.Add(Identifier, this);
        gameObject.SetActive(false);
    }

    public void Initialize()
    {
        // If InitializeCustom throws, the exception is logged and IsInitialized stays false, so a
        // later Initialize call tries again.
        if (!IsInitialized)
            try
            {
                InitializeCustom();
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
    }

    public virtual void InitializeCustom()
    {
        
    }

    public virtual void Enable(bool enable)
    {
        // When the overlay is already in the requested state, it is still switched off and back
        // on, which reruns OnEnable.
        if (enable != gameObject.activeSelf)
            gameObject.SetActive(enable);
        else
        {
            //To trigger the animation when clicking the lock toggle button
            gameObject.SetActive(!enable);
            gameObject.SetActive(enable);
        }
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);

        if (OnAnimationEnd != null)
            OnAnimationEnd();
    }
}
