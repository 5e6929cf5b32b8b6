// The console host: loads the scene, then runs the typed commands of the README from standard input.
// An optional argument sets the launcher's port.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        MainScene.Load();
        if (args.Length > 0)
        {
            Host.Find("Launcher").GetComponent<NetworkLauncher>().port = ushort.Parse(args[0]);
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Host.Run(line);
        }
    }
}
