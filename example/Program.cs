// Starts the game as the engine would: dotnet run --project example -- [--scene Main|Screenshots] [--seed N] [--prefs FILE]
// then reads commands, one a line, from standard input until it ends.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Main", prefs = null;
        int? seed = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--seed")
            {
                if (!int.TryParse(args[i + 1], out int n)) return Fail("Not a number: " + args[i + 1]);
                seed = n;
            }
            else if (args[i] == "--prefs") prefs = args[i + 1];
        }
        if (!Game.SceneBuilders.ContainsKey(scene)) return Fail("Unknown scene: " + scene);
        Game game = new Game(scene, seed, prefs);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            game.Run(line);
        }
        return 0;
    }

    static int Fail(string message)
    {
        Console.Error.WriteLine(message);
        return 1;
    }
}
