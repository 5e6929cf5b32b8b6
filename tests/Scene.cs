// Drives the game the way the console host does: loads the scene and runs typed commands.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    public const string UI = "Player(Clone)/InventoryUI(Clone)";
    public static readonly List<string> Log = new List<string>();

    static Scene()
    {
        Application.logMessageReceived += (message, stackTrace, type) => Log.Add(message);
    }

    public static void Load()
    {
        MainScene.Load();
        Log.Clear();
        Find("Launcher").GetComponent<NetworkLauncher>().port = FreePort();
    }

    // Loads the scene and hosts a game on a free port.
    public static void Host()
    {
        Load();
        Run("click Launcher/HostButton");
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            UnityEngine.Host.Run(command);
        }
    }

    public static GameObject Find(string path) => UnityEngine.Host.Find(path);

    public static T Get<T>(string path) => Find(path).GetComponent<T>();

    // What the show command prints, a line an object.
    public static string[] Show()
    {
        var output = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        Run("show");
        System.Console.SetOut(console);
        return output.ToString().Split('\n');
    }

    public static InventoryManager Manager => Get<InventoryManager>(UI);

    public static ushort FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return (ushort)port;
    }
}
