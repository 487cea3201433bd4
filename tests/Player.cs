using System;
using System.IO;

/// <summary>Runs command lines through the example as a player types them; returns what they logged.</summary>
static class Player
{
    public static string Log(params string[] commands)
    {
        TextWriter before = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // Output goes back to the console even when a command throws.
        try { foreach (string c in commands) Program.Run(c); }
        finally { Console.SetOut(before); }
        return log.ToString();
    }
}
