// The start: the host that does the engine's part. It sets the host values, loads the Menu scene, builds
// every other scene from the Player layout, and plays frames between the user's commands (stdin).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    private static JObject catalog;

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line)) { }
        EngineHost.Broadcast("OnApplicationQuit");
    }

    /// <summary>The host values (the catalog's version, an Android phone), then the Menu's first frame.</summary>
    public static void Start()
    {
        catalog = JObject.Parse(Resources.Load<TextAsset>("IO/JSON/content").text);
        Application.version = (string)catalog["Version"];
        Application.platform = RuntimePlatform.Android;
        Screen.width = 1920; Screen.height = 1080; Screen.dpi = 441;
        EngineHost.SceneBuilder = Build;
        Build("Menu");
        EngineHost.Frame();
    }

    /// <summary>Runs one command, then a frame; false on quit.</summary>
    public static bool Run(string line)
    {
        if (!Run(line.Trim().Split(' '))) return false;
        EngineHost.Frame();
        return true;
    }

    /// <summary>"Menu" is the Menu layout; any other scene is the Player layout playing that catalog scene.</summary>
    private static void Build(string name)
    {
        EngineHost.LoadLayout(Path.Combine(AppContext.BaseDirectory, name == "Menu" ? "Menu.json" : "Player.json"));
        if (name == "Menu") return;
        JToken scene = catalog.Descendants().OfType<JObject>().FirstOrDefault(o => o["Clips"] != null && (string)o["Name"] == name);
        Object.FindObjectOfType<SceneController>().sceneId = scene == null ? name : (string)scene["Id"];
    }

    private static bool Run(string[] words)
    {
        string command = words[0];
        if (command == "quit") return false;
        if (command == "frames") { EngineHost.RunFrames(int.Parse(words[1])); return true; }
        if (command == "pause") { EngineHost.Broadcast("OnApplicationPause", true); return true; }
        if (command == "screen") { Print(); return true; }
        if (command == "key") { Input.PressKey(words[1]); return true; }
        if (command == "touch") { Input.BeginTouches(int.Parse(words[1])); return true; }
        if (command == "") return true;
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        if (target == null) { Console.WriteLine("no active object at " + (words.Length > 1 ? words[1] : "(none)")); return true; }
        switch (command)
        {
            case "click": EventSystem.Click(target); break;
            case "enter": EventSystem.Enter(target); break;
            case "exit": EventSystem.Exit(target); break;
            case "type": target.GetComponent<InputField>().text = string.Join(" ", words.Skip(2)); break;
            case "turn": target.transform.localRotation = Quaternion.Euler(Vector(words)); break;
            case "move": target.transform.localPosition = Vector(words); break;
            default: Console.WriteLine("unknown command " + command); break;
        }
        return true;
    }

    private static Vector3 Vector(string[] w)
    {
        return new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
    }

    /// <summary>Every active object's path, with its Text or InputField text.</summary>
    private static void Print()
    {
        foreach (GameObject root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            Print(root.transform, root.name);
    }

    private static void Print(Transform t, string path)
    {
        if (!t.gameObject.activeInHierarchy) return;
        Text text = t.GetComponent<Text>();
        InputField field = t.GetComponent<InputField>();
        string shown = field != null ? field.text : text != null ? text.text : null;
        Console.WriteLine(shown == null ? path : path + ": " + shown);
        foreach (Transform child in t) Print(child, path + "/" + child.name);
    }
}
