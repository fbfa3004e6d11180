using System;
using System.IO;
using GalveTec;
using Microsoft.Xna.Framework;

namespace MakeData
{
    /// <summary>
    /// The example replay: a take-off from the rw15 start on the small island, recorded with
    /// Replay.Record for 20 s at 30 frames a second and saved with Replay.SaveReplayRegion.
    /// </summary>
    public static class ReplayData
    {
        public static void Write(string fileName)
        {
            Replay replay = new Replay();
            replay.Init();
            AircraftObject plane = new AircraftObject();
            ReplayInfo info = new ReplayInfo();
            info.crashPlaneVisible = true;
            plane.powerPercentage = 1f;

            // Start and heading of rw15 in Game1.PositionAircraft; the nose is model -X.
            Vector3 start = new Vector3(5369.48f, 25.136f, -3788.90f);
            Quaternion heading = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(126.5f));
            Vector3 forward = Vector3.Transform(-Vector3.UnitX, heading);
            float speed = 0f;    // m/s; a scene unit is 10 m
            float distance = 0f;
            float climb = 0f;
            for (int frame = 0; frame < 600; frame++)
            {
                float time = frame / 30f;
                plane.pitch = Math.Min(Math.Max((time - 11f) * 8f, 0f), 8f);
                plane.groundContactFront = time < 11f;
                plane.groundContactLeft = time < 12f;
                plane.groundContactRight = time < 12f;
                plane.frontWheelImpression = plane.groundContactFront ? 0.02f : 0f;
                plane.leftWheelImpression = plane.groundContactLeft ? 0.02f : 0f;
                plane.rightWheelImpression = plane.groundContactRight ? 0.02f : 0f;
                plane.position = start + forward * distance + new Vector3(0f, climb, 0f);
                plane.orientation = heading * Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -MathHelper.ToRadians(plane.pitch));
                info.speed = speed * 3.6f / 1.852216f;
                replay.Record(ref plane, info);
                // Ground roll to 28.8 m/s in 12 s, the nose lifting 8 degrees in the last second,
                // then a climb at 4 m/s.
                if (time < 12f)
                {
                    speed += 2.4f / 30f;
                }
                else
                {
                    climb += 0.4f / 30f;
                }
                distance += speed / 300f;
            }

            FileStream stream = File.Create(fileName);
            BinaryWriter writer = new BinaryWriter(stream);
            replay.SaveReplayRegion(ref writer);
            stream.Close();
        }
    }
}
