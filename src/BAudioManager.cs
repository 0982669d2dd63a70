/*
 * Plays sound effects, looping music and ambience through AudioSources it creates as children of a
 * single manager object, each tagged with a BAudioType so that muting can work by category.
 * CreateAndPlayAudio is the core: PlayMusic and PlayAmbience call it the first time, then keep the
 * returned source in a field and reuse it. The static mute flags outlive any manager, and
 * setAudioToCurrentMute pushes them onto every AudioSource in the scene. One-shot sources destroy
 * themselves after their clip and delay. Music is removed through fadeOutThenDestroy, which also
 * clears the stored slot.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton available for controlling audio.
/// </summary>
public class BAudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake or by the lazy getter, and cleared only by the owning instance in
    /// OnDestroy.
    /// </summary>
    private static BAudioManager instance;
    public static BAudioManager Instance
    {
        get
        {
            // Creates a manager on first access when none has registered itself in Awake.
            if (instance == null)
                instance = SingletonScriptGenerator.Create<BAudioManager>();
            return instance;
        }
    }
    /// <summary>
    /// Static so the mute choices outlive any one manager; ToggleMuteSound flips them and saves
    /// them.
    /// </summary>
    public static bool MusicMuted;
    public static bool SfxMuted;
    /// <summary>
    /// Volume from the last PlayMusic call; AdjustMusicVolume fades sources without changing it.
    /// </summary>
    public float CurrentMusicDefaultVolume { get; private set; }

    /// <summary>
    /// Number of music slots in musicSources, so a channel index passed to the music methods must
    /// be 0 or 1.
    /// </summary>
    private const int maxMusicChannels = 2;

    private AudioSource currentSongIntroSource;
    private AudioSource currentAmbienceSource;
    private List<AudioSource> musicSources = new List<AudioSource>();
    private bool instanceOwner = false;

    void Awake()
    {
        // Slots start as null so the music methods can index a channel directly and test for null
        // to choose between creating and reusing a source.
        for (int i = 0; i < maxMusicChannels; ++i)
            musicSources.Add(null);

        // A duplicate removes its own component and leaves instanceOwner false, so its OnDestroy
        // does not clear the registered instance.
        if (instance == null)
        {
            instance = this;
            instanceOwner = true;
        }
        else if (instance != this)
            Destroy(this);
    }

	void Start()
	{
		// Applies the saved mute state to sources that already exist in the scene.
		setAudioToCurrentMute(AudioType.Music, MusicMuted);
		setAudioToCurrentMute(AudioType.Sfx, SfxMuted);
	}

    void OnDestroy()
    {
        if (instanceOwner)
            instance = null;
    }

    private void setAudioToCurrentMute(AudioType _type, bool _muted)
    {
        // Searches every active AudioSource in the scene, not just this manager's children, so
        // each one must carry a BAudioType to be sorted by category.
        var audios = FindObjectsOfType(typeof(AudioSource));
        foreach (AudioSource _as in audios )
        {
            if (_as.GetComponent<BAudioType>().Type == _type)
                _as.mute = _muted;
        }
    }

    void setup3DSound(AudioSource _source)
    {
        // Full 3D with linear rolloff, so the volume falls to zero at 30 units from the listener.
        _source.spatialBlend = 1f;
        _source.rolloffMode = AudioRolloffMode.Linear;
        _source.maxDistance = 30f;
    }

    #region SFX
    public AudioSource CreateAndPlayAudio(AudioClip _clip, bool _loop = false, float _volume = 1f, float _pitch = 1f, bool _3DSound = false, GameObject _3DTarget = null, AudioType _type = AudioType.Sfx, double _delay = 0)
    {
        // Each sound gets its own child object, so destroying it leaves other sounds untouched.
        GameObject go = new GameObject(_type + " Audio Object");
        go.transform.parent = gameObject.transform;

        var type = go.AddComponent<BAudioType>();
        type.Type = _type;
        
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = _clip;
        source.volume = _volume;
        source.pitch = _pitch;

        // The sound is only placed at the target's position at creation and does not follow it;
        // without a target it plays as 2D.
        if (_3DSound)
        {
            //We do not have anything dependent on why we're using 3D audio yet, and we're not going to worry about that idea until it's time.
            if (_3DTarget != null)
            {
                setup3DSound(source);
                go.transform.position = _3DTarget.transform.position;
            }
            else Debug.LogWarning("You must provide a parenting Target for 3D Sounds");
        }

		// && binds tighter than ||, so the source is muted only when the flag for its own type is
		// set.
		if (SfxMuted && type.Type == AudioType.Sfx || MusicMuted && type.Type == AudioType.Music)
			source.mute = true;

        // One-shot sources schedule their removal after clip length plus delay; looping ones stay
        // until they are stopped.
        if (!_loop)
            StartCoroutine(waitForSFXEndThenDestroy(source, (float)_delay));
        else
            source.loop = true;

        // Scheduled on the DSP clock _delay seconds from now; PlayMusic uses this to start a loop
        // partway through its intro.
        source.PlayScheduled(AudioSettings.dspTime + _delay);

        return source;
    }

	public AudioSource CreateAndPlayAudio(AudioClip[] _clips, bool _loop = false, float _volume = 1f, float _pitch = 1f, bool _3DSound = false, GameObject _3DTarget = null, AudioType _type = AudioType.Sfx, double _delay = 0)
	{
		// Picks one clip uniformly at random; integer Random.Range excludes the max, so 3 clips
		// give index 0–2. An empty array creates nothing.
		if (_clips.Length > 0)
			return CreateAndPlayAudio(_clips[Random.Range(0, _clips.Length)], _loop, _volume, _pitch, _3DSound, _3DTarget, _type, _delay);

		return null;
	}
	#endregion

    #region Music
    public AudioSource PlayMusic(AudioClip _song, AudioClip _songIntro, float _introPercentToStartLoop, float _volume = 1f, int _channel = 0)
    {
        double timeToStart = 0;

        if (_songIntro != null)
        {
            if (currentSongIntroSource == null)
            {
                currentSongIntroSource = CreateAndPlayAudio(_songIntro, false, _volume, 1f, false, null, AudioType.Music);
            }
            else
            {
                currentSongIntroSource.clip = _songIntro;
                currentSongIntroSource.volume = _volume;
                currentSongIntroSource.PlayScheduled(AudioSettings.dspTime);
            }

            // Loop start offset, for example an 8 s intro at 0.75 makes the loop begin 6 s in,
            // overlapping the intro's last 2 s.
            timeToStart = _songIntro.length * _introPercentToStartLoop;
        }

        // An existing channel source is reused, keeping its loop and mute settings, and is
        // rescheduled with the same offset.
        if (musicSources[_channel] == null)
        {
            musicSources[_channel] = CreateAndPlayAudio(_song, true, _volume, 1f, false, null, AudioType.Music, timeToStart);
        }
        else
        {
            musicSources[_channel].clip = _song;
            musicSources[_channel].volume = _volume;
            musicSources[_channel].PlayScheduled(AudioSettings.dspTime + timeToStart);
        }

        CurrentMusicDefaultVolume = _volume;
        
        return musicSources[_channel];
    }

	/// <summary>
	/// When _intro is true, the channel is ignored.
	/// </summary>
	public AudioSource GetSongSource(bool _intro, int _channel)
	{
		if (_intro)
			return currentSongIntroSource;

		return musicSources[_channel];
	}

    public void AdjustMusicVolume(float _volume, float _fadeTime, int _channel = 0)
    {
        // SetUpdate(true) runs the tween on unscaled time, so fades still progress while
        // Time.timeScale is 0. The intro source is faded whatever the channel.
        if (musicSources[_channel] != null)
            musicSources[_channel].DOFade(_volume, _fadeTime).SetUpdate(true);

        if (currentSongIntroSource != null)
            currentSongIntroSource.DOFade(_volume, _fadeTime).SetUpdate(true);
    }

	/// <summary>
	/// Any type other than Music toggles the Sfx flag.
	/// </summary>
	public void ToggleMuteSound(AudioType _type)
	{
		bool toggle;

		switch (_type)
		{
			case AudioType.Music:
				toggle = MusicMuted = !MusicMuted;
				break;
			default:
				toggle = SfxMuted = !SfxMuted;
				break;
		}

		setAudioToCurrentMute(_type, toggle);
        SaveLoadManager.Save();
	}

	/// <summary>
	/// Unmuting restores the player's saved choices instead of unmuting everything.
	/// </summary>
	public void ForceMuteForAds(bool _mute)
	{
		if (_mute)
		{
			setAudioToCurrentMute(AudioType.Music, true);
			setAudioToCurrentMute(AudioType.Sfx, true);
		}
		else
		{
			setAudioToCurrentMute(AudioType.Music, MusicMuted);
			setAudioToCurrentMute(AudioType.Sfx, SfxMuted);
		}
	}

    public void TogglePauseMusic(bool _pause, int _channel = 0)
    {
        if (musicSources[_channel] != null)
        {
            if (_pause)
                musicSources[_channel].Pause();
            else
                musicSources[_channel].UnPause();
        }
    }

	/// <summary>
	/// After the fade the slot is cleared, so the next PlayMusic on this channel builds a fresh
	/// source.
	/// </summary>
	public void StopMusic(float _fadeTime = 1f, int _channel = 0)
	{
		if (musicSources[_channel] != null)
            StartCoroutine(fadeOutThenDestroy(musicSources[_channel], _fadeTime, _channel));
	}

	public void StopIntroMusic(float _fadeTime = 1f)
	{
		if (currentSongIntroSource != null)
            StartCoroutine(fadeOutThenDestroy(currentSongIntroSource, _fadeTime, 0, true));
	}
	#endregion

	#region Ambience
	public AudioSource PlayAmbience(AudioClip _amb, float _volume = 1f)
	{
		if (currentAmbienceSource == null)
		{
			// Uses the Sfx type by default, so ambience follows the effects mute.
			currentAmbienceSource = CreateAndPlayAudio(_amb, true);
		}
		else
		{
			currentAmbienceSource.clip = _amb;
			currentAmbienceSource.Play();
		}

		currentAmbienceSource.volume = _volume;

		return currentAmbienceSource;
	}

	public void StopAmbience()
	{
		// A destroyed source compares equal to null in Unity, so the next PlayAmbience creates a
		// new one.
		if (currentAmbienceSource != null)
			Destroy(currentAmbienceSource.gameObject);
	}
    #endregion

    IEnumerator waitForSFXEndThenDestroy(AudioSource _as, float _delay)
    {
        // Real-time wait, so sounds started during a pause are still removed; the null check
        // covers sources destroyed some other way.
        yield return new WaitForSecondsRealtime(_as.clip.length + _delay);

        if (_as != null)
            Destroy(_as.gameObject);
    }

    IEnumerator fadeOutThenDestroy(AudioSource _as, float _fadeTime, int _channel = 0, bool _isIntro = false)
    {
        if (_as == null) yield break;

        if (_fadeTime > 0f)
        {
            _as.DOFade(0f, _fadeTime).SetUpdate(true);
            yield return new WaitForSecondsRealtime(_fadeTime);
        }

        // Checked again because the source may be destroyed during the fade.
        if (_as == null) yield break;

        Destroy(_as.gameObject);

        // Clearing the stored reference lets the next PlayMusic or intro call create a new source.
        if (_isIntro)
            currentSongIntroSource = null;
        else
            musicSources[_channel] = null;
    }
}
