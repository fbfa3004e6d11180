/*
 * Turns one serialized PolarData block into three smooth curves over angle of attack, one each for
 * lift, drag and moment coefficient, and answers coefficient lookups at any angle by evaluating
 * them. Init keeps the PolarData it reads, so GetBytes and GetNumberOfBytes reproduce the same
 * block.
 */
namespace ObroNex
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Linq;

    public class Polar
    {

        private int nFlapAngle;
        /// <summary>
        /// Used only for re-serialization; it is null after the parameterless constructor, so
        /// GetBytes and GetNumberOfBytes then throw.
        /// </summary>
        private PolarData SavePolarData;
        private Curve PolarCl = new Curve();
        private Curve PolarCd = new Curve();
        private Curve PolarCm = new Curve();
        public float MaxAoA { get; set; }
        public float MinAoA { get; set; }

        public Polar(ref byte[] b, int index)
        {
            Init(ref b, index);
        }
        /// <summary>
        /// Leaves the curves empty and MaxAoA and MinAoA at 0; Polars uses such instances only as
        /// placeholders.
        /// </summary>
        public Polar()
        {
        }
        public void Init(ref byte[] b, int index)
        {
            PolarData PolarData1 = new PolarData();
            PolarData1.SetBytes(ref b, index);
            SavePolarData = PolarData1;
            FinalizeInit(PolarData1);
        }
        public void GetBytes(ref byte[] b, int index)
        {
            SavePolarData.GetBytes(ref b, index);
        }
        public int GetNumberOfBytes()
        {
            return SavePolarData.GetNumberOfBytes();
        }
        public void FinalizeInit(PolarData PolarData1)
        {
            nFlapAngle = PolarData1.nFlapAngle;
            // Max and Min throw InvalidOperationException on an empty AoA list, so a polar needs
            // at least one point.
            MaxAoA = PolarData1.AoA.Max();
            MinAoA = PolarData1.AoA.Min();
            // Point i pairs AoA[i] with Cl[i], Cd[i] and Cm[i]; if any of these lists is shorter
            // than AoA, ElementAt throws.
            for (int i = 0; i < PolarData1.AoA.Count(); i++)
            {
                float x = PolarData1.AoA.ElementAt(i);
                float Cl = PolarData1.Cl.ElementAt(i);
                PolarCl.Keys.Add(new CurveKey(x, Cl));
                float Cd = PolarData1.Cd.ElementAt(i);
                PolarCd.Keys.Add(new CurveKey(x, Cd));
                float Cm = PolarData1.Cm.ElementAt(i);
                PolarCm.Keys.Add(new CurveKey(x, Cm));
            }
            PolarCl.ComputeTangents(CurveTangent.Smooth);
            PolarCd.ComputeTangents(CurveTangent.Smooth);
            PolarCm.ComputeTangents(CurveTangent.Smooth);
        }
        public int GetFlapAngle()
        {
            return nFlapAngle;
        }
        public float GetLiftCoefficient(float AngleofAttack)
        {
            return PolarCl.Evaluate(AngleofAttack);
        }
        public float GetDragCoefficient(float AngleofAttack)
        {
            return PolarCd.Evaluate(AngleofAttack);
        }
        public float GetMomentCoefficient(float AngleofAttack)
        {
            return PolarCm.Evaluate(AngleofAttack);
        }
    }
}
