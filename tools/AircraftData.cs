using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using ObroNex;
using StbImageWriteSharp;

namespace MakeData
{
    /// <summary>
    /// Flight-model data of the two-seat trainer (VDData_202): design frame in metres, +X aft,
    /// +Y up, +Z left wing, origin at the spinner. Written as the twelve blocks Aircraft.Init
    /// reads, each behind its int32 length, and packed four bytes a pixel as B, G, R, A.
    /// </summary>
    public static class AircraftData
    {
        public static void WritePng(string fileName)
        {
            List<byte[]> blocks = new List<byte[]>();
            // Right wing segments lie at -Z with dihedral +5, left ones at +Z with -5.
            for (int side = -1; side <= 1; side += 2)
            {
                blocks.Add(WingSegment(side, 14f, 0.34f, 0.68f, WingPolars(new int[] { 0 }, 0f, 0f, 0f)));
                blocks.Add(WingSegment(side, 30f, 1.79f, 2.22f, WingPolars(new int[] { 0, 15, 30, 45, 60 }, 0.02f, 0.0008f, 0.06f)));
                blocks.Add(WingSegment(side, 22f, 3.95f, 2.1f, WingPolars(new int[] { -30, -15, 0, 15, 30 }, 0.012f, 0.0006f, 0.06f)));
            }
            // Motor, cockpit (crew and fuel), tail cone: with the rest the centre of gravity comes to
            // x = 2.56, the wing's quarter chord.
            blocks.Add(Structure(175f, new Vector3(1.2f, 0.35f, 0.35f), new Vector3(0.75f, -0.1f, 0f)));
            blocks.Add(Structure(455f, new Vector3(2.4f, 1.0f, 1.1f), new Vector3(2.7f, 0f, 0f)));
            blocks.Add(Structure(45f, new Vector3(3.0f, 0.6f, 0.5f), new Vector3(5.3f, 0f, 0f)));
            // Elevator: whole tailplane at +1.5 incidence (leading edge down). Full aft stick trims
            // the wing to about 12.5 degrees (stall warning); with the wing stalled the tail alone
            // trims it below the 15 degree stall end, so the aircraft does not stay stalled.
            blocks.Add(LiftElement(Element(18f, new Vector3(0.8f, 0.1f, 3.2f), new Vector3(6.9f, -0.1f, 0f), 1.5f, 0f, 0.8f, 2.6f, 3.2f),
                ControlPolars(20, 0.05f, 0.72f)));
            // Rudder: whole fin, dihedral +90 turns its normal to +Z.
            blocks.Add(LiftElement(Element(10f, new Vector3(1.0f, 1.2f, 0.1f), new Vector3(7.0f, 0.8f, 0f), 0f, 90f, 1.0f, 1.3f, 1.2f),
                ControlPolars(22, 0.05f, 0.5f)));
            blocks.Add(Gear());

            int length = 0;
            foreach (byte[] block in blocks)
            {
                length += 4 + block.Length;
            }
            int width = 64;
            int height = (length / 4 + width - 1) / width;
            byte[] data = new byte[width * height * 4];
            int index = 0;
            foreach (byte[] block in blocks)
            {
                BitConverter.GetBytes(block.Length).CopyTo(data, index);
                block.CopyTo(data, index + 4);
                index += 4 + block.Length;
            }

            // Game1.GetTextureBytes unpacks a pixel as B, G, R, A; a PNG pixel is R, G, B, A.
            byte[] pixels = new byte[data.Length];
            for (int i = 0; i < data.Length; i += 4)
            {
                pixels[i] = data[i + 2];
                pixels[i + 1] = data[i + 1];
                pixels[i + 2] = data[i];
                pixels[i + 3] = data[i + 3];
            }
            using (FileStream stream = File.Create(fileName))
            {
                new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            }
        }

        /// <summary>
        /// One wing segment centred at span position z (m from the centre line): chord 1.24 m from
        /// x = 2.25, incidence -2 (leading edge up), dihedral 5 degrees from a root at y = -0.5.
        /// </summary>
        static byte[] WingSegment(int side, float mass, float z, float span, List<PolarData> polars)
        {
            float y = -0.5f + z * 0.0875f;
            ADElementData data = Element(mass, new Vector3(1.24f, 0.16f, span), new Vector3(2.65f, y, side * z), -2f, -side * 5f, 1.24f, 1.24f * span, span);
            data.vDCAerodynamicCenter_ac = new Vector3(2.56f, y, side * z);
            return LiftElement(data, polars);
        }

        static ADElementData Element(float mass, Vector3 dimension, Vector3 position, float incidence, float dihedral, float chord, float surface, float span)
        {
            ADElementData data = new ADElementData();
            data.fMass = mass;
            data.DimensionX = dimension.X;
            data.DimensionY = dimension.Y;
            data.DimensionZ = dimension.Z;
            data.vDesignCoordinates_ac = position;
            data.vDCAerodynamicCenter_ac = position;
            data.fAngleOfIncidence = incidence;
            data.fDihedralAngle = dihedral;
            data.fChordlength = chord;
            data.dReferenceSurface = surface;
            data.Span = span;
            return data;
        }

        static byte[] Structure(float mass, Vector3 dimension, Vector3 position)
        {
            byte[] b = new byte[60];
            Element(mass, dimension, position, 0f, 0f, 0f, 0f, 0f).GetBytes(ref b, 0);
            return b;
        }

