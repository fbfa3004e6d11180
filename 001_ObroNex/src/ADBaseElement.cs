/*
 * Builds an element from one serialized record. Init reads the element data at a byte offset and
 * then derives a box-shaped inertia from its mass and dimensions. GetBytes and GetNumberOfBytes
 * hand off to that data record.
 */
using System.Text;
using Microsoft.Xna.Framework;

namespace ObroNex
{
    public class ADBaseElement
    {
        public ADElementData ADElementData;

        public Vector3 vCGCoordinates_ac = new Vector3(); // [m]
        public Vector3 vLocalInertia = new Vector3(); // [kgm^2]
        public Vector3 vCGAerodynamicCenter_ac = new Vector3(); // [m]

        /// <summary>
        /// The order matters because CalculateLocalInertia reads ADElementData, so
        /// ReadADElementData must run first.
        /// </summary>
        public void Init(ref byte[] b, int index)
        {
            this.ReadADElementData(ref b, index);
            this.CalculateLocalInertia();
        }
        public void GetBytes(ref byte[] b, int index)
        {
            this.ADElementData.GetBytes(ref b, index);
        }
        public int GetNumberOfBytes()
        {
            return ADElementData.GetNumberOfBytes();
        }

        protected void ReadADElementData(ref byte[] b, int index)
        {
            this.ADElementData = new ADElementData();
            this.ADElementData.SetBytes(ref b, index);
        }
        /// <summary>
        /// These are the moments of inertia of a solid cuboid about its own center: mass/12 times
        /// the sum of the squares of the two other dimensions. For example, mass 12 kg with
        /// DimensionY 1 and DimensionZ 2 gives an X inertia of 1 * (1 + 4) = 5 kgm^2.
        /// </summary>
        protected void CalculateLocalInertia()
        {
            vLocalInertia.X = this.ADElementData.fMass / 12f * (this.ADElementData.DimensionY * this.ADElementData.DimensionY + this.ADElementData.DimensionZ * this.ADElementData.DimensionZ);
            vLocalInertia.Y = this.ADElementData.fMass / 12f * (this.ADElementData.DimensionX * this.ADElementData.DimensionX + this.ADElementData.DimensionZ * this.ADElementData.DimensionZ);
            vLocalInertia.Z = this.ADElementData.fMass / 12f * (this.ADElementData.DimensionX * this.ADElementData.DimensionX + this.ADElementData.DimensionY * this.ADElementData.DimensionY);
        }
    }
    public class ADStructureElement : ADBaseElement
    {
    }
}
