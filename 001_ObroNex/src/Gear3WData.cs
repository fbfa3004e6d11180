/*
 * Holds the positions and properties of a three-wheel gear and copies them to and from a flat byte
 * array as 36 consecutive 4-byte floats. The wheel properties are radius, mass and width per
 * wheel, and each wheel has upper and lower shock absorber points. GetBytes and SetBytes walk the
 * fields in the same fixed order, so a block written by one is read back field for field by the
 * other. GetNumberOfBytes gives the block's fixed size of 144 bytes, so a caller can size the
 * buffer and step past the block.
 */
namespace ObroNex
{
    using Microsoft.Xna.Framework;
    using System;

    /// <summary>
    /// Every member is a public field, and Vector3 is a struct, so SetBytes can assign each X, Y
    /// and Z component directly on the field.
    /// </summary>
    public class Gear3WData
    {
        /// <summary>
        /// These three vectors fill the first 36 bytes of the block, left then right then front,
        /// each written as X, Y, Z.
        /// </summary>
        public Vector3 vDesignCoordinatesWheelLeft_ac;
        public Vector3 vDesignCoordinatesWheelRight_ac;
        public Vector3 vDesignCoordinatesWheelFront_ac;

        /// <summary>
        /// The nine scalars come after the three position vectors in the order radius, mass, width,
        /// each as left, right, front, and fill bytes 36 to 71.
        /// </summary>
        public float RadiusWheelLeft;
        public float RadiusWheelRight;
        public float RadiusWheelFront;
        public float MassWheelLeft;
        public float MassWheelRight;
        public float MassWheelFront;
        public float WidthWheelLeft;
        public float WidthWheelRight;
        public float WidthWheelFront;

        /// <summary>
        /// The six shock absorber points are serialized last, in the order declared here, and fill
        /// bytes 72 to 143.
        /// </summary>
        public Vector3 vDCShockAbsorberWheelLeftUpper_ac;
        public Vector3 vDCShockAbsorberWheelLeftLower_ac;
        public Vector3 vDCShockAbsorberWheelRightUpper_ac;
        public Vector3 vDCShockAbsorberWheelRightLower_ac;
        public Vector3 vDCShockAbsorberWheelFrontUpper_ac;
        public Vector3 vDCShockAbsorberWheelFrontLower_ac;

        /// <summary>
        /// Returns a constant that does not depend on field values: 36 bytes for the three position
        /// vectors, 36 for the nine scalars and 72 for the six shock absorber vectors, 144 in
        /// total. Adding a field means changing this together with GetBytes and SetBytes.
        /// </summary>
        public int GetNumberOfBytes()
        {
            int NumberOfBytes = 0;
            NumberOfBytes += 4 * 3 * 3;
            NumberOfBytes += 4 * 3 * 3;
            NumberOfBytes += 4 * 3 * 3 * 2;
            return NumberOfBytes;
        }
        /// <summary>
        /// Writes all 36 floats from index onward with BitConverter, which uses the machine's byte
        /// order, so the block reads back correctly only where endianness matches. The array needs
        /// at least index + 144 bytes, otherwise CopyTo throws with the earlier floats already
        /// written.
        /// </summary>
        public int GetBytes(ref byte[] b, int index)
        {
            BitConverter.GetBytes(vDesignCoordinatesWheelLeft_ac.X).CopyTo(b, index);
            // i is the offset from index of the next float; it starts at 4 because the first X
            // went to index itself.
            int i = 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelLeft_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelLeft_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDesignCoordinatesWheelRight_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelRight_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelRight_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDesignCoordinatesWheelFront_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelFront_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDesignCoordinatesWheelFront_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(RadiusWheelLeft).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(RadiusWheelRight).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(RadiusWheelFront).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(MassWheelLeft).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(MassWheelRight).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(MassWheelFront).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(WidthWheelLeft).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(WidthWheelRight).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(WidthWheelFront).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelLeftUpper_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelLeftUpper_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelLeftUpper_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelLeftLower_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelLeftLower_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelLeftLower_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelRightUpper_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelRightUpper_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelRightUpper_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelRightLower_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelRightLower_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelRightLower_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelFrontUpper_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelFrontUpper_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelFrontUpper_ac.Z).CopyTo(b, index + i);
            i += 4;

            BitConverter.GetBytes(vDCShockAbsorberWheelFrontLower_ac.X).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelFrontLower_ac.Y).CopyTo(b, index + i);
            i += 4;
            BitConverter.GetBytes(vDCShockAbsorberWheelFrontLower_ac.Z).CopyTo(b, index + i);
            i += 4;
            // Returns the fixed size rather than i; both are 144 because exactly 36 floats are
            // written.
            return GetNumberOfBytes();
        }
        /// <summary>
        /// Reads the 36 floats in the order GetBytes wrote them, overwrites every field, and
        /// returns the bytes consumed so a caller can move to the next block. An array shorter than
        /// index + 144 makes ToSingle throw, with the fields read before that point already
        /// changed.
        /// </summary>
        public int SetBytes(ref byte[] b, int index)
        {
            vDesignCoordinatesWheelLeft_ac.X = BitConverter.ToSingle(b, index);
            int i = 4;
            vDesignCoordinatesWheelLeft_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDesignCoordinatesWheelLeft_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDesignCoordinatesWheelRight_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDesignCoordinatesWheelRight_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDesignCoordinatesWheelRight_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDesignCoordinatesWheelFront_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDesignCoordinatesWheelFront_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDesignCoordinatesWheelFront_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            // Offset 36: the scalars start right after the three position vectors.
            RadiusWheelLeft = BitConverter.ToSingle(b, index + i);
            i += 4;
            RadiusWheelRight = BitConverter.ToSingle(b, index + i);
            i += 4;
            RadiusWheelFront = BitConverter.ToSingle(b, index + i);
            i += 4;

            MassWheelLeft = BitConverter.ToSingle(b, index + i);
            i += 4;
            MassWheelRight = BitConverter.ToSingle(b, index + i);
            i += 4;
            MassWheelFront = BitConverter.ToSingle(b, index + i);
            i += 4;

            WidthWheelLeft = BitConverter.ToSingle(b, index + i);
            i += 4;
            WidthWheelRight = BitConverter.ToSingle(b, index + i);
            i += 4;
            WidthWheelFront = BitConverter.ToSingle(b, index + i);
            i += 4;

            // Offset 72: the shock absorber points follow the nine scalars.
            vDCShockAbsorberWheelLeftUpper_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelLeftUpper_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelLeftUpper_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDCShockAbsorberWheelLeftLower_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelLeftLower_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelLeftLower_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDCShockAbsorberWheelRightUpper_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelRightUpper_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelRightUpper_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDCShockAbsorberWheelRightLower_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelRightLower_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelRightLower_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDCShockAbsorberWheelFrontUpper_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelFrontUpper_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelFrontUpper_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;

            vDCShockAbsorberWheelFrontLower_ac.X = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelFrontLower_ac.Y = BitConverter.ToSingle(b, index + i);
            i += 4;
            vDCShockAbsorberWheelFrontLower_ac.Z = BitConverter.ToSingle(b, index + i);
            i += 4;
            // i is now 4 * 36 = 144, the same value GetNumberOfBytes returns.
            return i;
        }
    }
}
