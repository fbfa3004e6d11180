using System.IO;
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class HudTests
    {
        [Fact]
        public void InstrumentsAndSettingsMenuShowTheirTexts()
        {
            GameRun.NewSavedGames();
            // full power for 20 frames, then Start, the airplane menu, instrument display three times
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "DPadUp *20\n*30\nStart\n*5\nDPadDown\n*3\nA\n*5\nDPadDown\n*3\nDPadDown\n*3\nA\n*3\nA\n*3\nA\n*5\n");

            // the runway lies 25.136 scene units (10 m) high: 820 ft
            int flight = GameRun.Find(lines, "PWR 41 %", 0);
            Assert.Contains("| HDG 32", lines[flight]);
            Assert.Contains("PWR 41 % | FLAPS 0 | TRIM 0.0 | IAS ", lines[flight]);
            Assert.Contains(" kn | ALT 820 ft | AGL 0 ft", lines[flight]);
            int menu = GameRun.Find(lines, "Main menu", flight);
            Assert.Contains("Show Instructions:  ON | Reset Flight | Exit Game", lines[menu]);
            int plane = GameRun.Find(lines, "Instrument display:  Large", menu);
            Assert.Contains("Plane Start Position:  Runway 33", lines[plane]);
            int none = GameRun.Find(lines, "Instrument display:  None", plane);
            Assert.DoesNotContain("HDG", lines[none]);
        }

        [Fact]
        public void LoadScreenOffersOnlySlotsOfThisIslandAndTheExample()
        {
            string folder = Path.Combine(GameRun.NewSavedGames(), "FlightAdventure");
            Directory.CreateDirectory(folder);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, "FileDescriptions"))))
            {
                // ten names, then the island of each slot: 1 small, 2 large, 0 empty
                string[] descriptions = { "OnSmall", "OnLarge", "", "", "", "", "", "", "", "", "1", "2", "0", "0", "0", "0", "0", "0", "0", "0" };
                foreach (string text in descriptions)
                {
                    writer.Write(text);
                }
            }
            // replay, options, Load Replay; slot 0, slot 1 (A refused), back up twice to the example, A
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "Back\n*5\nX\n*5\nDPadDown\n*3\nDPadDown\n*3\nDPadDown\n*3\nA\n*5\nDPadDown\n*5\nA\n*5\nDPadUp\n*5\nDPadUp\n*5\nA\n*5\n");

            int small = GameRun.Find(lines, "Select Load Slot:", 0);
            Assert.Contains("| Load Replay |", lines[small]);
            int large = GameRun.Find(lines, "Select Load Slot:", small + 1);
            Assert.DoesNotContain("| Load Replay |", lines[large]);
            int example = GameRun.Find(lines, "Select Load Slot:", GameRun.Find(lines, "Select Load Slot:", large + 1) + 1);
            Assert.Contains("| Load Replay |", lines[example]);
            Assert.True(GameRun.Find(lines, "Loading replay ...", large) > example);
        }
    }
}
