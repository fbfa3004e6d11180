/*
 * Holds one element's mass, size, placement and aerodynamic parameters and copies them to or from
 * a byte buffer. Every value is a 4-byte float, converted by BitConverter in the platform byte
 * order. GetBytes and SetBytes walk the same sequence of offsets, so a record written by one is
 * read back field for field by the other. Any field added or moved has to change both methods and
 * GetNumberOfBytes together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;


namespace ObroNex
{
    public class ADElementData
    {
        public Vector3 vDesignCoordinates_ac = new Vector3(); // [m]
        public float fMass; // [kg]
        public float DimensionX; // [m]
        public float DimensionY; // [m]
        public float DimensionZ; // [m]

        public Vector3 vDCAerodynamicCenter_ac = new Vector3(); // [m]
        public float fAngleOfIncidence; // [deg]
        public float fDihedralAngle; // [deg]
        public float fChordlength; // [m]
        public float dReferenceSurface; // [m^2]
        public float Span; // [m]

        /// <summary>
        /// 16 + 12 + 12 + 20 = 60 bytes, which is 15 floats: four leading scalars, two
        /// three-component vectors and five trailing scalars. This has to match the 60 bytes that
        /// GetBytes writes and SetBytes reads.
        /// </summary>
        public int GetNumberOfBytes()
        {
            int NbOfBytes = 4 * 4;

            // 12 Bytes vector
            NbOfBytes += 3 * 4;
            NbOfBytes += 3 * 4;

            NbOfBytes += 5 * 4;


            return NbOfBytes;
        }
        /// <summary>
        /// The buffer must hold at least index + 60 bytes, and CopyTo throws if it is too short.
        /// The return value comes from GetNumberOfBytes, not from listIndex, but both equal 60.
        /// </summary>
        public int GetBytes(ref byte[] b, int index)
        {
            BitConverter.GetBytes(fMass).CopyTo(b, index);
            int listIndex = 4;

            BitConverter.GetBytes(DimensionX).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(DimensionY).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(DimensionZ).CopyTo(b, index + listIndex);
            listIndex += 4;

            // The serialized order differs from the declaration order: the design coordinates
            // follow the three dimensions and do not come first.
            BitConverter.GetBytes(vDesignCoordinates_ac.X).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(vDesignCoordinates_ac.Y).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(vDesignCoordinates_ac.Z).CopyTo(b, index + listIndex);
            listIndex += 4;

            BitConverter.GetBytes(vDCAerodynamicCenter_ac.X).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(vDCAerodynamicCenter_ac.Y).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(vDCAerodynamicCenter_ac.Z).CopyTo(b, index + listIndex);
            listIndex += 4;

            BitConverter.GetBytes(fAngleOfIncidence).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(fDihedralAngle).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(fChordlength).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(dReferenceSurface).CopyTo(b, index + listIndex);
            listIndex += 4;
            BitConverter.GetBytes(Span).CopyTo(b, index + listIndex);
            listIndex += 4;

            return GetNumberOfBytes();
        }
        /// <summary>
        /// Reads the layout that GetBytes writes, starting at index. BitConverter.ToSingle throws
        /// when fewer than 4 bytes remain at an offset. The returned listIndex is 60, the number of
        /// bytes consumed.
        /// </summary>
        public int SetBytes(ref byte[] b, int index)
        {
            fMass = BitConverter.ToSingle(b, index);

            int listIndex = 4;
            DimensionX = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            DimensionY = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            DimensionZ = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;

            vDesignCoordinates_ac.X = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            vDesignCoordinates_ac.Y = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            vDesignCoordinates_ac.Z = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;

            vDCAerodynamicCenter_ac.X = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            vDCAerodynamicCenter_ac.Y = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            vDCAerodynamicCenter_ac.Z = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;

            fAngleOfIncidence = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            fDihedralAngle = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            fChordlength = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            dReferenceSurface = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;
            Span = BitConverter.ToSingle(b, index + listIndex);
            listIndex += 4;

            return listIndex;
        }
    }
}
