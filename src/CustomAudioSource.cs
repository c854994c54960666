/*
 * 播放声音：把片段、音量（按设置里的音效音量缩放）、音调、循环设置到 AudioSource 上播放，有发声体时移到它的位置，播放结束后回调。
 */
using System.Collections;
using UnityEngine;

public class CustomAudioSource : MonoBehaviour
{
    /// <summary>
    /// Applies the settings, then starts playback. Volume is scaled by DataManager.currentVolume
    /// out of 100; for example, volume 0.8 at setting 50 plays at 0.4.
    /// </summary>
    public void Play(AudioSource source, AudioClip clip, Transform emitter, float volume, float pitch, bool loop, AudioPlayEnd callback)
    {
        if (emitter != null)
        {
            transform.position = emitter.position;
        }
        source.clip = clip;
        source.volume = volume * DataManager.Instance.currentVolume / 100f;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();
        if (callback != null)
        {
            // The callback runs through a coroutine on this MonoBehaviour, so it is dropped if
            // this object is disabled or destroyed first. With loop true, isPlaying stays true and
            // the callback waits until the source is stopped.
            StartCoroutine(WaitPlayEnd(source, callback));
        }
    }

    private IEnumerator WaitPlayEnd(AudioSource source, AudioPlayEnd callback)
    {
        // Checked once per frame until the source stops playing.
        yield return new WaitWhile(() => source.isPlaying);
        callback();
    }
}
