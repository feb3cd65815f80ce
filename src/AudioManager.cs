/*
 * Plays music and sound effects from a single AudioManager that persists across scene loads. The
 * first instance subscribes to sceneLoaded and picks a track from the scene name; any later
 * instance destroys itself. Clips are loaded from Resources by path. Music fades in and out
 * through the PlayFading coroutine. PlaySound uses _soundTimerQueue to stagger and cap repeats of
 * the same clip, and PlaySoundPost plays each sound after its delay. A sound can lower the music
 * until the special source finishes. PlayInCustomSource creates one child AudioSource per name,
 * keeps it in _customSources, and destroys it when it finishes or is replaced.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    public GameObject musicSourceObject;
    public GameObject soundSourceObject;
    public GameObject specialSoundSourceObject;

    private AudioSource _musicSource;
    private AudioSource _soundSource;
    private AudioSource _specialSoundSource;
    private Dictionary<string, AudioSource> _customSources;

    /// <summary>
    /// This is the default cap on queued entries with the same name. PlaySound overrides it for two
    /// names.
    /// </summary>
    private const int MAX_COL_IDENTITY_SOUNDS = 2;

    /// <summary>
    /// PlaySound adds entries and PlaySoundPost removes them, so the count per name tracks recent
    /// requests for that clip.
    /// </summary>
    private readonly List<AudioColContol> _soundTimerQueue =
        new List<AudioColContol>();
    
    public static AudioManager Instance { get; private set; }

    void Awake()
    {
        // Sources are fetched before the singleton check. Even a duplicate that is about to be
        // destroyed needs these objects assigned.
        _soundSource = soundSourceObject.GetComponent<AudioSource>();
        _specialSoundSource = specialSoundSourceObject.GetComponent<AudioSource>();
        _musicSource = musicSourceObject.GetComponent<AudioSource>();

        _customSources = new Dictionary<string, AudioSource>();
        if (!Instance)
        {
            SceneManager.sceneLoaded += PlayMusicOnLoadScene;
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// After waiting idle seconds, the volume moves every 0.1 s: down by 0.15 or up by 0.05. It
    /// stops at volumeLimit going down, or at 1 - volumeLimit going up, then runs callback. Fading
    /// up from 0 with limit 0 takes 20 steps, about 2 s. Fading down from 1 takes 7 steps: 1 -
    /// 7*0.15 = -0.05, which is clamped to 0.
    /// </summary>
    IEnumerator PlayFading(AudioSource source, bool fadingDown, float volumeLimit = 0.0f, System.Action callback = null, float idle = 0f)
    {
        yield return new WaitForSeconds(idle);
        while (fadingDown ? source.volume > volumeLimit : source.volume < 1f-volumeLimit)
        {
            yield return new WaitForSeconds(0.1f);
            source.volume += fadingDown ? -0.15f : 0.05f;
            // The clamps apply only past 1 or below 0. With a nonzero volumeLimit, such as 0.25,
            // the loop condition alone stops the fade at 0.25 or 0.75.
            if (!fadingDown && source.volume > 1f)
            {
                source.volume = 1f-volumeLimit;
            }
            else if (fadingDown && source.volume < 0f)
            {
                source.volume = volumeLimit;
            }
        }
        if(callback != null) callback();
    }

    public void PlayMusicOnLoadScene(Scene scene, LoadSceneMode mode)
    {
        PlayMusic(scene.name);
    }
    
    public void PlayMusic(string sceneName)
    {
        // This returns only when music is off and a clip is already loaded. With no clip yet, the
        // track is still loaded and muted below, so it is ready when music is turned on.
        if (!SettingsManager.IsMusicEnable() && _musicSource.clip != null) return;
        
        var track = string.Empty;

        // получаем плейлист в зависимости от текущей сцены
        switch (sceneName)
        {
            case "house":
                var oHousId = Main.Instance.player.GetHouse().id;
                // House id 2 gives "House/house_music_02".
                track = "House/house_music_0" + oHousId;
                break;
            case "Level":
                track = "Level/level_music";
                break;
            case "Instadesign":
            case "Design":
            case "Battle":
                // The integer Random.Range excludes its upper bound, so this picks track 1 or 2.
                track = "House/house_music_0" + Random.Range(1, 3);
                break;
        }

        // The first track starts at volume 0 and fades up.
        if (_musicSource.clip == null)
        {
            _musicSource.volume = 0;
            SetMusic(track);

            if (!SettingsManager.IsMusicEnable())
            {
                _musicSource.mute = true;
            }
            StartCoroutine(PlayFading(_musicSource, false));
        }
        else
        {
            // A scene name not listed above leaves track empty. The current music fades to 0 but
            // its clip stays set.
            if (track == string.Empty)
            {
                StartCoroutine(PlayFading(_musicSource, true));
            }
            else
            {
                _musicSource.volume = 0;
                SetMusic(track);
                StartCoroutine(PlayFading(_musicSource, false));
            }
        }
    }

    public void FadeUpMusic(float idle)
    {
        StartCoroutine(PlayFading(_musicSource, false, 0, null, idle));
    }
    
    private void SetMusic(string audioName)
    {
        var snd = GetAudioClip(audioName);
        if (snd != null)
        {
            _musicSource.clip = snd;
            _musicSource.Play();
        }
    }

    public void TurnOffMusic()
    {
        _musicSource.mute = true;
    }
    
    public void TurnOnMusic()
    {
        _musicSource.mute = false;
    }

    //Background music Fading while SpecialSound played
    IEnumerator FadeMusicWhileSound(AudioSource soundSource = null)
    {
        // Without an argument, the coroutine waits on the special sound source.
        if (!soundSource)
        {
            soundSource = _specialSoundSource;
        }
        // Polls every 0.15 s. When the source stops, its clip is cleared, which ends the loop, and
        // the music then fades back up.
        while (soundSource != null && soundSource.clip != null)
        {
            if (!soundSource.isPlaying)
            {
                soundSource.clip = null;
            }
            yield return new WaitForSeconds(.15f);
        }
        StartCoroutine(PlayFading(_musicSource, false));
    }

    /// <summary>
    /// Each call replaces any earlier source with the same name. A non-looped source is destroyed
    /// after idle plus the clip length; a looped one stays until ClearCustomSound is called.
    /// </summary>
    public void PlayInCustomSource(string audioName, bool isLooped = false, bool needSetFadingBackground = false, float idle = 0.05f)
    {
        var gameObjectAudio = new GameObject();
        gameObjectAudio.transform.parent = transform;
        var audioSource = gameObjectAudio.AddComponent<AudioSource>();
        audioSource.mute = !SettingsManager.IsSoundEnable();
        audioSource.playOnAwake = false;
        AudioClip _clip = GetAudioClip(audioName);
        audioSource.clip = _clip;
        // The old entry is cleared first because Dictionary.Add throws on a duplicate key.
        ClearCustomSound(audioName);
        _customSources.Add(audioName, audioSource);
            
        if (isLooped)
        {
            audioSource.loop = isLooped;
        }
        else
        {
            StartCoroutine(ClearSoundCoroutine(idle + _clip.length, audioName));
        }
        StartCoroutine(PlaySoundPost(audioName, needSetFadingBackground, idle, audioSource));
    }

    public IEnumerator ClearSoundCoroutine(float delay, string name)
    {
        // we give time for the AudioSource to play the sound
        yield return new WaitForSeconds(delay);

        // destroy the gameobject
        ClearCustomSound(name);
    }

    /// <summary>
    /// TryGetValue leaves source null for an unknown name, and Remove ignores missing keys, so
    /// clearing an unknown name does nothing.
    /// </summary>
    public void ClearCustomSound(string name)
    {
        AudioSource source;
        _customSources.TryGetValue(name, out source);
        _customSources.Remove(name);
        if (source != null)
        {
            Destroy(source.gameObject);
        }
    }

    public void PlaySound(string audioName, bool needSetFadingBackground = false, float idle = 0.05f)
    {
        if (!SettingsManager.IsSoundEnable())
        {
            return;
        }
        
        float finalIdle = idle;
        // Trace with the default limit of 2. The first call finds 0 entries and waits 0.05. The
        // second finds 1 and adds the last entry's delay, giving 0.05 + 0.05 = 0.1. A third call
        // finds 2 and is dropped. The extra delay is added only for counts 1 and 2, so the fourth
        // "crystalCount" falls back to the base idle.
        var curSoundQueueCount = _soundTimerQueue.FindAll(o => o.AudioName.Equals(audioName)).Count;
        if (curSoundQueueCount > 0 && curSoundQueueCount < 3)
        {
            finalIdle += _soundTimerQueue
                .FindLast(o => o.AudioName.Equals(audioName)).Delay;
        }
        
        int limit = MAX_COL_IDENTITY_SOUNDS;
        switch (audioName)
        {
            case "fruitShuffle":
                limit = 1;
                break;
            case "crystalCount":
                limit = 4;
                break;
        }
        
        if (curSoundQueueCount < limit)
        { 
            _soundTimerQueue.Add(new AudioColContol(finalIdle, audioName));
            StartCoroutine(PlaySoundPost(audioName, needSetFadingBackground, finalIdle));
        }
    }

    IEnumerator PlaySoundPost(string audioName, bool needSetFadingBackground = false, float idle = 0.05f, AudioSource customAudioSource = null, bool needLoop = false)
    {
        // If the clip is missing, nothing plays, but the queue entry is still removed below.
        yield return new WaitForSeconds(idle);
        
        var audioClip = GetAudioClip(audioName);
        var src = customAudioSource;
        
        if (audioClip != null)
        {
            if (needSetFadingBackground)
            {
                
                // Without a custom source, the special source is used. Music fades down to 0.25,
                // then FadeMusicWhileSound waits for this source to end before fading the music
                // up.
                if (!src)
                {
                    src = _specialSoundSource;
                }
                src.clip = audioClip;
                src.volume = 1;
                src.Play();
                
                System.Action callback = () => StartCoroutine(FadeMusicWhileSound(src)) ;
                StartCoroutine(PlayFading(_musicSource, true, 0.25f, callback));
            }
            else
            {
                if (!src)
                {
                    // PlayOneShot lets several clips overlap on the shared sound source.
                    _soundSource.PlayOneShot(audioClip);
                }
                else
                {
                    src.Play();
                }
            }
        }

        // The second wait keeps the entry queued for idle seconds after playback starts, so quick
        // repeats stay staggered. Find removes the oldest entry with this name, which is not
        // necessarily the one this call added.
        yield return new WaitForSeconds(idle);
        AudioColContol con = _soundTimerQueue.Find(o => o.AudioName.Equals(audioName));

        if (con != null)
        {
            _soundTimerQueue.Remove(con);
        }
    }
    
    /// <summary>
    /// Fades the special source to 0, then clears its clip and resets its volume to 1. Clearing the
    /// clip also ends a running FadeMusicWhileSound loop on that source.
    /// </summary>
    public void FadeSound()
    {
        System.Action callback = () =>
        {
            _specialSoundSource.clip = null;
            _specialSoundSource.volume = 1;
        };
        StartCoroutine(PlayFading(_specialSoundSource, true, 0, callback));
    }

    private AudioClip GetAudioClip(string audioName)
    {
        return Resources.Load(audioName) as AudioClip;
    }

    public void ButtonPressed(string soundName)
    {
        PlaySound(soundName, false, 0.05f);
    }

    /// <summary>
    /// Only custom sources are muted here. PlaySound checks the sound setting each time it is
    /// called instead.
    /// </summary>
    internal void TurnOffSounds()
    {
        foreach (var val in _customSources)
        {
            val.Value.mute = true;
        }
    }

    internal void TurnOnSounds()
    {
        foreach (var val in _customSources)
        {
            val.Value.mute = false;
        }
    }
}

/// <summary>
/// Pairs a sound name with the delay it was scheduled with. PlaySound reads the last delay to
/// stagger the next repeat.
/// </summary>
public class AudioColContol
{
    public AudioColContol(float d, string name)
    {
        Delay = d;
        AudioName = name;
    }
    
    public float Delay { get; private set; }
    public string AudioName { get; private set; }
}
