/*
 * Runs the game headless as a console loop. A background thread copies stdin lines into a
 * BlockingCollection. The main thread advances one frame per pass and runs at most one waiting
 * command without blocking, so frames keep going between commands. The loop ends on quit, or once
 * input has closed and the queue is empty; Engine.Quit runs either way.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Loads the first scene (NewMenu, or the scene named on the
/// command line), runs frames in real time, and turns each typed line into touches, button
/// presses and keys; frames keep running while it waits for the next line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Registers every scene and prefab before the first scene is loaded.
        SceneRegistry.RegisterAll();
        Engine.LoadScene(args.Length > 0 ? args[0] : "NewMenu");
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // Marks the end of input; IsCompleted turns true only once the queue is also drained.
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        while (!lines.IsCompleted)
        {
            Engine.Frame();
            if (lines.TryTake(out string line) && !Run(line.Trim())) break;
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// Invariant culture reads "0.5" the same whatever the system locale.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false on quit.</summary>
    private static bool Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // Everything after the command word, so names with spaces need no quotes: "click Back
        // Button" gives rest "Back Button".
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "click":
                    if (!Engine.Click(rest)) Console.WriteLine("no active button named '" + rest + "'");
                    break;
                case "tap":
                    // Only the first word is tested as a number. "tap 1.5 2" taps world point
                    // (1.5, 2), "tap Back Button" taps by name, and "tap 1 x" fails in F and is
                    // reported as a bad command.
                    if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
                        Engine.TapWorld(new Vector2(x, F(words[2])));
                    else if (!Engine.TapObject(rest)) Console.WriteLine("no active object named '" + rest + "'");
                    break;
                case "drag":
                    Engine.DragWorld(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4])));
                    break;
                case "pinch":
                    Engine.Pinch(F(words[1]));
                    break;
                case "scroll":
                    Engine.Scroll(F(words[1]));
                    break;
                case "type":
                    // type NAME TEXT: a NAME with spaces is written in quotes.
                    string name = rest.StartsWith("\"") ? rest.Substring(1, rest.IndexOf('"', 1) - 1) : words[1];
                    // Skips the name and its quotes. For rest "Name Field" hi there (with the name
                    // in quotes), the name is 10 characters, so the text starts at index 12 and is
                    // trimmed to "hi there".
                    string text = rest.Substring(rest.StartsWith("\"") ? name.Length + 2 : name.Length).Trim();
                    if (!Engine.TypeText(name, text)) Console.WriteLine("no active input field named '" + name + "'");
                    break;
                case "wait":
                    Engine.RunFor(F(words[1]));
                    break;
                case "show":
                    Console.Write(ScreenText.Describe());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: click NAME | tap X Y | tap NAME | drag X1 Y1 X2 Y2 | pinch F | scroll D | type NAME TEXT | wait S | show | quit");
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Missing words, unparsable numbers and a quoted name without its closing quote all
            // land here; any other exception still propagates.
            Console.WriteLine("bad command: " + line);
        }
        return true;
    }
}
