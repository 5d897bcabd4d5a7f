// The start: registers the world on the stand-in host, starts it as the engine would, and plays
// typed commands (one a line, from standard input or the file named as the argument).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Eltalix;
using TMPro;
using UnityEngine;

/// <summary>
/// Plays a session from text: Main boots the host, then hands each line to Run. The loop ends on a
/// quit command, at the end of input, or when Host.QuitRequested is set.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // The data directory is ELTALIX_DATA when that variable is set. Otherwise it is
        // "eltalix-data" under the current directory, resolved to a full path.
        Boot(Environment.GetEnvironmentVariable("ELTALIX_DATA") ?? Path.GetFullPath("eltalix-data"));

        // Only args[0] is used, and it replaces standard input entirely.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        // QuitRequested is tested before ReadLine, so a quit raised inside the game stops the loop
        // without consuming another line.
        while (!Host.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped and are not echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Each command is echoed before it runs, so its output follows it in the transcript.
            Console.WriteLine("> " + line);
            if (!Run(line)) break;
        }
        // Shutdown is also reached after a "quit" command, because that command only breaks the
        // loop.
        Host.Shutdown();
        // The exit code is 1 if the host counted any exception, even when every command parsed.
        return Host.Exceptions > 0 ? 1 : 0;
    }

    /// <summary>Registers the world on a fresh host and starts it as the engine does.</summary>
    public static void Boot(string dataPath)
    {
        // Reset comes first, so a second Boot starts from an empty host before DataPath is set and
        // the world is registered.
        Host.Reset();
        Host.DataPath = dataPath;
        Directory.CreateDirectory(dataPath);
        World.Register();
        // The scene logger is attached only when Host.Echo is set. It is attached before Start and
        // the first Step.
        if (Host.Echo) UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (from, to) => Console.WriteLine($"[scene] {to.name}");
        Host.Start(typeof(Game).Assembly);
        Host.Step();
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same in every locale. A malformed number throws
    /// FormatException, which ends the run.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command line; false when it ends the run.</summary>
    public static bool Run(string line)
    {
        // The line splits into at most two parts: the verb and the rest. For example, "head 90 10"
        // gives verb "head" and arg "90 10", while "tap" gives an empty arg.
        string[] cmd = line.Split(' ', 2);
        string arg = cmd.Length > 1 ? cmd[1] : "";
        switch (cmd[0])
        {
            case "wait": Host.Wait(F(arg)); break;
            case "look": Look(arg); break;
            case "head":
                var a = arg.Split(' ');
                // The arguments are yaw then pitch. "head 30 -10" becomes Euler(-10, 30, 0), with
                // x as pitch and y as yaw. Fewer than two numbers throws IndexOutOfRangeException.
                Host.Head(Quaternion.Euler(F(a[1]), F(a[0]), 0));
                Host.Wait(0.25f);
                break;
            case "tap": Press(0.05f, Vector2.zero); break;
            case "hold": Press(F(arg), Vector2.zero); break;
            case "swipe":
                var d = arg.Split(' ');
                // A swipe is a 0.1 s press whose finger drifts by dx, dy screen units from the
                // centre.
                Press(0.1f, new Vector2(F(d[0]), F(d[1])));
                break;
            case "key":
                // The key name must match a KeyCode member exactly, e.g. "key Escape"; an unknown
                // name throws. Press and release each get their own Step, so at least one frame
                // sees the key held.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
                Host.Key(key, true); Host.Step();
                Host.Key(key, false); Host.Step();
                break;
            case "ui":
                // GameObject.Find only returns active objects, hence the "no active" message.
                var target = GameObject.Find(arg);
                if (!target) Console.WriteLine($"no active {arg}");
                else { Host.PointerDown(target); Host.Step(2); }
                break;
            case "show": Show(arg); break;
            case "sky":
                var sky = RenderSettings.skybox;
                Console.WriteLine(sky ? $"sky: {sky.name} texture={(sky.mainTexture ? sky.mainTexture.name : "none")}" : "sky: none");
                break;
            case "pause": Host.Pause(true); Host.Step(); break;
            case "resume": Host.Pause(false); Host.Step(); break;
            // Returning false is what makes Main's loop break.
            case "quit": return false;
            default: Console.WriteLine("unknown command " + cmd[0]); break;
        }
        return true;
    }

    /// <summary>Turns the headset to face the object, as a player turning their head.</summary>
    static void Look(string name)
    {
        var target = Host.Find(name);
        // The eye is the PlayerManager's room-scale camera. When no manager exists, the look is
        // refused.
        var eye = PlayerManager.instance ? PlayerManager.instance.RoomScaleCamera : null;
        if (!target || !eye) { Console.WriteLine($"cannot look at {name}"); return; }
        Vector3 dir = target.transform.position - eye.position;
        // Host.Head takes a rotation relative to the eye's parent, so the world look rotation is
        // undone by the parent's rotation. For example, if the parent is yawed 90° and the target
        // lies along world +z, the head gets a -90° yaw.
        Host.Head(Quaternion.Inverse(eye.parent.rotation) * Quaternion.LookRotation(dir));
        Host.Wait(0.25f);
    }

    /// <summary>A finger on the screen's centre, over the touch area, moved by drag and lifted after the time held.</summary>
    static void Press(float seconds, Vector2 drag)
    {
        Vector2 centre = Host.ScreenCentre;
        // The pointer-down goes to the object named "Touch Area", whose handler World wires to the
        // input adapter.
        Host.PointerDown(GameObject.Find("Touch Area"));
        Host.Touch(centre);
        Host.Step();
        // Duration becomes whole frames, with a minimum of one. With FrameTime at 1/60, a tap of
        // 0.05 s is 3 frames and a 0.1 s swipe is 6.
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Host.FrameTime));
        for (int i = 1; i <= frames; i++)
        {
            // The drag ramps linearly over the first four frames (25%, 50%, 75%, 100%) and then
            // holds at the full offset.
            Host.Touch(centre + drag * Mathf.Min(1f, i / 4f));
            Host.Step();
        }
        // A null touch lifts the finger, and the two steps that follow let the release be handled.
        Host.Touch(null);
        Host.Step(2);
    }

    /// <summary>
    /// Prints one line of object state. Extra fields appear only for the components the object has.
    /// </summary>
    static void Show(string name)
    {
        var go = Host.Find(name);
        if (!go) { Console.WriteLine($"{name}: none"); return; }
        var t = go.transform;
        string extra = "";
        var text = go.GetComponent<TMP_Text>();
        // Newlines are escaped so the report stays on one line.
        if (text) extra += $" text=\"{text.text.Replace("\n", "\\n")}\"";
        var r = go.GetComponent<Renderer>();
        if (r) extra += $" enabled={r.enabled}";
        if (r && r.sharedMaterial) extra += $" color={r.sharedMaterial.color}";
        var light = go.GetComponent<Light>();
        if (light) extra += $" enabled={light.enabled} intensity={light.intensity:F2}";
        // The scale is listed only when it differs from one.
        if (t.localScale != Vector3.one) extra += $" scale={t.localScale}";
        var video = go.GetComponent<UnityEngine.Video.VideoPlayer>();
        if (video) extra += $" playing={video.isPlaying} time={video.time:F1} texture={(video.targetTexture ? video.targetTexture.name : "none")}";
        Console.WriteLine($"{name}: active={go.activeInHierarchy} position={t.position} rotation={t.eulerAngles}{extra}");
    }
}
