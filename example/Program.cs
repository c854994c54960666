// The start: does what the host does with the first scene. It creates the GameObjects that carry the start
// scripts, runs the frame loop until Ctrl-C (or FRAMES frames), then quits, which runs their OnDestroy.
using System;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("NDISourceControl").AddComponent<NDISourceControl>();
        GameObject camera = new GameObject("ClientCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Klak.Ndi.NdiSender>();
        new GameObject("ClientManager").AddComponent<ClientManager>().clientCamera = camera.GetComponent<Camera>();
        new GameObject("UILoginManager").AddComponent<UILoginManager>().clientCamera = camera;
        new GameObject("RobotInput").AddComponent<RobotInput>();

        CancellationTokenSource cts = new CancellationTokenSource();
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            cts.Cancel();
        };
        string frames = Environment.GetEnvironmentVariable("FRAMES");
        if (!string.IsNullOrEmpty(frames))
        {
            EngineHost.Run(int.Parse(frames));
            EngineHost.Quit();
        }
        else
        {
            EngineHost.Run(cts.Token);
        }
    }
}
