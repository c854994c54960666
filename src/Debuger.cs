/*
 * Routes tagged log messages either to a settable callback or to the Unity console, with one
 * global switch that silences everything. Every public method funnels into one of two builders.
 * The format path runs string.Format on its arguments, and the params path joins string parts into
 * bracketed segments. Both put the module name in brackets first, then choose the output by
 * LogType. DebugLogEnum supplies the module tag strings.
 */
using System;
using UnityEngine;

/// <summary>
/// All debug rewrited
/// </summary>

public static class Debuger
{
    ///direct show True or False on console
    public static bool enable = true;

    /// <summary>
    /// When this is non-null, every message that passes the enable check goes only here and the
    /// Unity console is skipped; LogOutput hooks in here in release mode.
    /// </summary>
    public static Action<LogType, string> LogCallback = null;

    /// <summary>
    /// format your log to easy to distinguish log Module
    /// </summary>
    /// <param name="type">LOG type</param>
    /// <param name="module">LOG Module</param>
    /// <param name="format">format log can use {index} to format the log </param>
    /// <param name="args">just array of string</param>
    private static void LogFormat(LogType type, string module, string format, params object[] args)
    {
        if (!enable) return;

        // A placeholder such as {2} with only two args makes string.Format throw FormatException
        // before anything is logged.
        string log = "[" + module + "] " + string.Format(format, args);

        if (LogCallback != null)
        {
            LogCallback(type, log);
            return;
        }

        switch (type)
        {
            case LogType.Log:
                Debug.Log(log);
                break;
            case LogType.Warning:
                Debug.LogWarning(log);
                break;
            case LogType.Error:
                Debug.LogError(log);
                break;
            // Assert and Exception types are dropped when no callback is set.
            default:
                break;
        }

    }

    public static void LogParams(LogType type, string module, params string[] log)
    {
        if (!enable) return;
        // An empty array would make log[log.Length - 1] index -1, so this reports the mistake
        // straight to the Unity console, bypassing LogCallback.
        if (log.Length == 0)
        {
            Debug.LogError("[" + module + "] Log length can't be 0.");
            return;
        }

        // All parts but the last are bracketed: module Game with parts Foundations, LogOutput and
        // start to write. gives [Game] [Foundations] [LogOutput] start to write.
        string message = "[" + module + "] ";
        for (int i = 0; i < log.Length - 1; i++)
        {
            message += "[" + log[i] + "] ";
        }
        message += log[log.Length - 1];

        if (LogCallback != null)
        {
            LogCallback(type, message);
            return;
        }

        switch (type)
        {
            case LogType.Log:
                Debug.Log(message);
                break;
            case LogType.Warning:
                Debug.LogWarning(message);
                break;
            case LogType.Error:
                Debug.LogError(message);
                break;
            default:
                break;
        }
    }

    #region 格式化日志


    public static void LogFormat(string module, string format, params object[] args)
    {
        LogFormat(LogType.Log, module, format, args);
    }

    public static void Log(string module, params string[] log)
    {
        LogParams(LogType.Log, module, log);
    }

    public static void WarningFormat(string module, string format, params object[] args)
    {
        LogFormat(LogType.Warning, module, format, args);
    }

    public static void Warning(string module, params string[] log)
    {
        LogParams(LogType.Warning, module, log);
    }

    public static void ErrorFormat(string module, string format, params object[] args)
    {
        LogFormat(LogType.Error, module, format, args);
    }

    public static void Error(string module, params string[] log)
    {
        LogParams(LogType.Error, module, log);
    }

    /// <summary>
    /// Same as ErrorFormat; this and LogWarning take format arguments, unlike Error and Warning.
    /// </summary>
    public static void LogError(string module, string format, params object[] log)
    {
        LogFormat(LogType.Error, module, format, log);
    }

    public static void LogWarning(string module, string format, params object[] log)
    {
        LogFormat(LogType.Warning, module, format, log);
    }
    #endregion
}

public class DebugLogEnum
{
    //LogDetails
    public static string GAMESERVICE = "Game";
    public static string GATESERVICE = "GATE";

    public static string VIDEOPORT = "Video-Port";
    public static string CONTROLPORT = "Control-Port";
    public static string RCPORT = "RC-Port";
    public static string NDI = "NDI";
    public static string BLINK = "BLINK";
}
