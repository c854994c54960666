// Plays the host for the tests: boots the first scene's GameManager once, and runs frames until a condition holds.
using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    static GameManager s_gameManager;

    public static GameManager Boot()
    {
        if (s_gameManager == null)
        {
            s_gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            EngineHost.Frame();
        }
        return s_gameManager;
    }

    // presses and releases a key, a frame each
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Frame(0.02f);
        Input.SetKey(key, false);
        EngineHost.Frame(0.02f);
    }

    // Each frame advances game time by deltaTime; 0 runs frames (events, Update) with the game clock held.
    public static bool PumpUntil(Func<bool> done, int timeoutMs = 5000, float deltaTime = 0.02f)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done())
        {
            if (sw.ElapsedMilliseconds > timeoutMs)
            {
                return false;
            }
            EngineHost.Frame(deltaTime);
            System.Threading.Thread.Sleep(5);
        }
        return true;
    }
}
