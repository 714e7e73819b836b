// Entry of the console player: starts the game and reads commands, one a line, from standard input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GamePlayer player = new GamePlayer(Console.Out);
        player.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!player.Run(line)) break;
        }
        return 0;
    }
}
