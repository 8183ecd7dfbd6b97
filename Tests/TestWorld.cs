using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: an empty engine, its own save folder, the Social API server stand-in on this
/// machine, and the log lines the code writes.
/// </summary>
public class TestWorld : IDisposable
{
    public SocialApiServer.Server Server;
    public readonly List<string> Log = new List<string>();

    public TestWorld()
    {
        // as a new process: no scene, no game prefs in memory, a new Social API client
        EngineLoop.Reset();
        PreviewLabs.PlayerPrefs.DeleteAll();
        // The client is a static singleton; clearing it gives each test a new one instead of the
        // last test's logged-in manager.
        typeof(SocialApiManager).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        Server = new SocialApiServer.Server(SocialApiServer.Server.FreePort());
        Server.Start();
        // The client finds the server through this variable, so it points at this test's port.
        Environment.SetEnvironmentVariable(SocialApiManager.ServerSetting, Server.Url);
        UseSaveFolder();
        Application.logMessageReceived += OnLog;
    }

    /// <summary>The server restarts on the same port: everything it kept in memory is lost.</summary>
    public void RestartServer()
    {
        Server.Dispose();
        // The same port keeps the URL in the environment valid.
        Server = new SocialApiServer.Server(Server.Port);
        Server.Start();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        // Logged reads the list under the same lock.
        lock (Log) Log.Add(condition);
    }

    public bool Logged(string text)
    {
        lock (Log) return Log.Exists(l => l.Contains(text));
    }

    /// <summary>A new, empty persistentDataPath: another device.</summary>
    public string UseSaveFolder()
    {
        string folder = Directory.CreateTempSubdirectory("vt-save-").FullName;
        Environment.SetEnvironmentVariable("VT_SAVE_DIR", folder);
        return folder;
    }

    /// <summary>Runs frames until done() holds; fails after ten seconds.</summary>
    public static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // The check comes before each frame, so a condition that never holds fails the test
            // instead of hanging it.
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            EngineLoop.Step();
            Thread.Sleep(1);
        }
    }

    public void Dispose()
    {
        // The engine's log event is static; without this, later tests would keep writing into this
        // world's list.
        Application.logMessageReceived -= OnLog;
        Server.Dispose();
        EngineLoop.Reset();
    }
}
