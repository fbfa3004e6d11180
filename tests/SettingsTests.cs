/*
 * Plays scripted pad input through GameRun and checks what the game shows and stores. Settings
 * closed with B or saved on exit must hold at the next start. Start position must cycle through
 * all ten places and wrap, and a German culture must give German menus. Each test starts from
 * GameRun.NewSavedGames. The first test also reads the saved settings file directly at fixed byte
 * offsets.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsClosedWithBAreLoadedAtTheNextStart()
        {
            // The settings file lives in the FlightAdventure folder under the fresh saved-games
            // root.
            string file = Path.Combine(GameRun.NewSavedGames(), "FlightAdventure", "UserSettings");
            // stick layout; seat moved and cancelled, instrument display, rumble; sun moved and
            // cancelled, wireframe; music track; instructions; B closes
            GameRun.Play(GameRun.StartSmallIsland + "Start\n\nA\n\nA\n\nB\n\nDPadDown\n\nA\n\nA\n\nRightShoulder *5\nB\n\n"
                + "DPadDown\n\nDPadDown\n\nA\n\nDPadDown\n\nA\n\nB\n\nDPadDown\n\nA\n\nA\n\nDPadUp *5\nB\n\nDPadDown\n\nA\n\nB\n\n"
                + "DPadDown\n\nA\n\nDPadDown\n\nDPadDown\n\nA\n\nB\n\nDPadDown\n\nA\n\nB\n\n");
            // the cancelled seat and sun keep their defaults: head X at byte 5, sun X at byte 36
            byte[] saved = File.ReadAllBytes(file);
            // Both floats are read little-endian with BitConverter, matching the values a fresh
            // settings record holds.
            Assert.Equal(2.889f, BitConverter.ToSingle(saved, 5));
            Assert.Equal(-0.47f, BitConverter.ToSingle(saved, 36));

            // The second run only opens each submenu and backs out, so every value it shows must
            // come from the file the first run wrote.
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "Start\n\nA\n\nB\n\nDPadDown\n\nA\n\nB\n\nDPadDown\n\nA\n\nB\n\nDPadDown\n\nA\n\n");
            int menu = GameRun.Find(lines, "Main menu", 0);
            Assert.Contains("Show Instructions:  OFF", lines[menu]);
            Assert.True(GameRun.Find(lines, "Stick Layout:  Right Flyer", menu) > menu);
            Assert.Contains("Instrument display:  Medium | Controller Rumble:  OFF", lines[GameRun.Find(lines, "Controller Rumble:", menu)]);
            Assert.Contains("Wireframe Display:  ON", lines[GameRun.Find(lines, "Wireframe Display:", menu)]);
            Assert.Contains("Music:  Track 2", lines[GameRun.Find(lines, "Music:", menu)]);
        }

        [Fact]
        public void StartPositionCyclesThroughAllTenAndResetFlightAndExitUseIt()
        {
            GameRun.NewSavedGames();
            string press = "";
            // Eleven presses step through all ten positions and wrap back to the first.
            for (int n = 0; n < 11; n++)
            {
                press += "A\n\n";
            }
            // airplane menu, start position eleven times, back, reset flight; then exit from the menu
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "Start\n\nDPadDown\n\nA\n\nDPadDown\n\n" + press
                + "B\n\nDPadDown\n\nDPadDown\n\nDPadDown\n\nDPadDown\n\nA\n*5\nStart\n\nDPadDown\n\nA\n*5\n");

            // The listing starts from the default position, Runway 33, and each position is
            // searched for after the previous match, so the order is enforced.
            int line = GameRun.Find(lines, "Plane Start Position:  Runway 33", 0);
            string[] positions = { "Hangar Apron 1", "Hangar Apron 2", "Apron 1", "Apron 2", "Apron 3", "Final 15", "Valley 1", "Valley 2", "Runway 15", "Runway 33", "Hangar Apron 1" };
            foreach (string position in positions)
            {
                line = GameRun.Find(lines, "Plane Start Position:  " + position + " |", line + 1);
                Assert.True(line > 0, position);
            }
            // the hangar aprons face 234 degrees, the runway 324
            int reset = GameRun.Find(lines, "Start: Menu", line);
            Assert.Contains("HDG 234", lines[reset]);
            // The next-to-last output line is the menu shown after Exit Game was chosen.
            Assert.Contains("Reset Flight | Instruments13 | Exit Game", lines[lines.Length - 2]);

            // exit saved the settings: the next start puts the aircraft on the hangar apron
            lines = GameRun.Play(GameRun.StartSmallIsland);
            Assert.True(GameRun.Find(lines, "HDG 234", 0) > 0);
        }

        [Fact]
        public void GermanCultureShowsTheGameInGerman()
        {
            GameRun.NewSavedGames();
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo uiCulture = CultureInfo.CurrentUICulture;
            string[] lines;
            // The culture is swapped only for this run and restored in finally, so other tests
            // keep the original culture even if Play throws.
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                lines = GameRun.Play(GameRun.StartSmallIsland + "Start\n\n");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
            Assert.True(GameRun.Find(lines, "Waehlen Sie eine Landschaft | Kleine Karte | Grosse Karte", 0) > 0);
            int menu = GameRun.Find(lines, "Haupt Menue", 0);
            Assert.Contains("| Steuerung Einstellung | Flugzeug Menue | Landschafts Menue | Ton Menue | Anleitung zeigen:  AN |", lines[menu]);
            Assert.Contains("| Spiel beenden |", lines[menu]);
        }
    }
}