        /// <summary>
        /// Composes element data, polar count and polars, reads them into an ADLiftElement and
        /// returns what that element writes back.
        /// </summary>
        static byte[] LiftElement(ADElementData data, List<PolarData> polars)
        {
            int length = data.GetNumberOfBytes() + 4;
            foreach (PolarData p in polars)
            {
                length += p.GetNumberOfBytes();
            }
            byte[] b = new byte[length];
            int index = data.GetBytes(ref b, 0);
            BitConverter.GetBytes(polars.Count).CopyTo(b, index);
            index += 4;
            foreach (PolarData p in polars)
            {
                index += p.GetBytes(ref b, index);
            }

            ADLiftElement element = new ADLiftElement();
            element.Init(ref b, 0);
            byte[] block = new byte[element.GetNumberOfBytes()];
            element.GetBytes(ref block, 0);
            return block;
        }

        /// <summary>
        /// Wing polars, one per deflection d: Cl = 0.25 + 0.085 a + dCl d, rounded off over the
        /// last 5 degrees before the stall end 15 - stallShift d; Cd = 0.022 + 0.048 Cl^2 + dCd |d|.
        /// The flap lift gain tapers above 30 degrees.
        /// </summary>
        static List<PolarData> WingPolars(int[] deflections, float dCl, float dCd, float stallShift)
        {
            List<PolarData> polars = new List<PolarData>();
            foreach (int d in deflections)
            {
                float gain = dCl * (d > 30 ? 30 + (d - 30) * 0.4f : d);
                int stall = (int)Math.Round(15f - stallShift * Math.Max(d, 0));
                PolarData p = new PolarData();
                p.nFlapAngle = d;
                for (int a = -12; a <= stall; a++)
                {
                    float round = a > stall - 5 ? 0.0085f * (a - stall + 5) * (a - stall + 5) : 0f;
                    float cl = 0.25f + 0.085f * a + gain - round;
                    p.AoA.Add(a);
                    p.Cl.Add(cl);
                    p.Cd.Add(0.022f + 0.048f * cl * cl + dCd * Math.Abs(d));
                    p.Cm.Add(-0.03f - 0.001f * d);
                }
                polars.Add(p);
            }
            return polars;
        }

        /// <summary>
        /// Symmetric tail polars for deflections -30..30: Cl = slope (a + tau d), levelled off
        /// toward 1.3, over a = -range..range; Cd = 0.012 + 0.09 Cl^2.
        /// </summary>
        static List<PolarData> ControlPolars(int range, float slope, float tau)
        {
            List<PolarData> polars = new List<PolarData>();
            for (int d = -30; d <= 30; d += 10)
            {
                PolarData p = new PolarData();
                p.nFlapAngle = d;
                for (int a = -range; a <= range; a += 2)
                {
                    float cl = 1.3f * (float)Math.Tanh(slope * (a + tau * d) / 1.3f);
                    p.AoA.Add(a);
                    p.Cl.Add(cl);
                    p.Cd.Add(0.012f + 0.09f * cl * cl);
                    p.Cm.Add(0f);
                }
                polars.Add(p);
            }
            return polars;
        }

        /// <summary>
        /// Tricycle gear: mains 0.4 m behind the centre of gravity, nose wheel ahead of it, wheels
        /// reaching 1.35 m below the design origin (the ground starts put the centre of gravity
        /// 1.36 m over the airport); each strut's upper point 0.5 m above its wheel.
        /// </summary>
        static byte[] Gear()
        {
            Gear3WData g = new Gear3WData();
            g.vDesignCoordinatesWheelLeft_ac = new Vector3(2.95f, -1.16f, 1.3f);
            g.vDesignCoordinatesWheelRight_ac = new Vector3(2.95f, -1.16f, -1.3f);
            g.vDesignCoordinatesWheelFront_ac = new Vector3(0.95f, -1.18f, 0f);
            g.RadiusWheelLeft = 0.19f;
            g.RadiusWheelRight = 0.19f;
            g.RadiusWheelFront = 0.17f;
            g.MassWheelLeft = 12f;
            g.MassWheelRight = 12f;
            g.MassWheelFront = 8f;
            g.WidthWheelLeft = 0.15f;
            g.WidthWheelRight = 0.15f;
            g.WidthWheelFront = 0.12f;
            g.vDCShockAbsorberWheelLeftUpper_ac = g.vDesignCoordinatesWheelLeft_ac + new Vector3(0f, 0.5f, 0f);
            g.vDCShockAbsorberWheelLeftLower_ac = g.vDesignCoordinatesWheelLeft_ac;
            g.vDCShockAbsorberWheelRightUpper_ac = g.vDesignCoordinatesWheelRight_ac + new Vector3(0f, 0.5f, 0f);
            g.vDCShockAbsorberWheelRightLower_ac = g.vDesignCoordinatesWheelRight_ac;
            g.vDCShockAbsorberWheelFrontUpper_ac = g.vDesignCoordinatesWheelFront_ac + new Vector3(0f, 0.5f, 0f);
            g.vDCShockAbsorberWheelFrontLower_ac = g.vDesignCoordinatesWheelFront_ac;
            byte[] b = new byte[g.GetNumberOfBytes()];
            g.GetBytes(ref b, 0);
            return b;
        }
    }
}
