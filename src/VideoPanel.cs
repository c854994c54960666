/*
 * Streams the first webcam whose name contains "capture" (ignoring case) into a RawImage. It
 * mirrors the playing state into ClientDataManager.oldVideoIsPlaying. Awake publishes the
 * component as a static Instance, so the last one awakened wins. Pause and Continue only gate
 * whether Update reassigns the camera texture. StopCapture stops the camera and restores the
 * image's original texture.
 */
using UnityEngine.UI;
using UnityEngine;

public class VideoPanel : MonoBehaviour
{
    public RawImage rawImage;
    private Texture saveTexture = null;
    WebCamTexture webTexture = null;
    private bool bPlaying = false;
    private bool bContinue = false;

    private INotifier notifier = null;
    private static VideoPanel m_instance;

    public bool IsPlaying
    {
        get
        {
             return bPlaying;
        }
    }

    public static VideoPanel Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
    }

    // Use this for initialization
    void Start()
    {
        bPlaying = false;
        ClientDataManager.Instance.oldVideoIsPlaying = false;
        // Remembers the image's starting texture so StopCapture can put it back.
        saveTexture = rawImage.mainTexture;

        WebCamDevice[] webCamDevices = WebCamTexture.devices;

        if (webCamDevices != null && webCamDevices.Length > 0)
        {
            for (int i = 0; i < webCamDevices.Length; ++i)
            {
                // Only the first matching device is opened. With no match, nothing plays and
                // bPlaying stays false.
                if (webCamDevices[i].name.ToLower().Contains("capture"))
                {
                    StartCapture(webCamDevices[i].name);
                    break;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (webTexture != null && webTexture.isPlaying)
        {
            webTexture.Stop();
        }
    }

    public void Pause()
    {
        bContinue = false;
    }

    public void Continue()
    {
        bContinue = true;
    }

    void Update()
    {
        // Pause does not stop the camera. It only stops this per-frame reassignment of the
        // texture.
        if (bPlaying && bContinue)
        {
            rawImage.texture = webTexture;
        }
    }

    public void StartCapture(string deviceName)
    {
        // Requests 1920x1080 at 60 fps. The device may deliver a different resolution or rate.
        webTexture = new WebCamTexture(deviceName, 1920, 1080,60);
        webTexture.Play();
        bPlaying = true;
        ClientDataManager.Instance.oldVideoIsPlaying = true;
        bContinue = true;
    }

    public void StopCapture()
    {
        if (webTexture != null && webTexture.isPlaying)
        {
            webTexture.Stop();
        }
        // Restoring saveTexture swaps the camera texture out of the image even when no capture was
        // running.
        rawImage.texture = saveTexture;
        bPlaying = false;
        ClientDataManager.Instance.oldVideoIsPlaying = false;
        bContinue = false;
    }
}
