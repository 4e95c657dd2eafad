// The tests drive the example host (example/Program.cs) as a user does, with a fixed frame step.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    /// <summary>A server that accepts and never answers: the launch's requests stay pending, so no failed
    /// request closes a dialog a test opens.</summary>
    private static readonly TcpListener Listener = Listen();
    public static readonly string Silent = "http://127.0.0.1:" + ((IPEndPoint)Listener.LocalEndpoint).Port;

    private static TcpListener Listen()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return listener;
    }

    /// <summary>A fresh launch: an empty scene, the Menu loaded, and its persistent folder (a new one unless
    /// given). Requests go to the given server, by default the silent one.</summary>
    public static string Start(string persistent = null, string server = null)
    {
        server = server ?? Silent;
        persistent = persistent ?? Directory.CreateTempSubdirectory("persistent").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", persistent);
        Environment.SetEnvironmentVariable("WWW_SERVER", server);
        EngineHost.Reset();
        Time.captureFramerate = 60;
        ResetStatics();
        Program.Start();
        Run("frames 2");
        return persistent;
    }

    /// <summary>A restart is a new process: the game's static fields are cleared and each class's static
    /// initializer runs again (called through IL, since reflection runs it only once).</summary>
    private static void ResetStatics()
    {
        foreach (Type type in typeof(UIController).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            if (type.TypeInitializer == null) continue;
            DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = init.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            init.Invoke(null, null);
        }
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
