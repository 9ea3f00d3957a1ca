// Stand-in for the Unity player: it loads the boot scene (one GameObject carrying GameClient), runs the
// frame loop at 30 frames a second, and turns typed lines into touches and screen prints:
//   click <path> | input <path> [text] | show | wait <frames> | quit
// and "drag <from> <to>": a finger from one object to another, or to a world point "x,y" (the battle field).
// and stands in for the platform SDK's native side: "native <method> [message]" delivers a native callback
// to the provider's object (SDKManager.GameObjectName), as the platform's UnitySendMessage would.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;

namespace ProjectM.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            new GameObject("GameClient").AddComponent<GameClient>();
            int waitFrames = 0;
            while (!Application.isQuitting)
            {
                Engine.RunFrames(1);
                Thread.Sleep(33);
                string command;
                if (waitFrames > 0)
                    waitFrames--;
                else if (lines.TryTake(out command))
                    waitFrames = Run(command.Trim());
                else if (lines.IsCompleted)
                    break;
            }
            return 0;
        }

        private static int Run(string command)
        {
            string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts.Length > 0 ? parts[0] : string.Empty;
            switch (verb)
            {
                case "click":
                    if (parts.Length < 2 || !Engine.Click(parts[1]))
                        Console.WriteLine("no such object showing");
                    break;
                case "drag":
                    if (parts.Length < 3 || !Engine.Drag(parts[1], parts[2]))
                        Console.WriteLine("no such object showing");
                    break;
                case "input":
                    if (parts.Length < 2 || !Engine.Type(parts[1], parts.Length > 2 ? parts[2] : ""))
                        Console.WriteLine("no such input showing");
                    break;
                case "show":
                    Console.WriteLine(Engine.Show());
                    break;
                case "native":
                    GameObject sdk = GameObject.Find(SDKManager.GameObjectName);
                    if (parts.Length < 2 || sdk == null)
                        Console.WriteLine("no platform SDK provider running");
                    else
                    {
                        try
                        {
                            sdk.SendMessage(parts[1], parts.Length > 2 ? parts[2] : string.Empty);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("native " + parts[1] + ": " + e.GetType().Name + ": " + e.Message);
                        }
                    }
                    break;
                case "wait":
                    return parts.Length > 1 ? int.Parse(parts[1]) : 30;
                case "quit":
                    Application.Quit();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("commands: click <path> | drag <from> <to> | input <path> [text] | show | wait <frames> | native <method> [message] | quit");
                    break;
            }
            return 0;
        }
    }
}
