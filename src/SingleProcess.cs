/*
 * When the class is first initialized, its static instance creates a named mutex; if another
 * process already made one, a warning box appears and this process exits with code zero.
 */
using System.Runtime.InteropServices;
using System.Threading;

public class SingleProcess
{
    Mutex m_mutex;
    [DllImport("Kernel32.dll")]
    public static extern int ExitProcess(uint code);
    [DllImport("User32.dll", CharSet = CharSet.Unicode)]
    public static extern int MessageBoxW(int hwnd, string text, string title, uint uType);

    public SingleProcess()
    {
        SingleFilter();
    }

    void SingleFilter()
    {
        bool createNew;
        // createNew comes back false when a mutex with this name already exists.
        m_mutex = new Mutex(true, "RobomasterClient", out createNew);
        if (!createNew)
        {
            MessageBoxW(0, "Client Already Exist", "Warning", 0);
            ExitProcess(0);
        }
    }

    public static SingleProcess singleProcess = new SingleProcess();
}
