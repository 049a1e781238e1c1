/*
 * Gives every test a fresh simulated device. The constructor points the persistent data path at a
 * new temp folder, resets the host, database, sound players, remote config, AR subsystem and the
 * menu's firebase flag, and hooks the engine log into a queue. Dispose unhooks the log, resets the
 * host and database again, clears the device environment variables and deletes the folder. Tests
 * read the queue through Log and Sounds.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh device for each test: its own persistent data folder, an empty engine and a new
/// database connection; the log is kept for the assertions.
/// </summary>
public abstract class DeviceTest : IDisposable
{
    protected readonly string DataPath;
    readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();

    protected DeviceTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "xdrum-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("DEVICE_PERSISTENT_DATA_PATH", DataPath);
        Host.Reset();
        SQLiteSingleton.Release();
        SoundFactory.FreeAllSoundPlayer();
        Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
        MainMenuController.firebaseReady = false;
        UnityEngine.XR.ARFoundation.ARSubsystemManager.Reset();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        // Plain log lines are stored as they are. Every other type gets its LogType as a prefix,
        // e.g. "Error: ...", which is what AssertNoErrors matches.
        log.Enqueue(type == LogType.Log ? condition : type + ": " + condition);
    }

    protected string[] Log { get { return log.ToArray(); } }

    protected void ClearLog()
    {
        string ignored;
        while (log.TryDequeue(out ignored)) { }
    }

    protected string[] Sounds { get { return Log.Where(l => l.StartsWith("SoundEngine: ")).ToArray(); } }

    /// <summary>The store's billing stand-in answers unpaid; only test code sets it paid.</summary>
    protected static void SetPaid(bool paid)
    {
        // Writes the private static subscribed field by reflection. Tests that set it to paid
        // reset it in a finally block, because nothing here resets it between tests.
        typeof(Billing.BillingStore).GetField("subscribed", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, paid);
    }

    protected void AssertNoErrors()
    {
        Assert.Empty(Log.Where(l => l.StartsWith("Error: ") || l.StartsWith("Exception: ")));
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
        SQLiteSingleton.Release();
        // Clears every variable a test may set, so a value set by one test does not carry into the
        // next. A folder that cannot be deleted is ignored through the IOException catch.
        foreach (string name in new[] { "DEVICE_PERSISTENT_DATA_PATH", "DEVICE_NETWORK", "DEVICE_LANGUAGE", "DEVICE_SCREEN", "DEVICE_PERMISSION", "DEVICE_AR", "DEVICE_SDK_INT", "FIREBASE_REMOTE_CONFIG", "http_proxy" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
