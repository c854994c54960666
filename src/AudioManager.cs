/*
 * Plays sound clips through one lazily created GameObject that carries an AudioSource and a
 * CustomAudioSource. Every overload forwards to the same CustomAudioSource.Play call with that one
 * shared AudioSource. Clips are loaded by name from the Resources Audio folder and cached per
 * instance, and clips passed in directly join the same cache. ForceKill tears down the GameObject
 * and the static instance, so the next GetInstance starts with an empty cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    private AudioSource _AudioSource;
    private CustomAudioSource _cas;

    /// <summary>
    /// Entries are never removed, and a failed load is stored as null, so that name keeps returning
    /// null without another load attempt.
    /// </summary>
    private Dictionary<string, AudioClip> soundDicts = new Dictionary<string, AudioClip>();

    static private AudioManager Instance;

    /// <summary>
    /// Builds the singleton on the first call; later calls return the same object until ForceKill
    /// clears it.
    /// </summary>
    static public AudioManager GetInstance()
    {
        if (Instance == null)
        {
            GameObject go = new GameObject("Audios");
            Instance = go.AddComponent<AudioManager>();
            Instance._AudioSource = go.AddComponent<AudioSource>();
            Instance._cas = go.AddComponent<CustomAudioSource>();
        }
        return Instance;
    }

    /// <summary>
    /// Overloads that omit these arguments pass volume 1, pitch 1, no emitter, no loop and no
    /// callback.
    /// </summary>
    public void PlayByName(string fileName)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, null, 1, 1, false, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName");
    }

    public void PlayByName(string fileName, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, null, 1, 1, isloop, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, string.Format("PlayByName: {0 }loop:{1}", fileName, isloop));
    }

    public void PlayByName(string fileName, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, null, 1, 1, false, callback);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.callback");
    }

    public void PlayByName(string fileName, Transform emitter)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, 1, 1, false, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.emitter");
    }

    public void PlayByName(string fileName, Transform emitter, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, 1, 1, isloop, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.emitter.isloop" + isloop);
    }

    public void PlayByName(string fileName, Transform emitter, float volume, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, volume, 1, isloop, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.emitter.volume.isloop" + isloop);
    }

    public void PlayByName(string fileName, Transform emitter, bool isloop, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, 1, 1, isloop, callback);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.emitter.isloop" + isloop + ". callback");
    }

    public void PlayByName(string fileName, Transform emitter, float volume, float pitch, bool isloop)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, volume, pitch, isloop, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName.emitter.volume.pitch.isloop" + isloop);
    }

    public void PlayByName(string fileName, Transform emitter, float volume, float pitch, bool isloop, AudioPlayEnd callback)
    {
        AudioClip clip = FindClipByName(fileName);
        _cas.Play(_AudioSource, clip, emitter, volume, pitch, isloop, callback);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByName");
    }

    /// <summary>
    /// Registers the clip under its own name unless that name is already cached. A later PlayByName
    /// with that name then returns this clip without a Resources load. An existing entry, even a
    /// null one, is never replaced.
    /// </summary>
    public void PlayByClip(AudioClip clip)
    {
        if (!soundDicts.ContainsKey(clip.name))
        {
            soundDicts.Add(clip.name, clip);
        }

        _cas.Play(_AudioSource, clip, null, 1, 1, false, null);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByClip");
    }

    public void PlayByClip(AudioClip clip, AudioPlayEnd callback)
    {
        if (!soundDicts.ContainsKey(clip.name))
        {
            soundDicts.Add(clip.name, clip);
        }
        
        _cas.Play(_AudioSource, clip, null, 1, 1, false, callback);
        Debuger.Log(DebugLogEnum.GAMESERVICE, "AudioManager::Play().PlayByClip.callback");
    }


    public AudioClip FindClipByName(string fileName)
    {
        // On a miss, Resources.Load is tried once with the path Audio/ plus the name, and its
        // result is cached, null included.
        if (!soundDicts.ContainsKey(fileName))
        {
            AudioClip clip= Resources.Load("Audio/" + fileName) as AudioClip;
            soundDicts.Add(fileName, clip);
            return clip;
        }

        return soundDicts[fileName];
    }

    /// <summary>
    /// Returns the clip length in seconds; a name that fails to load gives a null clip, and reading
    /// its length throws NullReferenceException.
    /// </summary>
    public float SoundLength(string fileName)
    {
        AudioClip clip = FindClipByName(fileName);
        return clip.length;
    }

    /// <summary>
    /// Acts on the static Instance rather than on the caller. It destroys the Audios GameObject and
    /// clears the static field, so the next GetInstance creates a fresh object and an empty cache.
    /// </summary>
    public void ForceKill()
    {
        GameObject.Destroy(Instance._cas.gameObject);
        Instance._cas = null;
        AudioManager.Instance = null;
    }
}
