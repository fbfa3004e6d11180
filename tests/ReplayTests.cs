using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class ReplayTests
    {
        // full power on the runway for three seconds, then Back into the replay
        private const string FlyAndEnter = GameRun.StartSmallIsland + "DPadUp *30\n*60\nBack\n*3\n";

        // X: the options, Up wraps to Load Replay, A opens the load screen on slot 1
        private const string OpenLoadScreen = FlyAndEnter + "X\n*3\nDPadUp\n*3\nA\n*5\n";

        // X: the options, Down twice to Save Replay, A opens the save screen on slot 1
        private const string OpenSaveScreen = FlyAndEnter + "X\n*3\nDPadDown\n*3\nDPadDown\n*3\nA\n*5\n";

        [Fact]
        public void RecordedFlightPlaysPausesScrubsAndLoopsARegion()
        {
            GameRun.NewSavedGames();
            // A play, A pause, RT and LT scrub; options: region start (X), RT, end (Y); loop on; play; Back
            string[] lines = GameRun.Play(FlyAndEnter + "A\n*20\nA\n*3\nRightTrigger=1 *3\n*3\nLeftTrigger=1\n*3\nX\n*3\nA\n*3\nX\n*3\nRightTrigger=1\nY\n*3\nB\n*3\nDPadDown\n*3\nA\n*3\nB\n*3\nA\n*40\nBack\n*3\n");

            // When the island loader has finished on the frame that started it (no loading screen
            // was shown), the flight and its recording begin a frame earlier: one frame longer,
            // the same replay frames show a percent lower from 22 % on.
            int longer = GameRun.Find(lines, "...Loading Terrain:", 0) == -1 ? 1 : 0;
            int replay = GameRun.Find(lines, "Back: End Replay", 0);
            Assert.Contains("R 99 %  ||", lines[replay]);
            int paused = GameRun.Find(lines, "R " + (23 - longer) + " %  ||", GameRun.Find(lines, "R 22 % |", replay));
            int scrubbed = GameRun.Find(lines, "R 44 %  ||", GameRun.Find(lines, "R " + (55 - longer) + " %  ||", paused));
            int region = GameRun.Find(lines, "X: Set Start 44 % | Y: Set End " + (55 - longer) + " %", scrubbed);
            int loop = GameRun.Find(lines, "R 44 % |", GameRun.Find(lines, "Continous Replay:  ON", region));
            Assert.True(GameRun.Find(lines, "R 44 % |", GameRun.Find(lines, "R " + (54 - longer) + " % |", loop)) > loop);
            Assert.True(GameRun.Find(lines, "Back: Replay", loop) > loop);
        }

        [Fact]
        public void PausedScrubAtAFractionOfTheTriggerMovesThatFractionOfTheFrames()
        {
            GameRun.NewSavedGames();
            // paused after 20 frames of play: RT 0.27 for 10 frames is 27 frames on, LT for 3 is
            // 30 back
            string[] lines = GameRun.Play(FlyAndEnter + "A\n*20\nA\n*3\nRightTrigger=0.27 *10\nLeftTrigger=1 *3\n*3\nBack\n*3\n");

            List<int> paused = new List<int>();
            foreach (string line in lines)
            {
                Match match = Regex.Match(line, "R (\\d+) %  \\|\\|");
                if (match.Success)
                {
                    paused.Add(int.Parse(match.Groups[1].Value));
                }
            }
            // the first is the end of the recording, the second the pause
            Assert.True(paused[paused.Count - 1] < paused[1]);
        }

        [Fact]
        public void ReplaySavedInASlotLoadsInANewGame()
        {
            GameRun.NewSavedGames();
            Guide.SimulateTrialMode = false;
            try
            {
                // slot 2, A: the name, then the save
                string[] lines = GameRun.Play(OpenSaveScreen + "DPadDown\n*3\nA\n*10\n");
                int name = GameRun.Find(lines, "keyboard Enter Replay Name", 0);
                Assert.Contains("Slot_2 | small Island", lines[GameRun.Find(lines, "Select Save Slot:", name)]);

                lines = GameRun.Play(OpenLoadScreen + "DPadDown\n*3\nA\n*10\n");
                int load = GameRun.Find(lines, "Loading replay ...", 0);
                Assert.True(GameRun.Find(lines, "R 1 % | Instruments13 | Back: End Replay", load) > load);
                Assert.Equal(-1, GameRun.Find(lines, "message", 0));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void SaveThatCannotOpenTheStorageContainerReportsTheFailure()
        {
            // a file where the container's folder would be
            string root = GameRun.NewSavedGames();
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "FlightAdventure"), "");
            Guide.SimulateTrialMode = false;
            try
            {
                string[] lines = GameRun.Play(OpenSaveScreen + "DPadDown\n*3\nA\n*10\n");

                int name = GameRun.Find(lines, "keyboard Enter Replay Name", 0);
                Assert.True(GameRun.Find(lines, "message Saving a Replay | Please ensure the storage device is properly connected", name) > name);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void TrialModeRefusesToSaveAReplay()
        {
            GameRun.NewSavedGames();
            string[] lines = GameRun.Play(OpenSaveScreen);

            Assert.True(GameRun.Find(lines, "message Save Replay | Buy the full version to save a replay", 0) > 0);
            Assert.Equal(-1, GameRun.Find(lines, "Select Save Slot:", 0));
        }

        [Fact]
        public void ExampleReplayLoadsAndPlays()
        {
            GameRun.NewSavedGames();
            // Up wraps from slot 1 to the example, slot 11
            string[] lines = GameRun.Play(OpenLoadScreen + "DPadUp\n*3\nA\n*10\n");

            int load = GameRun.Find(lines, "Loading replay ...", 0);
            Assert.True(GameRun.Find(lines, "R 1 % | Instruments13 | Back: End Replay", load) > load);
            Assert.Equal(-1, GameRun.Find(lines, "message", 0));
        }

        [Fact]
        public void LoadOfAMissingSlotFileReportsTheFailureAndLeavesTheReplay()
        {
            string folder = Path.Combine(GameRun.NewSavedGames(), "FlightAdventure");
            Directory.CreateDirectory(folder);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, "FileDescriptions"))))
            {
                // slot 1 lists a small-island replay whose file 0_FileSave is gone
                for (int i = 0; i < 20; i++)
                {
                    writer.Write(i == 0 ? "Lost" : i == 10 ? "1" : "0");
                }
            }
            string[] lines = GameRun.Play(OpenLoadScreen + "A\n*10\n");

            int load = GameRun.Find(lines, "Loading replay ...", 0);
            int message = GameRun.Find(lines, "message Loading a Replay | Please ensure the storage device is properly connected", load);
            Assert.True(GameRun.Find(lines, "message Loading a Replay | The replay could not be loaded, replay mode was left", message) > message);
            Assert.True(GameRun.Find(lines, "Back: Replay", load) > load);
        }
    }
}
