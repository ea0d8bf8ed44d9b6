/*
 * Plays named sounds from inspector-set categories through a fixed pool of AudioSources created in
 * Awake. Play, PlayPitched and PlayRandomFromCategory choose a clip and pitch, then PlaySoundFile
 * claims the first free slot. Slots are freed only by a once-per-second coroutine that releases
 * every source no longer playing, so a slot stays taken for up to a second after its clip ends.
 * The pool never grows: when every slot is taken the sound is dropped with an error log. A sound
 * switch persisted in PlayerPrefs is checked before each play.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SoundFile {
	public GameSounds soundName;

	public AudioClip soundFile;

	public bool randomizePitch;

	public float playbackVolume = 1f;

	/// <summary>
	/// Fixed pitch used when randomizePitch is false.
	/// </summary>
	public float playbackPitch = 1f;

	/// <summary>
	/// Bounds for a random pitch and for PlayPitched's interpolation.
	/// </summary>
	public float lowerPitchValue = 1f;
	public float upperPitchValue = 1f;
}

public class AudioSlot {
	public bool isOccupied;

	public AudioSource audioSource;
}

public class SoundManager : MonoBehaviour
{
	public SoundCategory[] soundCategories;

	/// <summary>
	/// Pool size; it is fixed once Awake has run.
	/// </summary>
	public int initialAudioSources;

	/// <summary>
	/// Number of sources found playing at the last cleanup pass.
	/// </summary>
	public int __DEBUG_usedAudioSources;

	protected AudioSlot[] _audioSlots;

	protected static SoundManager _current = null;

	protected bool _isSoundEnabled = true;

	public static SoundManager Current
	{
		get {
			return _current;
		}
	}

	void Awake ()
	{
		_audioSlots = new AudioSlot[initialAudioSources];

		for (int i = 0; i < initialAudioSources; i++) {
			AudioSlot slot = new AudioSlot();
			slot.isOccupied = false;
			slot.audioSource = gameObject.AddComponent<AudioSource>();
			_audioSlots[i] = slot;
		}
		_current = this;

		SetEnabledDisabledFromPlayerPrefs ();
	}

	void Start ()
	{
		StartCoroutine (	CheckForAudioSourcesToCleanUp() );
	}

	IEnumerator CheckForAudioSourcesToCleanUp()
	{
		while (true) {
			yield return new WaitForSeconds(1f);
			int debugCounter = 0;
			foreach(AudioSlot audioSlot in _audioSlots) {
				// This is the only place a slot is released; stopping a source frees its slot at
				// the next pass.
				if (audioSlot.audioSource.isPlaying == false) {
					audioSlot.isOccupied = false;
				} else {
					debugCounter++;
				}
			}
			__DEBUG_usedAudioSources = debugCounter;
		}
	}

	public void DisableSound ()
	{
		if (_isSoundEnabled) {
			_isSoundEnabled = false;
			PlayerPrefs.SetInt("SoundEnabled", 0);
		}
	}

	public void EnableSound ()
	{
		if (!_isSoundEnabled) {
			_isSoundEnabled = true;
			PlayerPrefs.SetInt("SoundEnabled", 1);
		}
	}

	public bool IsSoundEnabled
	{
		get {
			return _isSoundEnabled;
		}
	}

	// Sets the correct boolean from stored values
	private void SetEnabledDisabledFromPlayerPrefs() 
	{
		int soundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1);
		if (soundEnabled == 1) {
			_isSoundEnabled = true;
		} else {
			_isSoundEnabled = false;
		}
	}

	void OnDestroy ()
	{
		StopAllCoroutines ();
		_current = null;
	}

	/// <summary>
	/// The first matching name across all categories wins.
	/// </summary>
	public void Play(GameSounds soundName) 
	{
		if (!_isSoundEnabled) {
			return;
		}

		foreach (SoundCategory soundCategory in soundCategories) {
			foreach (SoundFile soundFile in soundCategory.sounds) {
				if (soundFile.soundName == soundName) {

					float pitchToUse = soundFile.playbackPitch;

					if (soundFile.randomizePitch) {
						pitchToUse = Random.Range(soundFile.lowerPitchValue, soundFile.upperPitchValue);
					}

					PlaySoundFile(soundFile, pitchToUse);
					return;
				}
			}
		}
	}

	/// <summary>
	/// pitchProgression maps linearly from lower to upper: 0 gives the lower value, 1 the upper,
	/// and 0.5 with bounds 0.8 and 1.2 gives 1.0. Values outside 0..1 are not clamped.
	/// </summary>
	public void PlayPitched(GameSounds soundName, float pitchProgression)
	{
		if (!_isSoundEnabled) {
			return;
		}
		
		foreach (SoundCategory soundCategory in soundCategories) {
			foreach (SoundFile soundFile in soundCategory.sounds) {
				if (soundFile.soundName == soundName) {

					float diff = soundFile.upperPitchValue - soundFile.lowerPitchValue;
					float pitchToUse = soundFile.lowerPitchValue + diff * pitchProgression;

					PlaySoundFile(soundFile, pitchToUse);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Unlike Play, it does not return after a match, so every category with this name plays one
	/// random sound.
	/// </summary>
	public void PlayRandomFromCategory(GameSoundCategories category) 
	{
		if (!_isSoundEnabled) {
			return;
		}

		foreach (SoundCategory soundCategory in soundCategories) {
			if (soundCategory.categoryName == category) {

				int random = Random.Range(0, soundCategory.sounds.Length);
				SoundFile soundFile = soundCategory.sounds[random];

				float pitchToUse = soundFile.playbackPitch;
				
				if (soundFile.randomizePitch) {
					pitchToUse = Random.Range(soundFile.lowerPitchValue, soundFile.upperPitchValue);
				}

				PlaySoundFile(soundFile, pitchToUse);
			}
		}
	}

	/// <summary>
	/// Ignores the file's own pitch settings and plays at pitch 1.
	/// </summary>
	public void PlaySoundFile(SoundFile soundFile)
	{
		PlaySoundFile (soundFile, 1f);
	}

	public void PlaySoundFile(SoundFile soundFile, float pitch)
	{
		AudioSource src = GetAvailableAudioSource();

		if (src == null) {
			Debug.LogError("OUT OF AUDIO SOURCES");
			return;
		}

		src.clip = soundFile.soundFile;
		src.volume = soundFile.playbackVolume;
		src.pitch = pitch;
		
		src.Play();
	}

	/// <summary>
	/// Stops every occupied slot holding the matching clip, so overlapping plays of the same sound
	/// all stop.
	/// </summary>
	public void Stop(GameSounds soundName)
	{
		AudioClip clipToStop = null;
		foreach (SoundCategory soundCategory in soundCategories) {
			foreach (SoundFile soundFile in soundCategory.sounds) {
				if (soundFile.soundName == soundName) {
					clipToStop = soundFile.soundFile;
					break;
				}
			}
			// The first match is the clip Play uses.
			if (clipToStop != null) {
				break;
			}
		}

		foreach(AudioSlot audioSlot in _audioSlots) {
			if (audioSlot.isOccupied && audioSlot.audioSource.clip == clipToStop) {
				audioSlot.audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Clip length in seconds, or 0 when the name is not configured.
	/// </summary>
	public float GetSoundLength(GameSounds soundName)
	{
		foreach (SoundCategory soundCategory in soundCategories) {
			foreach (SoundFile soundFile in soundCategory.sounds) {
				if (soundFile.soundName == soundName) {
					return soundFile.soundFile.length;
				}
			}
		}

		return 0f;
	}

	/// <summary>
	/// A linear scan that marks the slot taken at once, so two plays in the same frame get
	/// different sources.
	/// </summary>
	protected AudioSource GetAvailableAudioSource()
	{
		foreach(AudioSlot audioSlot in _audioSlots) {
			if (audioSlot.isOccupied == false) {
				audioSlot.isOccupied = true;
				return audioSlot.audioSource;
			}
		}
		return null;
	}
}
