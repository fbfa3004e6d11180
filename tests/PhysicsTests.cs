/*
 * Drives the physics library the way the game does: it loads the aircraft from the VDData_202
 * texture bytes, places it with InitializeSimulation and advances it in fixed steps against a flat
 * ground height. Each test sets controls through the aircraft's properties, runs a number of steps
 * and checks state such as ground contact, attitude, stall warning or landing quality. Two tests
 * exercise the black box channels without an aircraft. The last builds a lift element from
 * serialised polars and reads its coefficients back through GetForcesMoment, using a fixed 20 m/s
 * flow.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObroNex;
using Xunit;

namespace GalveTec.Tests
{
    /// <summary>
    /// The physics library driven as Game1 drives it: the shipped VDData_202 texture, ground
    /// heights in physics units (10 x scene) and a step of 1/30 s.
    /// </summary>
    [Collection("Console")]
    public class PhysicsTests
    {
        /// <summary>
        /// The ground height in physics units, which is the airport's scene height of 25 times 10.
        /// Run passes it as all three ground heights.
        /// </summary>
        const float Runway = 250f;
        /// <summary>
        /// Each step is 1/30 s, so 30 steps are one second and 300 steps are ten.
        /// </summary>
        const float Step = 0.0333333333f;

        [Fact]
        public void AtRestItSettlesOnItsGear()
        {
            Aircraft aircraft = OnRunway();
            Run(aircraft, 150);
            float pitch = aircraft.Pitch;
            Run(aircraft, 150);

            // After 10 s at rest the aircraft must still touch the ground with the same count of
            // contacts that the full-power run holds while rolling.
            Assert.Equal(7, aircraft.nGroundContact);
            Assert.InRange(aircraft.Gear.WheelLeft.dLen_ac, -0.15f, -0.02f);
            Assert.InRange(aircraft.Gear.WheelFront.dLen_ac, -0.15f, -0.02f);
            // The pitch measured after 5 s may drift by no more than 0.2 over the next 5 s, which
            // shows the aircraft has settled.
            Assert.InRange(aircraft.Pitch - pitch, -0.2f, 0.2f);
            Assert.Equal(Polars.EStallWarning.None, aircraft.eStallWarning);
        }

        [Fact]
        public void AtFullPowerOnTheRunwayItAcceleratesLiftsOffAndClimbs()
        {
            Aircraft aircraft = OnRunway();
            aircraft.Thrust_ac = new Vector3(aircraft.ThrustMax_ac.X, 0, 0);
            Run(aircraft, 300);
            Assert.Equal(7, aircraft.nGroundContact);
            // Velocity_ac.X is negative when moving forward, so its negation is the forward speed.
            Assert.True(-aircraft.Velocity_ac.X > 15f);

            // Back stick (pull is negative) from 25 m/s, as Game1 passes -aircraft.elevator.
            while (-aircraft.Velocity_ac.X < 25f)
            {
                Run(aircraft, 1);
            }
            aircraft.ElevatorDeflection = -10f;
            // 900 steps are 30 s of climbing with the stick held back.
            Run(aircraft, 900);

            Assert.Equal(0, aircraft.nGroundContact);
            // The margin is in physics units above the Runway height.
            Assert.True(aircraft.Position_wd.Y - Runway > 30f);
        }

        [Fact]
        public void AtAHighAngleOfAttackTheStallWarningComes()
        {
            Aircraft aircraft = InFlight(new Vector3(-35f, 0, 0), 1000f, Quaternion.Identity);
            // Thrust is set to 2 % of the maximum so that the speed bleeds off as the nose comes
            // up.
            aircraft.Thrust_ac = new Vector3(0.02f * aircraft.ThrustMax_ac.X, 0, 0);
            Run(aircraft, 30);
            Assert.Equal(Polars.EStallWarning.None, aircraft.eStallWarning);

            aircraft.ElevatorDeflection = -15f;
            bool warned = false;
            // The loop stops on the first step that shows any warning, or after 150 steps (5 s).
            for (int i = 0; i < 150 && !warned; i++)
            {
                Run(aircraft, 1);
                warned = aircraft.eStallWarning != Polars.EStallWarning.None;
            }

            Assert.True(warned);
            Assert.True(aircraft.AoALeftWingAileron > 11.0);
        }

        [Fact]
        public void AGentleTouchdownRatesBetterThanAHardOne()
        {
            Aircraft gentle = Landing(0.5f);
            Aircraft hard = Landing(5f);

            Assert.Equal(QualityOfLanding.QoL.good, gentle.QoL.GetQualityOfLanding());
            // The same approach at a sink of 0.5 rates good, while a sink of 5 rates fatal, and
            // the score must order the two the same way.
            Assert.Equal(QualityOfLanding.QoL.fatal, hard.QoL.GetQualityOfLanding());
            Assert.True(gentle.QoL.nScore > hard.QoL.nScore);
        }

        [Fact]
        public void ClimbingFiveMetresAboveTheTouchdownClearsTheLandingRecord()
        {
            Aircraft aircraft = OnRunway();
            Run(aircraft, 30);
            Assert.NotEqual(QualityOfLanding.QoL.nd, aircraft.QoL.GetQualityOfLanding());

            // The aircraft is re-initialised 6 units above its resting position, keeping its
            // orientation and a forward speed of 40. One step is then enough to reset the record
            // to nd.
            aircraft.InitializeSimulation(new Vector3(-40f, 0, 0), Vector3.Zero, aircraft.Position_wd + new Vector3(0, 6f, 0), aircraft.qOrientation_ac2wd);
            Run(aircraft, 1);

            Assert.Equal(QualityOfLanding.QoL.nd, aircraft.QoL.GetQualityOfLanding());
        }

        [Fact]
        public void StickRightRollsTheAircraftRight()
        {
            Aircraft aircraft = InFlight(new Vector3(-45f, 0, 0), 1000f, Quaternion.Identity);
            aircraft.AileronsDeflection = 15f;
            Run(aircraft, 45);

            // Roll below zero is the right wing down.
            Assert.True(aircraft.Roll < -5f);
        }

        [Fact]
        public void TrimMovesTheElevatorAsFarAsTheSameCommand()
        {
            Aircraft trimmed = InFlight(new Vector3(-40f, 0, 0), 1000f, Quaternion.Identity);
            trimmed.Trim = 5f;
            Aircraft commanded = InFlight(new Vector3(-40f, 0, 0), 1000f, Quaternion.Identity);
            commanded.ElevatorDeflection = 5f;
            Run(trimmed, 60);
            Run(commanded, 60);

            // Pitch is compared to 3 decimals after 2 s, so a Trim of 5 must act like an
            // ElevatorDeflection of 5.
            Assert.Equal(commanded.Pitch, trimmed.Pitch, 3);
        }

        [Fact]
        public void BlackBoxChannelsComeOutAsItsTable()
        {
            VDBlackBox box = new VDBlackBox();
            box.Active = true;
            box.Time.Add(0.5f);
            box.Velocity.Add(31.25f);
            box.ElevatorDeflection.Add(-4f);
            box.Time.Add(0.75f);
            // ReleaseBlackBox writes the file that is read below.
            box.ReleaseBlackBox();

            // The path is a Windows one; elsewhere it is one file name in the working folder.
            string fileName = "C:\\Users\\SampleUser\\Desktop\\SimData\\BB.txt";
            string[] lines = File.ReadAllLines(fileName);
            File.Delete(fileName);

            // The file has a header line and then one row for each slot of the channel capacity,
            // so rows are written beyond the two times added here.
            Assert.Equal(1 + box.Time.Maximum, lines.Length);
            Assert.StartsWith("Time Velocity RWAileronCl", lines[0]);
            string[] row = lines[1].Split(' ');
            Assert.Equal(24, row.Length);
            Assert.Equal(0.5f, float.Parse(row[0]));
            Assert.Equal(31.25f, float.Parse(row[1]));
            // Field 19 of a row holds the elevator deflection channel.
            Assert.Equal(-4f, float.Parse(row[19]));
            Assert.Equal(0.75f, float.Parse(lines[2].Split(' ')[0]));
        }

        [Fact]
        public void BlackBoxChannelOverwritesItsOldestValueWhenFull()
        {
            BBList channel = new BBList();
            // Maximum + 1 values, 0 to Maximum, are added to a channel that holds Maximum values.
            for (int i = 0; i <= channel.Maximum; i++)
            {
                channel.Add(i);
            }

            Assert.Equal(channel.Maximum, channel._List.Count);
            Assert.Equal((float)channel.Maximum, channel._List[0]);
            // The last value replaced the oldest in slot 0, while slot 1 still holds 1, so a full
            // channel overwrites in place and does not shift.
            Assert.Equal(1f, channel._List[1]);
        }

        [Fact]
        public void LiftElementReadBackGivesTheCoefficientsOfItsPolars()
        {
            // Flat element, 2 m2, chord 1 m; polars at flap 0 and 20, AoA -4..8, Cl = 0.3 + 0.1 AoA
            // (+0.4 at flap 20), Cd 0.02 (0.04), Cm 0.1 (0).
            ADElementData data = new ADElementData();
            data.fAngleOfIncidence = 0f;
            data.dReferenceSurface = 2f;
            data.fChordlength = 1f;
            PolarData flap0 = Polar(0, 0f, 0.02f, 0.1f);
            PolarData flap20 = Polar(20, 0.4f, 0.04f, 0f);
            // The layout is the element data, then a 4-byte polar count, then each polar in turn.
            // Init reads it all back from offset 0.
            byte[] bytes = new byte[data.GetNumberOfBytes() + 4 + flap0.GetNumberOfBytes() + flap20.GetNumberOfBytes()];
            int index = data.GetBytes(ref bytes, 0);
            BitConverter.GetBytes(2).CopyTo(bytes, index);
            index += 4;
            index += flap0.GetBytes(ref bytes, index);
            flap20.GetBytes(ref bytes, index);
            ADLiftElement element = new ADLiftElement();
            element.Init(ref bytes, 0);

            Polars.EStallWarning warning;
            float drag;
            // Between table points 0 and 4, away from both stall ends.
            Assert.Equal(0.5f, Coefficient(element, 2f, 0f, out drag, out warning), 3);
            Assert.Equal(0.02f, drag, 3);
            Assert.Equal(Polars.EStallWarning.None, warning);
            // Between the flap polars 0 and 20.
            Assert.Equal(0.7f, Coefficient(element, 2f, 10f, out drag, out warning), 3);
            // Flap 10 lies halfway between the two polars, so Cd is (0.02 + 0.04) / 2 = 0.03, and
            // Cl at 2 degrees is (0.5 + 0.9) / 2 = 0.7.
            Assert.Equal(0.03f, drag, 3);
            // Within 4 degrees of the upper stall end: values still given, with a warning.
            Assert.Equal(0.9f, Coefficient(element, 6f, 0f, out drag, out warning), 3);
            Assert.Equal(Polars.EStallWarning.PreStall, warning);
            // Beyond either stall end: no lift and no drag.
            Assert.Equal(0f, Coefficient(element, 9f, 0f, out drag, out warning));
            Assert.Equal(0f, drag);
            Assert.Equal(Polars.EStallWarning.Stall, warning);
            // -5 is one degree below the lowest tabled angle of attack of -4, here on the flap 20
            // polar.
            Assert.Equal(0f, Coefficient(element, -5f, 20f, out drag, out warning));
            Assert.Equal(Polars.EStallWarning.Stall, warning);

            // The pitching moment about the span: Cm 0.1 * 0.5 * 1.225 * 20^2 * 2 m2 * 1 m; a flow
            // along the span gives no lift.
            Vector3 lift, dragForce, moment;
            float cl;
            element.GetForcesMoment(out lift, out dragForce, out moment, out cl, out warning, new Vector3(-20f, 0, 0), Vector3.Zero, 0f, true);
            // That product is 0.1 * 245 * 2 * 1 = 49, and it comes out as negative Z.
            Assert.Equal(-49f, moment.Z, 2);
            element.GetForcesMoment(out lift, out dragForce, out moment, out cl, out warning, new Vector3(0, 0, -20f), Vector3.Zero, 0f, true);
            Assert.Equal(Vector3.Zero, lift);
        }

        static Aircraft Load()
        {
            Game1 game = new Game1();
            Texture2D texture = game.Content.Load<Texture2D>("VDData_202");
            byte[] bytes = game.GetTextureBytes(texture);
            Aircraft aircraft = new Aircraft();
            aircraft.Init(ref bytes, 0);
            return aircraft;
        }

        /// <summary>
        /// The rw15 ground start: scene height 25.136 over the airport at 25.
        /// </summary>
        static Aircraft OnRunway()
        {
            Aircraft aircraft = Load();
            // The scene position is multiplied by 10 into physics units, and the aircraft is
            // turned 126.5 degrees about Y.
            aircraft.InitializeSimulation(Vector3.Zero, Vector3.Zero, new Vector3(5369.48f, 25.136f, -3788.90f) * 10f, Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(126.5f)));
            return aircraft;
        }

        static Aircraft InFlight(Vector3 velocity, float height, Quaternion orientation)
        {
            Aircraft aircraft = Load();
            // The flight starts above the rw15 start at the given physics height over Runway.
            aircraft.InitializeSimulation(velocity, Vector3.Zero, new Vector3(53694.8f, Runway + height, -37889f), orientation);
            return aircraft;
        }

        /// <summary>
        /// Flaps 30, idle, nose 8 degrees up and held there, 28 m/s over the ground, wheels about 0.2 m
        /// above the runway and sinking at the given rate; then 10 s of rolling out.
        /// </summary>
        static Aircraft Landing(float sink)
        {
            // A negative angle about Z raises the nose, since forward is -X.
            Quaternion noseUp = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -MathHelper.ToRadians(8f));
            // The world velocity (-28, -sink, 0) is rotated into the aircraft frame with the
            // conjugate of the orientation.
            Vector3 velocity = Vector3.Transform(new Vector3(-28f, -sink, 0), Quaternion.Conjugate(noseUp));
            Aircraft aircraft = InFlight(velocity, 1.55f, noseUp);
            aircraft.FlapsDeflection = 30f;
            aircraft.Thrust_ac = new Vector3(0.02f * aircraft.ThrustMax_ac.X, 0, 0);
            aircraft.ElevatorDeflection = -9f;
            Run(aircraft, 300);
            return aircraft;
        }

        static void Run(Aircraft aircraft, int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                aircraft.SimulationStep(Step, Runway, Runway, Runway);
            }
        }

        static PolarData Polar(int flap, float clOffset, float cd, float cm)
        {
            PolarData polar = new PolarData();
            polar.nFlapAngle = flap;
            // This gives four points at AoA -4, 0, 4 and 8. With no offset, Cl runs from 0.3 - 0.4
            // = -0.1 up to 0.3 + 0.8 = 1.1.
            for (int aoa = -4; aoa <= 8; aoa += 4)
            {
                polar.AoA.Add(aoa);
                polar.Cl.Add(0.3f + 0.1f * aoa + clOffset);
                polar.Cd.Add(cd);
                polar.Cm.Add(cm);
            }
            return polar;
        }

        /// <summary>
        /// Lift coefficient (and drag coefficient from the drag force) at the angle of attack,
        /// from a 20 m/s flow.
        /// </summary>
        static float Coefficient(ADLiftElement element, float angleOfAttack, float flap, out float drag, out Polars.EStallWarning warning)
        {
            float a = MathHelper.ToRadians(angleOfAttack);
            Vector3 lift, dragForce, moment;
            float cl;
            // The flow of 20 arrives along -X tilted down by the angle, which gives that angle of
            // attack on the flat element.
            element.GetForcesMoment(out lift, out dragForce, out moment, out cl, out warning, new Vector3(-20f * (float)Math.Cos(a), -20f * (float)Math.Sin(a), 0), Vector3.Zero, flap, true);
            // The drag coefficient is the drag force over dynamic pressure times area: 0.5 * 1.225
            // * 20^2 = 245, times 2 m2 = 490.
            drag = dragForce.Length() / (0.5f * 1.225f * 400f * 2f);
            return cl;
        }
    }
}
