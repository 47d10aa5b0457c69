// The start: registers the four scene builders, loads scene 0 and reads the player's commands from
// standard input, one a line, until "quit" or the end of input (see Commands).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Commands.Run(line)) break;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is NullReferenceException)
            {
                Console.WriteLine(line + ": " + e.Message);
            }
        }
    }
}
