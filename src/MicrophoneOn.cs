/*
 * Plays the default microphone's live input through this object's AudioSource. Capture starts in
 * Start only when a recording device exists, and OnDestroy stops it under the same check.
 */
using UnityEngine;
using UnityEngine.UI;

public class MicrophoneOn : MonoBehaviour
{
    AudioSource audio;
    float timer = 0f;
    void Start()
    {

        audio = GetComponent<AudioSource>();

        // 麦克如果存在 
        if (Microphone.devices.Length > 0)
        {
            // Ends any recording already running on the default device so the Start call below
            // begins a fresh clip.
            Microphone.End(null);
            // Records into a 100-second clip at 44100 Hz with looping on, so the microphone keeps
            // overwriting the same buffer that the looping playback reads from.
            audio.clip = Microphone.Start(null, true, 100, 44100);//开始录制声音 
            audio.loop = true;
            Debuger.Log(DebugLogEnum.GAMESERVICE, "start playing... position is " + Microphone.GetPosition(null));
            audio.Play();
        }
        else
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "没有设备");
        }

    }

    void Update()
    {

    }

    void OnDestroy()
    {
        if (Microphone.devices.Length > 0)
        {
            Microphone.End(null);
            audio.Stop();
        }
    }

}
