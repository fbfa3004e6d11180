/*
 * Plain data structs for replays: ReplayFrame carries a position, an orientation and several
 * packed uint fields; ReplayRecoverData carries crash state and control settings; ReplayInfo
 * carries a speed and two visibility flags.
 */
#region USING Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GalveTec
{
    public struct ReplayInfo
    {
        public float speed;
        public bool crashVisible;
        public bool crashPlaneVisible;
    }
    public struct ReplayFrame
    {
        public Vector3 Position;
        public Quaternion Orientation;

        public uint Instruments;
        public uint ArtHorizon;
        public uint ControlSurfaces;
        public uint Gear;
        public uint SpeedGroundContact;        
        public uint Flags;
    }

    public struct ReplayRecoverData
    {
        /// <summary>
        /// crashActive, impactActive and crashTime match the Crash fields that
        /// Crash.UpdateFromReplay sets from its arguments.
        /// </summary>
        public bool crash;
        public bool crashActive;
        public bool impactActive;
        public TimeSpan crashTime;
        public Vector3 crashPosition;

        public float powerSetting;
        public float flapsSetting;
        public float trimSetting;
    }
}
