/*
 * Copies Unity log messages into a text file named by start time. HandleLog formats each message
 * and appends it under logLock to a shared string buffer. A background thread started in
 * OnInitialize moves that buffer to disk about every 100 ms, and OnDestroying stops the thread and
 * flushes what is left. The storage root comes from Android external storage, with fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public class LogManager : SingletonBehaviour<LogManager> {

    public string logFilePrefix = "dorteza-ar-escape";
    public string logFilePathDateFormat = "yyyy-MM-dd";
    public string logFileNameDateTimeFormat = "yyyy-MM-dd_HHmmss";
    public string logLineDateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
    [ReadOnly]
    public string fullLogFileName;
    /// <summary>
    /// Prefix written for each log type; a type missing from this map is written by its enum name
    /// instead.
    /// </summary>
    public Dictionary<LogType, string> logTypeRepresentations = new Dictionary<LogType, string> {
        { LogType.Error, "[ERROR]" },
        { LogType.Assert, "[ASSERT]" },
        { LogType.Warning, "[WARN]" },
        { LogType.Log, "[INFO]" },
        { LogType.Exception, "[EXCEPTION]" }
    };

    string logFilePath;
    string logFileName;
    /// <summary>
    /// Guards logBuffer, which Unity's threaded log callback can append to from any thread while
    /// the writer thread swaps it out.
    /// </summary>
    object logLock = new object();
    string logBuffer = string.Empty;
    Encoding encoding = new UTF8Encoding(true);

    Thread logWriteThread;
    volatile bool writing = true;

    protected override void OnInitialize()
    {
        DateTime now = DateTime.Now;
        logFilePath = GetLogStorePath() + Path.DirectorySeparatorChar + "log" + Path.DirectorySeparatorChar + now.ToString(logFilePathDateFormat, System.Globalization.CultureInfo.InvariantCulture);
        logFileName = logFilePrefix + "-" + RoleManager.instance.role + "-" + now.ToString(logFileNameDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture) + ".log";
        fullLogFileName = logFilePath + Path.DirectorySeparatorChar + logFileName;
        Debug.Log("Determined full log file path: " + fullLogFileName);

        // CreateDirectory also makes missing parent folders and does nothing if the folder already
        // exists, so it runs before the thread first opens the file.
        Directory.CreateDirectory(logFilePath);

        logWriteThread = new Thread(LogWritingThread);
        logWriteThread.Start();
    }

    public void LogWritingThread()
    {
        while (writing)
        {
            try
            {
                WriteLogToFile();
            }
            catch(Exception ex)
            {
                Debug.LogWarning("Error while writing log file: " + ex);
            }
            // The sleep batches messages, so a line reaches disk up to about 100 ms after it is
            // logged.
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Takes the buffer and empties it inside the lock, then does the slow file write outside the
    /// lock, so threads that log are not held up by disk I/O.
    /// </summary>
    public void WriteLogToFile()
    {
        string bufferCopy = string.Empty;
        lock (logLock)
        {
            if (!string.IsNullOrEmpty(logBuffer))
            {
                bufferCopy = logBuffer;
                logBuffer = string.Empty;
            }
        }

        try
        {
            // Append mode creates the file if it is absent and adds to its end; the file is opened
            // even when the copy is empty.
            using (var fileStream = File.Open(logFilePath + Path.DirectorySeparatorChar + logFileName, FileMode.Append))
            {
                byte[] bytesToWrite = encoding.GetBytes(bufferCopy);
                fileStream.Write(bytesToWrite, 0, bytesToWrite.Length);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Error while writing log file: " + ex);

            lock (logLock)
            {
                // When the write fails, the unwritten text goes back ahead of anything logged in
                // the meantime, so line order is kept and the next pass retries it.
                logBuffer = bufferCopy + logBuffer;
            }
        }
    }

    protected override void OnDestroying()
    {
        // The writer thread ends, and what it had not written yet is written now.
        writing = false;
        // Joining first keeps the final flush from writing at the same time as the thread's last
        // pass; it may wait up to one sleep interval.
        if (logWriteThread != null) { logWriteThread.Join(); }
        WriteLogToFile();
    }

    protected override void OnEnabling()
    {
        Application.logMessageReceivedThreaded += HandleLog;
    }

    public void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string typePrefix = logTypeRepresentations.ContainsKey(type) ? logTypeRepresentations[type] : string.Empty + type;
        // Takes the first stack trace line that is not exactly the Debug.Log frame, normally the
        // method that called Debug.Log.
        string stackTraceTop = stackTrace.Split(new[] { '\r', '\n' }).Where(l => l != "UnityEngine.Debug:Log(Object)").FirstOrDefault();
        string logLine = DateTime.Now.ToString(logLineDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture) + " " + typePrefix + " " + logString;
        if (!string.IsNullOrEmpty(stackTraceTop)) { logLine += "(" + stackTraceTop + ")"; }
        // Every type other than Log also gets the whole stack trace on the following lines.
        if (type != LogType.Log) { logLine += "\r\n" + stackTrace; }
        logLine += "\r\n";

        lock (logLock)
        {
            logBuffer += logLine;
        }
    }

    /// <summary>
    /// Asks Android through JNI for the absolute path of external storage. A null result uses a
    /// fixed app data path, and any exception, as off Android, returns Unity's persistentDataPath.
    /// </summary>
    public string GetLogStorePath()
    {
        try
        {
            string customSystemPath32 = string.Empty;
            IntPtr osClass = AndroidJNI.FindClass("android/os/Environment");
            IntPtr mid = AndroidJNIHelper.GetMethodID(osClass, "getExternalStorageDirectory", "()Ljava/io/File;", true);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                IntPtr jObject = AndroidJNI.CallStaticObjectMethod(osClass, mid, new jvalue[] { });
                IntPtr fileObject = AndroidJNI.FindClass("java/io/File");
                IntPtr mid1 = AndroidJNIHelper.GetMethodID(fileObject, "getAbsolutePath", "()Ljava/lang/String;");
                customSystemPath32 = AndroidJNI.CallStringMethod(jObject, mid1, new jvalue[] { });
                if (customSystemPath32 != null)
                {
                    Debug.Log("Got internal path: " + customSystemPath32);
                }
                else
                {
                    Debug.Log("Using fallback path");
                    customSystemPath32 = "/data/data/nl.talronor.dorteza.escape/files";
                }
            }
            return customSystemPath32;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
            return Application.persistentDataPath;
        }
    }
}
