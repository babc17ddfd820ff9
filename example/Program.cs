using System;

/// <summary>
/// Starts the game at the logo scene (or the scene named as the argument) and runs the typed
/// commands read from standard input, one a line, until the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Start(args.Length > 0 ? args[0] : Scenes.First);
        string line;
        while ((line = Console.ReadLine()) != null) Host.Execute(line);
    }
}
