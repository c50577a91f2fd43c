// Stands in for Unity's player executable: starts the game and reads one command a line from standard input.
using System;

public static class Program {
    public static void Main(string[] args) {
        Game.Start(args);
        for (string line; !Game.quit && (line = Console.ReadLine()) != null;) {
            string output = Game.Run(line);
            if (output != "") {
                Console.WriteLine(output.TrimEnd());
            }
        }
    }
}
