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
            int loading = GameRun.Find(lines, "...Loading Terrain:  0 / 3 ...", choice);
            Assert.True(loading > choice);
            Assert.True(GameRun.Find(lines, "IAS 0 kn", loading) > loading);
        }
    }
}
