using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootCreatesLoopsAndThreadsAndMainLoopDispatchesToRegisteredHandlers()
    {
        Host.Boot();
        foreach (string name in new[] { "main", "rmrobotGate", "uiNet", "studentPC" })
        {
            Assert.NotNull(ThreadPool.Instance.GetEventLoop(name));
        }
        // the robot gateway thread holds UDP 60000
        Assert.True(Host.PumpUntil(() =>
        {
            try
            {
                new UdpClient(60000).Close();
                return false;
            }
            catch (SocketException)
            {
                return true;
            }
        }));
        Assert.Equal("STANDARD_MODE", ClientDataManager.Instance.gamemode);

        int calls = 0;
        Notifier notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(GlobalEvent.UIReset, new Action<ResetAllModuleEvent>(ev => calls++));
        ThreadPool.MainLoop.PostEvent(new ResetAllModuleEvent());
        EngineHost.Frame();
        Assert.Equal(1, calls);
        notifier.Clear();
        ThreadPool.MainLoop.PostEvent(new ResetAllModuleEvent());
        EngineHost.Frame();
        Assert.Equal(1, calls);
    }

    [Fact]
    public void LanguageManagerGivesTheChosenTextAndTheKeyWhenMissing()
    {
        Host.Boot();
        Assert.Equal(1, LanguageManager.LangChoiceIndex);
        Assert.Equal("红方", LanguageManager.GetString("Message_Red"));
        Assert.Equal("No_Such_Key", LanguageManager.GetString("No_Such_Key"));
    }

    [Fact]
    public void ConfigsReadTheirFilesAndAMissingGameModeFileThrows()
    {
        Host.Boot();
        Assert.Equal("127.0.0.1", ServerIPConfig.Instance.ServerIP);
        Assert.Equal("STANDARD_MODE", GameModeConfig.Instance.GameMode);

        string path = Path.Combine(Application.streamingAssetsPath, "Config/gamemode.txt");
        File.Move(path, path + ".bak");
        try
        {
            Exception e = Assert.Throws<Exception>(() => GameModeConfig.Instance.LoadConfig());
            Assert.Contains("gamemode.txt", e.Message);
        }
        finally
        {
            File.Move(path + ".bak", path);
        }
    }

    [Fact]
    public void StructToBytesPadsAShortFixedArrayAndBytesToStructReadsItBack()
    {
        GameMangerCommand cmd = new GameMangerCommand { len = 3, cmd = new byte[] { 1, 2, 3 } };
        byte[] bytes = ProtoManager.StructToBytes(cmd);
        Assert.Equal(129, bytes.Length);
        Assert.Equal(3, cmd.cmd.Length);

        byte[] framed = new byte[bytes.Length + 2];
        Array.Copy(bytes, 0, framed, 2, bytes.Length);
        GameMangerCommand back = (GameMangerCommand)ProtoManager.BytesToStruct(framed, 2, typeof(GameMangerCommand));
        Assert.Equal(3, back.len);
        Assert.Equal(new byte[] { 1, 2, 3, 0 }, back.cmd[..4]);
    }
}
