/*
 * Has a native capture plugin draw video directly into a GPU texture shown on a RawImage. Start
 * creates a 1920x1080 RGBA texture cleared to transparent white and hands its native pointer to
 * the plugin. Every frame, a render-thread event is issued for the plugin to refresh the texture.
 * OnDestroy stops capture and unloads the plugin.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.UI;

public class VideoPanelOptimized : MonoBehaviour
{
    public RawImage img;
    [DllImport("VideoCapture", EntryPoint = "SetTextureFromUnity")]
    private static extern void SetTextureFromUnity(System.IntPtr texture);

    [DllImport("VideoCapture", EntryPoint = "GetRenderEventFunc")]
    private static extern System.IntPtr GetRenderEventFunc();

    [DllImport("VideoCapture", EntryPoint = "StopCapture")]
    public static extern void StopCapture();//停止捕抓数据

    [DllImport("VideoCapture", EntryPoint = "UnityPluginUnload")]
    public static extern void UnityPluginUnload();//卸载插件

    Texture2D tex;

    void Start()
    {
        tex = new Texture2D(1920, 1080, TextureFormat.RGBA32, false);

        Color bg = new Color32(255, 255, 255, 0);
        for (var i = 0; i < tex.width; i++)
            for (var j = 0; j < tex.height; j++)
                tex.SetPixel(i, j, bg);

        // Pass texture pointer to the plugin
        CreateTextureAndPassToPlugin();
    }

    private void CreateTextureAndPassToPlugin()
    {
        tex.filterMode = FilterMode.Bilinear;
        // Apply uploads the cleared pixels, so the GPU texture holds them before its native
        // pointer is handed over.
        tex.Apply();

        img.texture = tex;
        // Gives the plugin the GPU texture handle it writes frames into.
        SetTextureFromUnity(tex.GetNativeTexturePtr());
    }

    void OnDestroy()
    {
        tex = null;
        // Capture is stopped before the plugin is unloaded.
        StopCapture();
        UnityPluginUnload();
    }

    void Update()
    {
        // Runs the plugin's render callback on the render thread with event id 1 once per frame.
        GL.IssuePluginEvent(GetRenderEventFunc(), 1);
    }
}
