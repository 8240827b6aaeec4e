/*
 * Settings screen that keeps its sliders and icons in step with AudioController and stores a
 * shared number-format flag. Initialization loads the flag from PlayerPrefs and fills the sliders
 * from the current audio state before attaching slider listeners. Moving a slider sets the volume,
 * the toggle buttons flip mute state, and every refresh saves the audio settings. A hard reset
 * wipes PlayerPrefs, clears the registries of screens, popups, overlays, notifications and
 * buildings, then reloads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIScreenSettings : UIScreen
{
	/// <summary>
	/// Static, so other code can read the format without a reference to this screen.
	/// </summary>
	public static bool ScientificNotation = false;

	public Image ImageSoundEffects;
	public Image ImageMusic;

	public Sprite SpriteSoundEffectsOn;
	public Sprite SpriteSoundEffectsOff;

	public Sprite SpriteMusicOn;
	public Sprite SpriteMusicOff;

	public Slider SliderSoundEffects;
	public Slider SliderMusic;

	public Text TextRegularDescription;
	public Text TextScientificDescription;

	public GameObject RadiobuttonRegular;
	public GameObject RadiobuttonScientific;

	public GameObject HardResetConfirmPanel;

	bool valueChangeBlocker = false;

	protected override void InitializeCustom()
	{
		Load();
		// Sliders are filled before the listeners are added, so this first refresh sets no volume.
		RefreshAudioSliders();

		SliderSoundEffects.onValueChanged.AddListener(OnSliderSoundEffectsValueChanged);
		SliderMusic.onValueChanged.AddListener(OnSliderMusicValueChanged);

		RefreshValueDisplaying();
	}

	private void Load()
    {
		// Any stored string other than exactly "True" reads as false, including a missing key.
		ScientificNotation = PlayerPrefs.GetString("ScientificNotation", "False") == "True" ? true : false;
    }

	private void Save()
    {
		PlayerPrefs.SetString("ScientificNotation", ScientificNotation ? "True" : "False");
    }

	private void OnSliderSoundEffectsValueChanged(float value)
	{
		if (valueChangeBlocker)
		{
			// A toggle sets the blocker so the value change caused by its own refresh returns here
			// instead of being written back as a volume. The flag is cleared on that first
			// callback.
			valueChangeBlocker = false;
			return;
		}

		AudioController.Instance.SetVolumeSoundEffects(value);
		RefreshAudioSliders();
	}

	private void OnSliderMusicValueChanged(float value)
	{
		if (valueChangeBlocker)
		{
			valueChangeBlocker = false;
			return;
		}

		AudioController.Instance.SetVolumeMusic(value);
		RefreshAudioSliders();
	}

	public void ToggleSoundEffects()
	{
		AudioController.Instance.ToggleSoundEffects();
		valueChangeBlocker = true;
		RefreshAudioSliders();
	}

	public void ToggleMusic()
	{
		AudioController.Instance.ToggleMusic();
		valueChangeBlocker = true;
		RefreshAudioSliders();
	}

	private void RefreshAudioSliders()
	{
		// A disabled channel shows 0 on its slider; the stored volume is only shown while the
		// channel is enabled.
		SliderSoundEffects.value = AudioController.Instance.SoundEffectsEnabled ? AudioController.Instance.SoundEffectsVolume : 0f;
		ImageSoundEffects.sprite = AudioController.Instance.SoundEffectsEnabled ? SpriteSoundEffectsOn : SpriteSoundEffectsOff;

		SliderMusic.value = AudioController.Instance.MusicEnabled ? AudioController.Instance.MusicVolume : 0f;
		ImageMusic.sprite = AudioController.Instance.MusicEnabled ? SpriteMusicOn : SpriteMusicOff;

		AudioController.Instance.Save();
	}

	public void SetRegular()
    {
        // The guard skips the refresh and save when this option is already selected.
        if (ScientificNotation)
        {
			ScientificNotation = false;
			RefreshValueDisplaying();
		}
	}

	public void SetScientific()
	{
		if (!ScientificNotation)
		{
			ScientificNotation = true;
			RefreshValueDisplaying();
		}
	}

	private void RefreshValueDisplaying()
    {
		// The selected option's text turns white and the other turns brown, and only its radio dot
		// is shown. Each refresh also saves the flag.
		TextRegularDescription.color = ScientificNotation ? Colors.BrownText : Color.white;
		TextScientificDescription.color = ScientificNotation ? Color.white : Colors.BrownText;
		RadiobuttonRegular.SetActive(!ScientificNotation);
		RadiobuttonScientific.SetActive(ScientificNotation);
		Save();
	}

	public void HardResetInitiate()
    {
		HardResetConfirmPanel.SetActive(true);
	}

	public void HardResetConfirm()
    {
		// Saving right after DeleteAll writes the emptied preferences before the scene reloads.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		// Registries are cleared before scene 0 loads, so the new scene starts with empty
		// collections.
		ScreenController.Instance.ClearScreenEntries();
		PopupController.Instance.ClearPopupEntries();
		OverlayController.Instance.ClearOverlayEntries();
		NotificationController.Instance.ClearNotificationEntries();
		SBuildingsContainer.Instance.ClearBuildings();

		SceneManager.LoadScene(0);
	}

	public void HardResetAbort()
    {
		HardResetConfirmPanel.SetActive(false);
    }

	public void OpenTOS()
    {
		Application.OpenURL("https://publisher.example/terms");
    }

	public void OpenPrivacy()
    {
		Application.OpenURL("https://publisher.example/mprivacy");
    }

	public void OpenImprint()
	{
		Application.OpenURL("https://publisher.example/imprint");
	}

	public override void Close()
	{
		base.Close();

		Exit();
	}
}
