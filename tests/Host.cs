// The tests drive the example host (example/Program.cs) as a user does, with a fixed frame step.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    /// <summary>A fresh launch: an empty scene, the Menu loaded, and its persistent folder (a new one unless
    /// given). Without a server, requests go to a closed loopback port and fail at once, as offline.</summary>
    public static string Start(string persistent = null, string server = "http://127.0.0.1:9")
    {
        persistent = persistent ?? Directory.CreateTempSubdirectory("persistent").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", persistent);
        Environment.SetEnvironmentVariable("WWW_SERVER", server);
        EngineHost.Reset();
        Time.captureFramerate = 60;
        UIController.fromScene = false;
        Program.Start();
        Run("frames 2");
        return persistent;
    }

    /// <summary>Runs the host's commands, each followed by a frame.</summary>
    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    public static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        return go.GetComponent<Text>().text;
    }
}
