// The start: the host's part of the engine. It registers the game's scenes (Scenes.cs), loads
// MenuStart, runs the player loop and hands typed lines from standard input to the device:
//   click <object path>         pointer enter, down, up and click on the object, as a player's click
//   rclick <object path>        the same with the right mouse button
//   drag <from path> <to path>  presses on the first object, drags it onto the second and lets go there
//   type <object path> <text>   sets an input field's text and submits it
//   key <KeyCode>               presses and releases a key (e.g. key Escape, key BackQuote)
//   hold <KeyCode> <seconds>    holds a key or mouse button down that long (e.g. hold Mouse1 1.5)
//   point <object path>         moves the pointer to where the camera sees a world object, without a click
//   scroll <amount>             turns the mouse wheel for one frame (e.g. scroll 0.9; negative: the other way)
//   wait <seconds>              runs the game for that much game time
//   show <object path>          prints the object's state, texts and components
//   quit                        quits the game
// Launch arguments reach the game (e.g. -debugConsole).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        /// <summary>Frames run after each typed command so that its effects take place.</summary>
        const int FramesAfterCommand = 3;

        public static int Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            EngineHost.RunFrames(FramesAfterCommand);
            string line;
            while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.Out.WriteLine("> " + line);
                try
                {
                    if (!Execute(line)) break;
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("! " + e.Message);
                }
            }
            if (!EngineHost.HasQuit) EngineHost.Quit();
            return 0;
        }

        /// <summary>Runs one typed command; false ends the run.</summary>
        public static bool Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "quit":
                    EngineHost.Quit();
                    return false;
                case "wait":
                    EngineHost.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
                case "key":
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "hold":
                    string[] held = rest.Split(' ');
                    KeyCode heldKey = (KeyCode)Enum.Parse(typeof(KeyCode), held[0], true);
                    EngineHost.SetKey(heldKey, true);
                    EngineHost.RunFor(float.Parse(held[1], CultureInfo.InvariantCulture));
                    EngineHost.SetKey(heldKey, false);
                    break;
                case "point":
                    Device.Point(Device.FindObject(rest));
                    break;
                case "scroll":
                    EngineHost.SetScroll(float.Parse(rest, CultureInfo.InvariantCulture));
                    EngineHost.Step();
                    EngineHost.SetScroll(0f);
                    break;
                case "show":
                    Console.Out.Write(Device.Describe(Device.FindObject(rest)));
                    return true;
                case "click":
                case "rclick":
                    Device.Click(Device.FindObject(rest), verb == "rclick");
                    break;
                case "drag":
                    string from, to;
                    Device.SplitPathAndText(rest, out from, out to);
                    if (!UnityEngine.EventSystems.UiDevice.Drag(Device.FindObject(from), Device.FindObject(to))) Console.Out.WriteLine("! nothing there can be dragged");
                    break;
                case "type":
                    string path, text;
                    Device.SplitPathAndText(rest, out path, out text);
                    Device.Type(Device.FindObject(path), text);
                    break;
                default:
                    Console.Out.WriteLine("! unknown command: " + verb);
                    return true;
            }
            EngineHost.RunFrames(FramesAfterCommand);
            return true;
        }
    }
}
