/*
 * Checks trial behaviour from scripted play: the sales screen after a timed flight, refusal of the
 * large island, and the reconnect screen after the pad is unplugged. The tests locate events in
 * the output lines and compare the frame numbers those lines carry.
 */
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class TrialTests
    {
        private static int Frame(string line)
        {
            // The frame number sits between character 6 and the first colon of an output line.
            return int.Parse(line.Substring(6, line.IndexOf(':') - 6));
        }

        [Fact]
        public void SalesScreenComesAfter180SecondsOfFlightAndBGoesBackToTheDemo()
        {
            GameRun.NewSavedGames();
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "*7000\nB\n*5\n");

            int flight = GameRun.Find(lines, "sound StartnRunEngine play", 0);
            int sales = GameRun.Find(lines, "Buy the full version", flight);
            // 180 s at 30 frames a second is 5400 frames. The range allows a frame or so either
            // side of where the flight's first frame is counted.
            Assert.InRange(Frame(lines[sales]) - Frame(lines[flight]), 5399, 5403);
            int demo = GameRun.Find(lines, "HDG", sales);
            Assert.True(demo > sales);
            Assert.Equal(-1, GameRun.Find(lines, "Buy the full version", demo));
        }

        [Fact]
        public void LargeIslandIsRefusedInTrial()
        {
            GameRun.NewSavedGames();
            // This input selects the large island on the terrain choice instead of the small one.
            string[] lines = GameRun.Play("*40\nA\n*40\nStart\n*45\nDPadDown\n*5\nA\n*60\n");

            Assert.True(GameRun.Find(lines, "message ...Loading Terrain ... | Buy the full version to fly on the large island", 0) > 0);
            Assert.Equal(-1, GameRun.Find(lines, "Loading Terrain:", 0));
        }

        [Fact]
        public void UnpluggedPadStopsTheGameOnTheReconnectScreenUntilA()
        {
            GameRun.NewSavedGames();
            // Power held after the pad is back must not count before A.
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "*300\nDisconnect\nDPadUp *60\nA\n*5\n");

            int reconnect = GameRun.Find(lines, "Please reconnect your controller.", 0);
            Assert.True(reconnect > 0);
            int back = GameRun.Find(lines, "PWR", reconnect);
            Assert.True(back > reconnect);
            // Power shown as 1 % after A means the DPadUp held during the reconnect screen did not
            // raise it.
            Assert.Contains("PWR 1 %", lines[back]);
        }
    }
}
