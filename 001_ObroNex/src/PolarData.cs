/*
 * Stores one polar table: a flap angle, two stall-warning angles, and four float lists holding
 * angles of attack and the lift, drag and moment coefficients at those angles. The byte block
 * starts with three 4-byte values, followed by the four lists, each prefixed by its 4-byte element
 * count. GetNumberOfBytes gives the size of that block for the current list lengths.
 */
namespace ObroNex
{
    using System;
    using System.Collections.Generic;

    public class PolarData
    {
        public int nFlapAngle;
        public float LowerStallWarningAoA;
        public float UpperStallWarningAoA;
        public List<float> AoA = new List<float>();
        public List<float> Cl = new List<float>();
        public List<float> Cd = new List<float>();
        public List<float> Cm = new List<float>();

        /// <summary>
        /// Size follows the current list lengths: with 3 entries in each list it is 12 + 4 * (3 * 4
        /// + 4) = 76 bytes.
        /// </summary>
        public int GetNumberOfBytes()
        {
            Int32 Size = 0;
            Size += 4;//nFlapAngle
            Size += 4;//LowerStallWarningAoA
            Size += 4;//UpperStallWarningAoA

            Size += AoA.Count * 4 + 4;
            Size += Cl.Count * 4 + 4;
            Size += Cd.Count * 4 + 4;
            Size += Cm.Count * 4 + 4;
            return Size;
        }

        /// <summary>
        /// The array must already hold GetNumberOfBytes() bytes from index. Each list's length is
        /// written on its own, so lists of different lengths round-trip as they are. The return
        /// value is the computed size.
        /// </summary>
        public int GetBytes(ref byte[] b, int index)
        {
            BitConverter.GetBytes(nFlapAngle).CopyTo(b, index);
            int i = 4;

            BitConverter.GetBytes(LowerStallWarningAoA).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(UpperStallWarningAoA).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(AoA.Count).CopyTo(b, index + i);
            i += 4;
            for (int j = 0; j < AoA.Count; j++)
            {
                BitConverter.GetBytes(AoA[j]).CopyTo(b, index + i);
                i += 4;
            }

            BitConverter.GetBytes(Cl.Count).CopyTo(b, index + i);
            i += 4;
            for (int j = 0; j < Cl.Count; j++)
            {
                BitConverter.GetBytes(Cl[j]).CopyTo(b, index + i);
                i += 4;
            }

            BitConverter.GetBytes(Cd.Count).CopyTo(b, index + i);
            i += 4;
            for (int j = 0; j < Cd.Count; j++)
            {
                BitConverter.GetBytes(Cd[j]).CopyTo(b, index + i);
                i += 4;
            }
            BitConverter.GetBytes(Cm.Count).CopyTo(b, index + i);
            i += 4;
            for (int j = 0; j < Cm.Count; j++)
            {
                BitConverter.GetBytes(Cm[j]).CopyTo(b, index + i);
                i += 4;
            }
            return GetNumberOfBytes();
        }

        /// <summary>
        /// Replaces the four lists with new ones sized by the counts in the block and returns the
        /// bytes consumed, which then equals GetNumberOfBytes. A count of zero or less gives an
        /// empty list, and a count running past the array's end makes ToSingle throw partway
        /// through.
        /// </summary>
        public int SetBytes(ref byte[] b, int index)
        {
            nFlapAngle = BitConverter.ToInt32(b, index);
            int i = 4;

            LowerStallWarningAoA = BitConverter.ToSingle(b, index + i);
            i += 4;

            UpperStallWarningAoA = BitConverter.ToSingle(b, index + i);
            i += 4;

            // Each count is read just before its elements, so the offset of every later count
            // depends on all earlier counts.
            int iCount = BitConverter.ToInt32(b, index + i);
            i += 4;
            AoA = new List<float>();
            for (int j = 0; j < iCount; j++)
            {
                AoA.Add(BitConverter.ToSingle(b, index + i));
                i += 4;
            }

            iCount = BitConverter.ToInt32(b, index + i);
            i += 4;
            Cl = new List<float>();
            for (int j = 0; j < iCount; j++)
            {
                Cl.Add(BitConverter.ToSingle(b, index + i));
                i += 4;
            }
            iCount = BitConverter.ToInt32(b, index + i);
            i += 4;
            Cd = new List<float>();
            for (int j = 0; j < iCount; j++)
            {
                Cd.Add(BitConverter.ToSingle(b, index + i));
                i += 4;
            }

            iCount = BitConverter.ToInt32(b, index + i);
            i += 4;
            Cm = new List<float>();
            for (int j = 0; j < iCount; j++)
            {
                Cm.Add(BitConverter.ToSingle(b, index + i));
                i += 4;
            }
            return i;
        }
    }
}
