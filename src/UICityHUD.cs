/*
 * Switches the background music as the scroller crosses a threshold, and toggles the fight start
 * button when a fight starts or is aborted. Above the threshold the fight or battlefield track
 * plays, depending on whether a fight is active. Below the threshold the village track returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICityHUD : MonoBehaviour, IInitializable
{
    public Button ButtonCatch;
    public GameObject ButtonFightStart;

    const float SCROLLER_MUSIC_SWAP_THRESHOLD = 0.8f;

    float ScrollerNormalizedPositionLastFrame = 0f;

    public bool IsInitialized
    { get; set; }

    private void OnEnable()
    {
        Initialize();
    }

    public void Start()
    {
        AudioController.Instance.PlayMusic("musicVillage");
    }

    public void Update()
    {
        // Comparing with last frame's position plays music only on the frame of the crossing: 0.75
        // to 0.82 switches, but 0.82 to 0.9 does not.
        if (ScrollerNormalizedPositionLastFrame <= SCROLLER_MUSIC_SWAP_THRESHOLD && Scroller.NormalizedScrollPosition > SCROLLER_MUSIC_SWAP_THRESHOLD)
        {
            string trackToPlay = FightController.Instance.IsActive ? "musicFight" : "musicBattlefield";
            AudioController.Instance.PlayMusic(trackToPlay);
        }
        if (ScrollerNormalizedPositionLastFrame >= SCROLLER_MUSIC_SWAP_THRESHOLD && Scroller.NormalizedScrollPosition < SCROLLER_MUSIC_SWAP_THRESHOLD)
        {
            AudioController.Instance.PlayMusic("musicVillage");
        }

        ScrollerNormalizedPositionLastFrame = Scroller.NormalizedScrollPosition;
    }

    public void Initialize()
    {
        // Subscribes once, however often OnEnable runs.
        if (!IsInitialized)
        {
            FightController.Instance.OnStartBegan += OnFightStarted;
            FightController.Instance.OnAbort += OnFightAborted;
            IsInitialized = true;
        }
    }

    public void StartFight()
    {
        Actions.FightStart.Invoke();
    }

    private void OnFightStarted()
    {
        ButtonFightStart.SetActive(false);

        UIFightHUD.Instance.FadeIn();
    }

    /// <summary>
    /// Restores the start button and refreshes the catch button before the fight HUD fades out,
    /// then returns to the village music.
    /// </summary>
    private void OnFightAborted()
    {
        ButtonFightStart.SetActive(true);


        UIFightHUD.Instance.RefreshCatchButton();
        UIFightHUD.Instance.FadeOut();
        AudioController.Instance.PlayMusic("musicVillage");
    }
}
