// The start: loads the boot scene and reads typed commands, the stand-in for a finger on the screen.
using System;
using System.Globalization;

public static class Program
{
    /// <summary>
    /// Boots once, then handles one typed line at a time until input ends or a line reads "quit".
    /// Each command runs its own engine frames before the next line is read, so commands never
    /// overlap.
    /// </summary>
    public static void Main()
    {
        HostGame.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps a name that holds spaces whole. For example,
            // "tap Play Again" gives ["tap", "Play Again"], and RemoveEmptyEntries makes a blank
            // line give no parts at all.
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }

            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "tap":
                    report(HostGame.Tap(arg), arg);
                    break;
                case "down":
                    report(HostGame.Down(arg), arg);
                    break;
                case "up":
                    report(HostGame.Up(arg), arg);
                    break;
                case "drag":
                    // The amount is the last word and the name is everything before it. For
                    // example, "Item 3 0.25" gives the name "Item 3" and the amount 0.25. With
                    // space > 0 there must be a name in front, and an amount that fails to parse
                    // is reported the same way as a missing scroll view.
                    int space = arg.LastIndexOf(' ');
                    float amount = 0;
                    report(space > 0 && float.TryParse(arg.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out amount) && HostGame.Drag(arg.Substring(0, space), amount), arg);
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        HostGame.Wait(seconds);
                    }
                    else
                    {
                        Console.WriteLine("wait: give a number of seconds");
                    }
                    break;
                case "show":
                    Console.Write(HostGame.Show());
                    break;
                case "background":
                case "foreground":
                    // "background" pauses the app and "foreground" resumes it. The frame run
                    // straight after lets components react to the change before the next command.
                    UnityEngine.Engine.SetApplicationPause(parts[0] == "background");
                    UnityEngine.Engine.Frame();
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("commands: tap NAME, down NAME, up NAME, drag NAME AMOUNT, wait SECONDS, background, foreground, show, quit");
                    break;
            }
        }
    }

    private static void report(bool _found, string _name)
    {
        // Only a failure prints anything, and it uses the same wording for tap, down, up and drag.
        // Use "show" to see what a successful command did.
        if (!_found)
        {
            Console.WriteLine("no active button named " + _name);
        }
    }
}
