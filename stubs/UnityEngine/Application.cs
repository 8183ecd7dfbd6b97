// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// Application, Debug, SystemInfo, PlayerPrefs, Screen, TouchScreenKeyboard, WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isMobilePlatform => false;
        public static NetworkReachability internetReachability => reachability;

        public static void SetInternetReachability(NetworkReachability value)
        {
            reachability = value;
        }

        // VT_SAVE_DIR if set, else ./save; read on each access, created on first use.
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("VT_SAVE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.CurrentDirectory, "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void LoadLevel(int index)
        {
            Debug.Log("LoadLevel: " + index);
            EngineLoop.LevelToLoad = index;
        }

        public static void Quit()
        {
            EngineLoop.SendMessageToAll("OnApplicationQuit");
            EngineLoop.QuitRequested = true;
        }

        /// <summary>
        /// The URL is only logged in this stub; Unity opens it in the browser or the handler
        /// registered for it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler == null) return;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                lock (Debug.consoleLock) Console.Out.WriteLine("ERROR: log handler failed: " + e.Message);
            }
        }
    }

    public static class Debug
    {
        internal static readonly object consoleLock = new object();

        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, Environment.StackTrace);

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Error || type == LogType.Exception ? "ERROR: " : type == LogType.Warning ? "WARNING: " : "";
            lock (consoleLock) Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed "PC" is returned, unlike Unity, which reports the actual device's model.
        /// </summary>
        public static string deviceModel => "PC";

        // VT_DEVICE_ID if set, else a stable hex id derived from the machine name.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = Environment.GetEnvironmentVariable("VT_DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("VirtualTown:" + Environment.MachineName));
                    return string.Concat(hash.Select(b => b.ToString("x2")));
                }
            }
        }
    }

    /// <summary>
    /// Values live only in memory for the life of the process and are never written out, unlike
    /// Unity, which saves PlayerPrefs to disk or the registry so they persist between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (values) return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            lock (values) values[key] = value;
        }

    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The full argument is ignored and the new size takes effect at once; Unity would also
        /// switch between fullscreen and windowed mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class TouchScreenKeyboard
    {
        /// <summary>
        /// Always false in this stub, as no on-screen keyboard exists.
        /// </summary>
        public static bool visible => false;
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
        private readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents ?? new byte[0], fileName, mimeType));
        }

        // url-encoded fields, or multipart when binary data was added.
        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                var ms = new MemoryStream();
                void W(string s)
                {
                    var b = Encoding.UTF8.GetBytes(s);
                    ms.Write(b, 0, b.Length);
                }
                foreach (var f in fields)
                    W("--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    W("--" + boundary + "\r\nContent-Type: " + (f.mimeType ?? "application/octet-stream") + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + (f.fileName ?? f.name + ".dat") + "\"\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
