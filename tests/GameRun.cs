using System;
using System.IO;
using Xunit;

namespace GalveTec.Tests
{
    /// <summary>
    /// Tests that make a Game1 (it sets the text culture), hand it a pad script through the
    /// console or open the island files (the game opens them unshared) run one at a time.
    /// </summary>
    [CollectionDefinition("Console")]
    public class ConsoleCollection
    {
    }

    /// <summary>
    /// Runs the game as Program.Main does, with a pad script on standard input, and returns the
    /// lines it printed (the `frame N:` screen, sound, rumble and Guide lines).
    /// </summary>
    public static class GameRun
    {
        /// <summary>
        /// Skips the courtesy picture, presses Start on the title, takes the small island and
        /// waits until it has loaded: the flight begins on the runway.
        /// </summary>
        public const string StartSmallIsland = "*40\nA\n*40\nStart\n*45\nA\n*5\n";

        /// <summary>
        /// A fresh storage root for the saved games of one test.
        /// </summary>
        public static string NewSavedGames()
        {
            string folder = Path.Combine(Path.GetTempPath(), "GalveTecTests", Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XNA_SAVED_GAMES", folder);
            return folder;
        }

        public static string[] Play(string script)
        {
            TextReader standardIn = Console.In;
            TextWriter standardOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(script));
            Console.SetOut(output);
            try
            {
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(standardIn);
                Console.SetOut(standardOut);
            }
            return output.ToString().Split('\n');
        }

        /// <summary>
        /// The index of the first line from index on that contains text, or -1.
        /// </summary>
        public static int Find(string[] lines, string text, int from)
        {
            for (int n = from; n < lines.Length; n++)
            {
                if (lines[n].Contains(text))
                {
                    return n;
                }
            }
            return -1;
        }
    }
}
