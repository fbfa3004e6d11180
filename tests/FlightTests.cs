using Microsoft.Xna.Framework;
using Xunit;

namespace GalveTec.Tests
{
    [Collection("Console")]
    public class FlightTests
    {
        [Fact]
        public void FullPowerAndBackStickTakeOffFromRunway33()
        {
            GameRun.NewSavedGames();
            // the README's example
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "DPadUp *50\n*300\nRightThumb=0,-0.8 *600\n");

            int run = GameRun.Find(lines, "PWR 100 %", 0);
            Assert.Contains("HDG 32", lines[run]);
            Assert.True(Value(lines[run], "IAS ") < 10);
            int fast = FindAtLeast(lines, "IAS ", 40, run);
            Assert.Equal(0, Value(lines[fast], "AGL "));
            int liftOff = FindAtLeast(lines, "AGL ", 5, fast);
            Assert.InRange(Value(lines[liftOff], "IAS "), 50, 70);
            Assert.True(FindAtLeast(lines, "AGL ", 50, liftOff) > liftOff);
        }

        [Fact]
        public void YCyclesTheCameraAndTheFreeCameraTakesLeftStickClickAndB()
        {
            GameRun.NewSavedGames();
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + "Y\n*3\nY\n*3\nY\n*3\nLeftStick\n*3\nB\n*3\nY\n*3\n");

            string[] steps = { "View: dynamic camera - stable horizon", "View: static camera - stable horizon", "Free | LS click: Fast | View: free", "Free | LS click: Slow", "Plane | LS click: Slow", "View: inside" };
            int n = 0;
            foreach (string step in steps)
            {
                n = GameRun.Find(lines, step, n);
                Assert.True(n > 0, step);
            }
        }

        [Fact]
        public void ChaseCameraTiltedOverAClimbingPlaneKeepsItsDistance()
        {
            // The chase camera as Game1 drives it: the unit heading of a 63 degree climb, the view
            // turned 80 degrees.
            CameraObject camera = new CameraObject();
            camera.followAircraft = true;
            camera.aircraftDirection = Vector3.Normalize(new Vector3(1f, 2f, 0f));
            camera.AircraftZ = 80f;
            for (int frame = 0; frame < 60; frame++)
            {
                camera.CalculateCamPosition(Quaternion.Identity);
            }

            Assert.Equal(2f, (camera.cameraPosition - camera.aircraftPosition).Length(), 3);
            Assert.Equal(1f, camera.cameraLookAtDirection.Length(), 3);
        }

        [Fact]
        public void ATreeBesideTheRunwayWrecksThePlaneAndAOrBGiveANewOne()
        {
            GameRun.NewSavedGames();
            // veer left off runway 33 into the row of trees
            string crash = "DPadUp *50\nLeftTrigger=0.5 *90\n*400\n";
            string[] lines = GameRun.Play(GameRun.StartSmallIsland + crash + "A\n*5\n" + crash + "B\n*5\n");

            int n = GameRun.Find(lines, "sound Explo1 play", 0);
            foreach (string button in new string[] { "A", "B" })
            {
                n = GameRun.Find(lines, "A: new plane | B: new plane without fire", n);
                Assert.True(n > 0, button);
                Assert.Contains("sound StartnRunEngine stop", lines[n + 1]);
                n = GameRun.Find(lines, "sound StartnRunEngine play", n);
                Assert.True(n > 0, button);
                Assert.Contains("PWR 1 % |", lines[n + 1]);
                Assert.Contains("DPad Up/Down: Power", lines[n + 1]);
            }
        }

        static int Value(string line, string name)
        {
            int start = line.IndexOf(name) + name.Length;
            return int.Parse(line.Substring(start, line.IndexOf(' ', start) - start));
        }

        static int FindAtLeast(string[] lines, string name, int least, int from)
        {
            for (int n = from; n < lines.Length; n++)
            {
                if (lines[n].Contains(name) && Value(lines[n], name) >= least)
                {
                    return n;
                }
            }
            return -1;
        }
    }
}
