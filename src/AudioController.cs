/*
 * Loads sound-effect and music clips from a semicolon-separated Resources config in Start, then
 * plays effects on new AudioSource components added to this GameObject and keeps one looping
 * source per music id. Start also sets the static Instance and restores volumes and enabled flags
 * from PlayerPrefs, and Save writes them back in the same formats. Update prunes effect sources
 * that have stopped, fades out sources in fadingMusicSources and fades the current track toward
 * MusicVolume. PlayMusic and StopMusic move sources between currentMusicSource and the fade list,
 * so changing tracks crossfades. Until Start runs, the clip maps are empty and both play methods
 * throw.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

public class AudioController : MonoBehaviour
{
	/// <summary>
	/// Track that Update fades in; null when no music is current. PlayMusic sets it and StopMusic
	/// hands it to the fade list.
	/// </summary>
	private AudioSource currentMusicSource;
	
	public static AudioController Instance { get; private set; }
	
	public bool SoundEffectsEnabled;
	public bool MusicEnabled;
	
	public float SoundEffectsVolume;
	public float MusicVolume;
	
	/// <summary>
	/// Effect clips keyed by config id; a list holds several variations, and PlayAudioClip picks
	/// one of them at random.
	/// </summary>
	private Dictionary<string, List<AudioClip>> audioClips = new Dictionary<string, List<AudioClip>>();
	private Dictionary<string, AudioClip> musicClips = new Dictionary<string, AudioClip>();
	
	/// <summary>
	/// Effect sources still referenced per id; Update drops finished ones and StopAudioClip
	/// destroys all of an id's sources.
	/// </summary>
	private Dictionary<string, List<AudioSource>> audioSources = new Dictionary<string, List<AudioSource>>();
	/// <summary>
	/// A source leaves this list once it reaches zero volume, but it is not destroyed: it keeps
	/// looping silently and stays in musicSources for reuse.
	/// </summary>
	private List<AudioSource> fadingMusicSources = new List<AudioSource>();
	/// <summary>
	/// One source per music id, created on the first PlayMusic for that id and never removed, so
	/// replaying an id reuses the same looping source.
	/// </summary>
	private Dictionary<string, AudioSource> musicSources = new Dictionary<string, AudioSource>();

	void Start()
	{
		Debug.Log("Initializing audio...");
		
		AudioController.Instance = this;

		// With nothing saved, both volumes default to 1 and both flags to enabled.
		SoundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 1);
		MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1);
		
		// Flags are stored as the strings "True"/"False", matching Save; any other stored string
		// reads as disabled.
		SoundEffectsEnabled = PlayerPrefs.GetString("SoundEffectsEnabled", "True") == "True" ? true : false;
		MusicEnabled = PlayerPrefs.GetString("MusicEnabled", "True") == "True" ? true : false;
		
		// Load config/sound csv.
		CSVSheet sheet = new CSVSheet(false, Resources.Load<TextAsset>("Config/Audio").text.Trim().Replace("\r", string.Empty), ';', '\n');
		
		// Load audio clips. Only load music files into the musicAudiolist for looping.
		for (int index = 0; index < sheet.Rows; index++)
		{
			string id = sheet.GetString("clipID", index);
			string fileName = sheet.GetString("filename", index);
			int variations = sheet.GetInt("variations", index);
			
			// Any id containing "music" is loaded as a single file, and its variations count is
			// ignored.
			if (id.Contains("music"))
			{
				AudioClip music = Resources.Load<AudioClip>("Audio/" + fileName);
				// Dictionary.Add throws on a repeated id, so every id in the config must be
				// unique.
				musicClips.Add(id, music);
			}
			else
			{
				List<AudioClip> clips = new List<AudioClip>();
				audioClips.Add(id, clips);
				
				// Example: variations 3 with filename "hit" loads "Audio/hit_0", "Audio/hit_1" and
				// "Audio/hit_2", while variations 1 loads "Audio/hit" with no suffix; 0 or less
				// leaves the list empty.
				if (variations == 1)
				{
					AudioClip clip = Resources.Load<AudioClip>("Audio/" + fileName);
					clips.Add(clip);
				}
				else
				{
					for (int i = 0; i < variations; i++)
					{
						AudioClip clip = Resources.Load<AudioClip>("Audio/" + fileName + "_" + i);
						clips.Add(clip);
					}
				}
			}
		}
		
		// Reading FightController.Instance creates that singleton if it does not exist yet; from
		// then on an aborted fight sends the current track to fade out.
		FightController.Instance.OnAbort += StopMusic;
		
		Debug.Log("Finished initializing audio! " + audioClips.Count + " audio clips and " + musicClips.Count + " were loaded.");
	}
	
	void Update()
	{
		foreach (KeyValuePair<string, List<AudioSource>> entry in audioSources)
		{
			// Go through playing audio sources and get rid of finished ones.
			for (int index = entry.Value.Count - 1; index >= 0; index--)
			{
				if (!entry.Value[index].isPlaying)
				{
					// Destroy here removes only the AudioSource component, not the GameObject.
					// Walking the list backwards keeps RemoveAt from skipping entries.
					GameObject.Destroy(entry.Value[index]);
					entry.Value.RemoveAt(index);
				}
			}	
		}
		
		// Fade out fading music sources.
		for (int index = fadingMusicSources.Count - 1; index >= 0; index--)
		{
			// Volume falls by 1 per second, so a track at full volume is silent after one second.
			fadingMusicSources[index].volume = Mathf.Clamp01(fadingMusicSources[index].volume - Time.deltaTime);
			if (fadingMusicSources[index].volume <= 0)
			{
				fadingMusicSources.RemoveAt(index);	
			}
		}

		// Fade-in rises by 0.5 per second up to MusicVolume; at MusicVolume 0.8 it takes 1.6
		// seconds from silence. While music is disabled, nothing raises the volume.
		if (currentMusicSource != null && MusicEnabled)
		{
			// Fade in current music source.
			currentMusicSource.volume = Mathf.Clamp(currentMusicSource.volume + Time.deltaTime / 2, 0, MusicVolume);
		}
	}

	public void SetVolumeSoundEffects(float value)
	{
		// A value of 0 disables effects, and any positive value enables them, so a slider can do
		// both jobs.
		SoundEffectsEnabled = value > 0;
		SoundEffectsVolume = value;
		
		RefreshSoundEffects();
	}

	public void SetVolumeMusic(float value)
	{
		MusicEnabled = value > 0;
		MusicVolume = value;

		RefreshMusic();
	}

	public void ToggleSoundEffects()
	{
		// Toggling keeps SoundEffectsVolume, so turning effects back on restores the earlier
		// level.
		SoundEffectsEnabled = !SoundEffectsEnabled;
		
		RefreshSoundEffects();
	}

	public void ToggleMusic()
	{
		MusicEnabled = !MusicEnabled;

		RefreshMusic();
	}
	
	private void RefreshSoundEffects()
	{
		// Check all active audio sources of sound effects and change their settings.
		foreach (KeyValuePair<string, List<AudioSource>> entry in audioSources)
		{
			foreach (AudioSource audioSource in entry.Value)
			{
				audioSource.volume = SoundEffectsEnabled ? SoundEffectsVolume : 0;
			}
		}
	}
	
	private void RefreshMusic()
	{
		// Also change fading music sources.
		foreach (AudioSource fadingMusic in fadingMusicSources)
		{
			// Fading tracks are cut to zero at once; Update removes them from the list on its next
			// pass.
			fadingMusic.volume = 0;
		}
		
		// Change the settings of the current music source.
		if (currentMusicSource != null)
		{
			currentMusicSource.volume = MusicEnabled ? MusicVolume : 0;
		}
	}
	
	public void PlayAudioClip(string audioClipID)
	{
		if (audioClips.ContainsKey(audioClipID))
		{
			// Choose a random of the available clips, then create an audio source with it.
			List<AudioClip> clips = audioClips[audioClipID];
			// The integer Range excludes its upper bound, so every index from 0 to Count-1 is
			// possible.
			int randomIndex = UnityEngine.Random.Range(0, clips.Count);
			AudioClip clip = clips[randomIndex];
			AudioSource source = CreateAudioSource(clip, false, false);
			
			// Store it for reference (for example to stop it).
			if (audioSources.ContainsKey(audioClipID))
			{
				audioSources[audioClipID].Add(source);
			}
			else
			{
				List<AudioSource> sources = new List<AudioSource>();
				sources.Add(source);
				audioSources.Add(audioClipID, sources);
			}
		}
		else
		{
			// This also throws for any id that the config stored as music.
			throw new Exception("Audio clip " + audioClipID + " does not exist!");
		}
	}
	
	public void StopAudioClip(string audioClipID)
	{
		// An id with no playing sources is ignored.
		if (audioSources.ContainsKey(audioClipID))
		{
			List<AudioSource> sources = audioSources[audioClipID];
			for (int index = sources.Count - 1; index >= 0; index--)
			{
				AudioSource source = sources[index];
				sources.RemoveAt(index);
				GameObject.Destroy(source);
			}
		}
	}
	
	public void PlayMusic(string musicID)
	{
		AudioSource source = null;
		if (musicSources.ContainsKey(musicID))
		{
			source = musicSources[musicID];
		}
		else if (musicClips.ContainsKey(musicID))
		{
			AudioClip clip = musicClips[musicID];
			// A new source starts straight at MusicVolume through CreateAudioSource, so only a
			// reused source fades in.
			source = CreateAudioSource(clip, true, true);
			musicSources.Add(musicID, source);
		}
		
		if (source != null)
		{
			// A source still fading out from an earlier change leaves the fade list and fades back
			// in from its volume.
			fadingMusicSources.Remove(source);
			// StopMusic runs before the switch so the previous track fades out; replaying the
			// current id also fades it and then fades it back in.
			StopMusic();
			currentMusicSource = source;
		}
		else
		{
			throw new Exception("Music clip " + musicID + " does not exist!");
		}
	}
	
	public void StopMusic()
	{
		// No source is destroyed here; the track keeps looping while Update fades it out.
		if (currentMusicSource != null)
		{
			fadingMusicSources.Add(currentMusicSource);
			currentMusicSource = null;
		}
	}
	
	private AudioSource CreateAudioSource(AudioClip audioClip, bool isMusic, bool looping)
	{
		// Every call adds another component to this GameObject; effect components are removed
		// again by Update or StopAudioClip.
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = audioClip;
		source.playOnAwake = false;
		source.loop = looping;
		source.Play();
		// isMusic chooses which volume and enabled pair applies; a disabled channel starts at
		// volume 0 but still plays.
		source.volume = isMusic ? (MusicEnabled ? MusicVolume : 0) : (SoundEffectsEnabled ? SoundEffectsVolume : 0);
		
		return source;
	}
	
	/// <summary>
	/// None of the setters write PlayerPrefs, so settings persist only when this is called.
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetString("SoundEffectsEnabled", SoundEffectsEnabled ? "True" : "False");
		PlayerPrefs.SetString("MusicEnabled", MusicEnabled ? "True" : "False");
		PlayerPrefs.SetFloat("SoundEffectsVolume", SoundEffectsVolume);
		PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
	}
}
