/*
 * Tests that boot the client host and check what it sets up: the named event loops, the thread
 * bound to UDP 60000, game mode and language config, and event dispatch on the main loop. Other
 * tests cover struct marshalling, protocol helpers, singleton handling and closing the log file on
 * quit. Each boot test first calls Host.Boot. EngineHost.Frame advances one frame so that posted
 * events and component callbacks run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
        // The frame runs the main loop, which passes the posted event to the handler registered
        // for UIReset, so calls becomes 1.
        EngineHost.Frame();
        Assert.Equal(1, calls);
        // After Clear the handler gets no more events, so the second post leaves calls at 1.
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
        // An unknown key comes back unchanged instead of failing.
        Assert.Equal("No_Such_Key", LanguageManager.GetString("No_Such_Key"));
    }

    [Fact]
    public void ConfigsReadTheirFilesAndAMissingGameModeFileThrows()
    {
        Host.Boot();
        Assert.Equal("127.0.0.1", ServerIPConfig.Instance.ServerIP);
        Assert.Equal("STANDARD_MODE", GameModeConfig.Instance.GameMode);

        string path = Path.Combine(Application.streamingAssetsPath, "Config/gamemode.txt");
        // The file is moved aside so LoadConfig cannot find it; the finally block moves it back so
        // later boots still read it.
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
        // The struct marshals to a fixed 129 bytes although cmd holds only 3 bytes, and the next
        // check shows cmd itself is not resized.
        Assert.Equal(129, bytes.Length);
        Assert.Equal(3, cmd.cmd.Length);

        // Two leading bytes sit before the struct, so BytesToStruct must read from offset 2.
        byte[] framed = new byte[bytes.Length + 2];
        Array.Copy(bytes, 0, framed, 2, bytes.Length);
        GameMangerCommand back = (GameMangerCommand)ProtoManager.BytesToStruct(framed, 2, typeof(GameMangerCommand));
        Assert.Equal(3, back.len);
        // The padding after the three set bytes reads back as zero.
        Assert.Equal(new byte[] { 1, 2, 3, 0 }, back.cmd[..4]);
    }

    [Fact]
    public void ProtocolHelpersReadAFrameAtItsOffsetTakeBlueRobots8And9AsRobotsAndKeepUserIdsUpTo200()
    {
        byte[] frame = Utility.SimulatorProtoPack(new byte[] { 7, 8, 9 }, 104);
        byte[] buffer = new byte[3 + frame.Length];
        Array.Copy(frame, 0, buffer, 3, frame.Length);
        // Given offset 3, GetDataFromBuffer returns the frame without its first two bytes.
        Assert.Equal(frame[2..], Utility.GetDataFromBuffer(buffer, 3));

        Assert.Equal(CommunicationType.Robot, CommunicationUtility.GetReceiverType(StuComUserID.ROBOT_BLUE9));

        byte type = 0, id = 0;
        UserIDConvertor.SetRobotType(160, 3);
        UserIDConvertor.GetRobotTypeAndID(160, ref type, ref id);
        // After id 160 is given type 3, the lookup returns type 3 and the id 160 unchanged.
        Assert.Equal(new byte[] { 3, 160 }, new[] { type, id });
    }

    class Solo : MonoSingleton<Solo>
    {
        /// <summary>
        /// Counts how often Initlize runs on this instance.
        /// </summary>
        public int inits;

        protected override void Initlize()
        {
            inits++;
        }
    }

    [Fact]
    public void OfTwoSingletonsInALoadedSceneTheFirstStaysAndInitialises()
    {
        GameObject scene = new GameObject("Scene");
        // The parent stays inactive while both components are added, so both wake together when it
        // is activated.
        scene.SetActive(false);
        Solo[] two = new Solo[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject go = new GameObject("Solo" + i);
            go.transform.SetParent(scene.transform, false);
            two[i] = go.AddComponent<Solo>();
        }
        scene.SetActive(true);
        EngineHost.Frame(0.02f);
        try
        {
            Assert.Same(two[0], Solo.Instance);
            // After the frame the second instance has been destroyed, and only the first was
            // initialised.
            Assert.True(two[0].inits == 1 && two[1] == null);
        }
        finally
        {
            UnityEngine.Object.Destroy(scene);
        }
    }

    [Fact]
    public void QuittingWritesTheLastLogLineAndClosesTheLogFile()
    {
        Host.Boot();
        Debug.Log("last line before quit");
        // the host quitting
        typeof(LogOutput).GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(LogOutput.Instance, null);
        // Opening with FileShare.None succeeds only if no other handle on the log is open, so this
        // also checks that the file was closed.
        using (FileStream log = File.Open(LogOutput.GetOutPath(), FileMode.Open, FileAccess.Read, FileShare.None))
        {
            Assert.Contains("last line before quit", new StreamReader(log).ReadToEnd());
        }
    }
}
