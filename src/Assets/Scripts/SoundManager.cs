/*
 * Plays named sound effects through a pool of reusable AudioSources, with one persistent instance
 * reached through static wrappers. Awake keeps a single instance and copies the inspector's key
 * and clip pairs into the shared SoundStorage.sounds dictionary. Init builds the pool, either from
 * Start or lazily on the first play. PlaySound borrows a source, plays it and returns it to the
 * pool after the clip ends, while PlaySoundDontFree leaves that return to the caller through
 * FreeSound. Volume and the disabled flag gate every play, and SetEnabled also drives GameMusic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

    public AudioClip music;
    public AudioSource audioSourcePrefab;
    public AudioSource lastAudioSource;
    /// <summary>
    /// Any value at or below zero blocks playback, and _SetVolume keeps disabled in step with it.
    /// </summary>
    public float volume;
    public bool disabled;

    //Sound names and AudioClips.
    public SoundStorage[] soundStorages;

    PoolWithPrefab<AudioSource> audioSources;

    /// <summary>
    /// The static wrappers all go through this instance, so one SoundManager must have woken before
    /// they are called.
    /// </summary>
    private static SoundManager instance;

    void Awake() {

        // A second copy, such as one loaded again with a scene, destroys itself so the persistent
        // instance keeps its pool.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        if (Application.isPlaying) {
            for (int i = 0; i < soundStorages.Length; i++) {
                // Keys already present are skipped, so when a key is repeated the first clip
                // registered wins.
                if (!SoundStorage.sounds.ContainsKey(soundStorages[i].key)) {
                    SoundStorage.sounds.Add(soundStorages[i].key, soundStorages[i].sound);
                }
            }
        }
    }

    void Start() {
        Init();
        SetEnabled(PlayerInfo.SoundEnabled);
    }

    public void Init() {
        // The null check lets Start and the lazy calls in the play methods share a single pool.
        if (audioSources != null) {
            return;
        }
        audioSources = new PoolWithPrefab<AudioSource>(20, 20);

        audioSources.SetParent(transform);
        audioSources.SetPrefab(audioSourcePrefab);
        audioSources.SetDontDestroyOnLoad(true);
        audioSources.Fill();
    }

    void Update() {
    }

    public static void PlaySound(string key, float pitch, float delay) {
        instance.StartCoroutine(instance._PlaySound(key, pitch, delay));
    }
    public static void PlaySound(string key, float pitch) {
        instance.StartCoroutine(instance._PlaySound(key, pitch, 0));
    }
    public static void PlaySound(string key) {
        instance.StartCoroutine(instance._PlaySound(key, 1, 0));
    }

    public IEnumerator _PlaySound(string key, float pitch, float delay) {

        if (key == null || disabled || volume <= 0) {
            yield break;
        }
        if (!SoundStorage.sounds.ContainsKey(key)) {
            Debug.LogWarning("Tried to play inexistent sound: " + key);
            yield break;
        }

        if (audioSources == null) {
            Init();
        }

        AudioSource src = audioSources.Obtain();
        src.clip = SoundStorage.sounds[key];
        src.pitch = pitch;
        // Play's argument counts samples at a 44100 Hz reference rate, so a 0.5 s delay becomes
        // 22050.
        src.Play((ulong)(delay * 44100));

        // Recorded so callers can reach the most recent source through LastAudioSource.
        lastAudioSource = src;

        // Waits out the delay plus the clip length scaled by pitch: a 2 s clip at pitch 2 after a
        // 0.5 s delay is freed after 1.5 s.
        yield return new WaitForSeconds(src.clip.length / pitch + delay);
        audioSources.Free(src);

        if (lastAudioSource == src) { //To prevent disabled sources.
            lastAudioSource = null;
        }
    }

    //SoundManager doesn't collect the source as it has to be collected manually.
    public static void PlaySoundDontFree(string key, float pitch, float delay) {
        instance._PlaySoundDontFree(key, pitch, delay);
    }
    public static void PlaySoundDontFree(string key, float pitch) {
        instance._PlaySoundDontFree(key, pitch, 0f);
    }
    public static void PlaySoundDontFree(string key) {
        instance._PlaySoundDontFree(key, 1, 0f);
    }

    /// <summary>
    /// Same checks and setup as _PlaySound but without the timed return, so the source stays taken
    /// until FreeSound is called with it.
    /// </summary>
    public void _PlaySoundDontFree(string key, float pitch, float delay) {
        if (key == null || disabled || volume <= 0) {
            return;
        }
        if (!SoundStorage.sounds.ContainsKey(key)) {
            Debug.LogWarning("Tried to play inexistent sound: " + key);
            return;
        }
        if (audioSources == null) {
            Init();
        }
        AudioSource src = audioSources.Obtain();
        src.clip = SoundStorage.sounds[key];
        src.pitch = pitch;
        src.Play((ulong)(delay * 44100));

        lastAudioSource = src;
    }

    public static void FreeSound(AudioSource src) {
        instance._FreeSound(src);
    }

    public void _FreeSound(AudioSource src) {
        audioSources.Free(src);
        if (lastAudioSource == src) { //To prevent disabled sources.
            lastAudioSource = null;
        }
    }

    public static void PlayClickSound() {
        // The float overload of Random.Range picks a pitch between 1 and 1.1, so repeated clicks
        // sound slightly different.
        PlaySound("click", Random.Range(1f, 1.1f));
    }

    public static void ToggleSound() {
        // Flips the flag, then sets volume to 0 or 1; _SetVolume recomputes disabled from that
        // volume, so the two agree afterwards.
        instance.disabled = !instance.disabled;
        SetVolume(instance.disabled ? 0 : 1);
    }

    public static void SetVolume(float val) {
        if (instance != null) {
            instance._SetVolume(val);
        }
    }
    public void _SetVolume(float val) {
        volume = val;
        if (val <= 0) {
            disabled = true;
        } else {
            disabled = false;
        }
    }

    public static bool Disabled {
        get {
            return instance.disabled;
        }
    }

    public static AudioSource LastAudioSource {
        get {
            return instance.lastAudioSource;
        }
    }

    /// <summary>
    /// Applies one on/off choice to both effects and music; Start calls it with the saved
    /// PlayerInfo setting.
    /// </summary>
    public static void SetEnabled(bool val) {
        if (val) {
            SetVolume(1);
            GameMusic.SetVolume(1);
        } else {
            SetVolume(0);
            GameMusic.SetVolume(0);
        }
    }
}
