using System.Text.RegularExpressions;
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class StartTests
    {
        [Fact]
        public void StartOnTheTitleLeadsToTheIslandChoiceAndLoadsTheIsland()
        {
            GameRun.NewSavedGames();
            string[] lines = GameRun.Play(GameRun.StartSmallIsland);

            int title = GameRun.Find(lines, "Press 'Start' to begin | Title4", 0);
            Assert.True(GameRun.Find(lines, "Pictures\\CourtesyScreen4", 0) < title);
            int choice = GameRun.Find(lines, "Select Terrain", title);
            Assert.True(choice > title);
            Assert.Contains("Small Map", lines[choice]);
            Assert.True(GameRun.Find(lines, "storage device selector", title) > title);
            // The frame that starts the island loader shows the step the loader has reached by
            // then, or the flight when it has already finished; the frame after it, the flight.
            int flight = GameRun.Find(lines, "IAS 0 kn", choice);
            Assert.True(flight == choice + 1 || flight == choice + 2 && Regex.IsMatch(lines[choice + 1], @"\.\.\.Loading Terrain:  [0-3] / 3 \.\.\. \| Instruments13 \| IslandMenu \| Pictures\\"), lines[choice + 1]);
        }
    }
}
