/*
 * Plays background music for three modes (menu, tutorial and game) through a single current
 * AudioSource, picked at random from the matching inspector array. Each Start…Music call sets the
 * mode flags at once and swaps sources 0.5 s later, so the last call within that delay wins. A
 * persisted MusicEnabled flag gates playback, and coroutines fade the current source's volume or
 * pitch.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour {
    
    public AudioSource[] menuAudioSources;
    public AudioSource[] gameAudioSources;
    public AudioSource[] tutorialAudioSources;
    public float menuVolume=1;
    public float tutorialVolume=1;
    public float gameVolume=1;

    /// <summary>
    /// Always one element of the three arrays. Awake starts with a game source, so gameAudioSources
    /// must be non-empty.
    /// </summary>
    private AudioSource _audioSource; // Alsolute audio source we use
    private bool _isMusicEnabled = true;
    /// <summary>
    /// The volume StartMusic applies; it is set from menuVolume, tutorialVolume or gameVolume when
    /// a mode's source is chosen.
    /// </summary>
    private float _playbackVolume;
    private bool _isPlayingMenuMusic;
    private bool _isPlayingTutorialMusic;
    private bool _isPlayingGameMusic;
    /// <summary>
    /// While a guard flag is true, further FadeVolume or FadePitch calls are ignored, not queued.
    /// </summary>
    private bool _fadingMusic = false;
    private bool _fadingPitch = false;

    #region SingleTon
    private static MusicManager _current = null;
    public static MusicManager Current
    {
        get
        {
            return _current;
        }
    }
    #endregion

    //-----------------------------------------------------------------------------------
    // Initialization
    //-----------------------------------------------------------------------------------
    #region Initialization

    void Awake () {
        _current = this;
       
        // Pick initial audio source for music 
        _audioSource = GetRandomGameAudioSource();
        _audioSource.playOnAwake = false;

        // Read music enabled/disabled status
        SetEnabledDisabledFromPlayerPrefs();
    }
    #endregion
    //-----------------------------------------------------------------------------------
    // Music Management
    //-----------------------------------------------------------------------------------
    #region Music Management

    private AudioSource GetRandomTutorialAudioSource()
    {
        // Random.Range with ints excludes the upper bound, so the index is 0 to Length-1; an empty
        // array makes the indexing throw.
        int randomIndex = Random.Range(0, tutorialAudioSources.Length);
        return tutorialAudioSources[randomIndex];
    }
	
	private AudioSource GetRandomMenuAudioSource()
	{
		int randomIndex = Random.Range(0, menuAudioSources.Length);
		return menuAudioSources[randomIndex];
	}
	
	private AudioSource GetRandomGameAudioSource()
	{
		int randomIndex = Random.Range(0, gameAudioSources.Length);
		return gameAudioSources[randomIndex];
	}
	
	private void SetEnabledDisabledFromPlayerPrefs()
	{
   		// A missing key defaults to 1, so music starts enabled; any stored value other than 1
   		// disables it.
   		int musicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
		if (musicEnabled == 1) {
			_isMusicEnabled = true;
		} else {
			_isMusicEnabled = false;
		}
	}
	
		
	public void StartMenuMusic ()
	{
        _isPlayingMenuMusic = true;
		_isPlayingGameMusic = false;
        _isPlayingTutorialMusic = false;
		
		InvokeUtility.RunActionDelayed(() => {
			// A stop, or another start, within the delay leaves this music unplayed.
			if (!_isPlayingMenuMusic) return;
			// Stops the previous source before replacing it, so the old track does not keep
			// playing under the new one.
			_audioSource.Stop ();
			
			_audioSource = GetRandomMenuAudioSource();
			_playbackVolume = menuVolume;
			
			StartMusic ();
		}, 0.5f, this);
    }
    public void StartTutorialMusic ()
    {
        _isPlayingMenuMusic = false;
		_isPlayingGameMusic = false;
        _isPlayingTutorialMusic = true;
		
		InvokeUtility.RunActionDelayed(() => {
			if (!_isPlayingTutorialMusic) return;
			_audioSource.Stop ();
			
			_audioSource = GetRandomTutorialAudioSource();
            _playbackVolume = tutorialVolume;
			
			StartMusic ();
		}, 0.5f, this);
    }
    public void StartGameMusic ()
    {
        _isPlayingMenuMusic = false;
		_isPlayingGameMusic = true;
        _isPlayingTutorialMusic = false;
		
		InvokeUtility.RunActionDelayed(() => {
			if (!_isPlayingGameMusic) return;
			_audioSource.Stop ();
		
			_audioSource = GetRandomGameAudioSource();
			_playbackVolume = gameVolume;
			
			StartMusic ();
		}, 0.5f, this);
    }

    private void StartMusic()
    {
        // While music is disabled, the source is still swapped but its volume and position are not
        // touched and nothing plays.
        if (_isMusicEnabled)
        {
            _audioSource.volume = _playbackVolume;
            _audioSource.time = 0f;
            
            PlayMusic ();
		}
    }
    public void StopAndResetMusic ()
    {
        // Stopping only happens while music is enabled. Clearing the mode flags always happens,
        // and it also cancels any start still waiting out its 0.5 s delay.
        if (_isMusicEnabled)
        {
			_audioSource.Stop ();
			_audioSource.time = 0.0f;
        }
		
		_isPlayingMenuMusic = false;
        _isPlayingTutorialMusic = false;
		_isPlayingGameMusic = false;
    }

    public bool IsPlayingTutorialMusic ()
    {
        return _isPlayingTutorialMusic;
    }
	public bool IsPlayingMenuMusic()
	{
		return _isPlayingMenuMusic;
	}
    #endregion
    //-----------------------------------------------------------------------------------
    // Sound Cleanup
    //-----------------------------------------------------------------------------------
    #region Sound Cleanup

    void OnDestroy ()
    {
        // Stop all coroutines so that we don't get any run time errors
        // if a coroutine running at the time, turns off the audioSource.volume when it is null
        StopAllCoroutines();	
        _current = null;
    }

    #endregion
    //-----------------------------------------------------------------------------------
    // Adjust Music
    //-----------------------------------------------------------------------------------
    #region Adjust Music

    public void FadeVolume(float newVolume, float duration)
    {
        if (!_fadingMusic)
        {
            _fadingMusic = true;
            StartCoroutine(FadeVolumeCR(newVolume, duration));
        }
    }

    public void FadePitch(float newPitch, float duration)
    {
        if (!_fadingPitch)
        {
            _fadingPitch = true;
            StartCoroutine(FadePitchCR(newPitch, duration));
        }
    }
	
	IEnumerator FadePitchCR(float newPitch, float duration)
	{
		float startPitch = _audioSource.pitch;
		float endPitch = newPitch;
		
		float startTime = Time.time;
		float endTime = Time.time + duration;
		
		float t = 0.0f;
		// Steps every 0.1 s with t = elapsed / duration. For pitch 1 to 2 over 1 s, a step at 0.5
		// s sets 1.5. Mathf.Lerp clamps t, and the final assignment lands exactly on the target. A
		// zero duration skips the loop, so no division by zero occurs.
		while(Time.time < endTime)
		{
			float passedTime = Time.time - startTime;
			t = passedTime / duration;
			
			_audioSource.pitch = Mathf.Lerp(startPitch, endPitch, t);		
			yield return new WaitForSeconds(0.1f);
		}
		
		_audioSource.pitch = endPitch;
		_fadingPitch = false;
		
        yield return null;
	}
	
    IEnumerator FadeVolumeCR(float newVolume, float duration)
	{
		// The source is read at each step, so a music switch during the fade moves the remaining
		// steps onto the new source, still lerping from the old start volume.
		float startVolume = _audioSource.volume;
		float endVolume = newVolume;
		
		float startTime = Time.time;
		float endTime = Time.time + duration;
		
		float t = 0.0f;
		while(Time.time < endTime)
		{
			float passedTime = Time.time - startTime;
			t = passedTime / duration;
			
			_audioSource.volume = Mathf.Lerp(startVolume, endVolume, t);		
			yield return new WaitForSeconds(0.1f);
		}
		
		_audioSource.volume = endVolume;
		_fadingMusic = false;
		
        yield return null;
	}
    #endregion
    //-----------------------------------------------------------------------------------
    // Sound Helpers
    //-----------------------------------------------------------------------------------
    #region Sound Helper

    private void PlayMusic ()
    {
        _audioSource.Play ();
    }
		
    public void DisableMusic ()
    {
        if (_isMusicEnabled)
        {
            _isMusicEnabled = false;
            // Pause keeps the playback position, so EnableMusic(true) resumes from where it
            // stopped.
            _audioSource.Pause ();
            PlayerPrefs.SetInt("MusicEnabled", 0);
        }
    }
		
    public void EnableMusic (bool startPlaying)
    {
        if (!_isMusicEnabled)
        {
            _isMusicEnabled = true;
			if (startPlaying == true) {
           		// Plays the current source with its existing volume and time. Without
           		// startPlaying, music waits for the next Start…Music call.
           		_audioSource.Play ();
			}
            PlayerPrefs.SetInt("MusicEnabled", 1);
        }
    }

    public bool IsMusicEnabled
    {
        get
        {
            return _isMusicEnabled;
        }
    }
    #endregion


}
