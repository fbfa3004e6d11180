/*
 * Holds a polar for each available flap angle and gives lift, drag and moment coefficients for any
 * angle of attack and flap setting by linear interpolation between neighbouring polars. Init reads
 * a count and that many Polar blocks, then calls FinalizeInit, which builds per-degree lookup
 * lists from the sorted flap angles. Each coefficient method first clamps the flap into the
 * available range. It then gets the lower polar, the upper polar and the blend factor from
 * GetUpperLowerPolar. GetBytes writes the polars back in the order they were read.
 */
namespace ObroNex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class Polars
    {
        public enum EStallWarning
        {
            None = 0,
            PreStall = 1,
            Stall = 2,
        }

        private List<Polar> LowerPolars = new List<Polar>();
        private List<Polar> UpperPolars = new List<Polar>();
        /// <summary>
        /// Keyed by flap angle; Dictionary.Add in Init throws if two polars have the same flap
        /// angle.
        /// </summary>
        private Dictionary<int, Polar> CalcPolars = new Dictionary<int, Polar>();
        private List<Polar> SavePolars = new List<Polar>();
        private List<int> PolarsFlapAngle = new List<int>();
        private Random Rand = new Random();

        /// <summary>
        /// Margin of angle of attack, in the units of the polar AoA values, inside which
        /// GetCoefficients reports PreStall.
        /// </summary>
        float StallWarningRange = 4.0f;

        public void Init(ref byte[] b, int index)
        {
            int iCount = BitConverter.ToInt32(b, index);
            int i = 4;
            for (int j = 0; j < iCount; j++)
            {
                Polar nextPolar = new Polar(ref b, index + i);
                CalcPolars.Add(nextPolar.GetFlapAngle(), nextPolar);
                PolarsFlapAngle.Add(nextPolar.GetFlapAngle());
                SavePolars.Add(nextPolar);
                // The offset grows by each polar's own block size because PolarData blocks differ
                // in length.
                i += nextPolar.GetNumberOfBytes();
            }
            FinalizeInit();
        }

        public void GetBytes(ref byte[] b, int index)
        {
            BitConverter.GetBytes(SavePolars.Count).CopyTo(b, index);
            int i = 4;
            for (int j = 0; j < SavePolars.Count; j++)
            {
                SavePolars[j].GetBytes(ref b, index + i);
                i += SavePolars[j].GetNumberOfBytes();
            }
        }
        public int GetNumberOfBytes()
        {
            int SizeInBytes = 4;
            for (int j = 0; j < SavePolars.Count; j++)
            {
                SizeInBytes += SavePolars[j].GetNumberOfBytes();
            }
            return SizeInBytes;
        }

        /// <summary>
        /// Fills LowerPolars and UpperPolars with one entry per whole degree from the lowest to the
        /// highest flap angle, so entry k belongs to flap min + k. With polars at 0, 10 and 20,
        /// LowerPolars entries 0–9 hold polar 0, entries 10–19 hold polar 10 and entry 20 holds
        /// polar 20. UpperPolars entry 0 holds polar 0, entries 1–10 hold polar 10 and entries
        /// 11–20 hold polar 20. Both lists end up max - min + 1 long, and with no polars
        /// PolarsFlapAngle[-1] throws.
        /// </summary>
        public void FinalizeInit()
        {
            int nPolars = 0;
            int FlapLower = 0;
            int FlapUpper = 0;
            // The per-degree ranges below rely on the angles being in ascending order.
            PolarsFlapAngle.Sort();

            nPolars = PolarsFlapAngle.Count();
            for (int i = 0; i < nPolars - 1; i++)
            {
                FlapLower = PolarsFlapAngle[i];
                FlapUpper = PolarsFlapAngle[i + 1];
                for (int iFlap = FlapLower; iFlap < FlapUpper; iFlap++)
                {
                    LowerPolars.Add(CalcPolars[PolarsFlapAngle[i]]);
                }
            }
            LowerPolars.Add(CalcPolars[PolarsFlapAngle[nPolars - 1]]);

            UpperPolars.Add(CalcPolars[PolarsFlapAngle[0]]);
            for (int i = 1; i < nPolars; i++)
            {
                FlapLower = PolarsFlapAngle[i - 1];
                FlapUpper = PolarsFlapAngle[i];
                for (int iFlap = FlapLower; iFlap < FlapUpper; iFlap++)
                {
                    UpperPolars.Add(CalcPolars[PolarsFlapAngle[i]]);
                }
            }
        }

        /// <summary>
        /// The result is lower + (upper - lower) * fT. With Cl 0.4 on the lower polar, 0.8 on the
        /// upper one and fT 0.34, it is 0.4 + 0.4 * 0.34 = 0.536. GetUpperLowerPolar replaces both
        /// placeholder Polar objects on every path.
        /// </summary>
        public double GetLiftCoefficient(float AngleOfAttack, float Flap)
        {
            CheckFlapAngle(ref Flap);
            Polar UpperPolar = new Polar();
            Polar LowerPolar = new Polar();
            double fT = 0.0;

            GetUpperLowerPolar(ref UpperPolar, ref LowerPolar, ref fT, Flap);
            return LowerPolar.GetLiftCoefficient(AngleOfAttack) + ((UpperPolar.GetLiftCoefficient(AngleOfAttack) - LowerPolar.GetLiftCoefficient(AngleOfAttack)) * fT);
        }

        public double GetDragCoefficient(float AngleOfAttack, float Flap)
        {
            CheckFlapAngle(ref Flap);
            Polar UpperPolar = new Polar();
            Polar LowerPolar = new Polar();
            double fT = 0.0;

            GetUpperLowerPolar(ref UpperPolar, ref LowerPolar, ref fT, Flap);
            return LowerPolar.GetDragCoefficient(AngleOfAttack) + ((UpperPolar.GetDragCoefficient(AngleOfAttack) - LowerPolar.GetDragCoefficient(AngleOfAttack)) * fT);
        }
        public double GetMomentCoefficient(float AngleOfAttack, float Flap)
        {
            CheckFlapAngle(ref Flap);
            Polar UpperPolar = new Polar();
            Polar LowerPolar = new Polar();
            double fT = 0.0;

            GetUpperLowerPolar(ref UpperPolar, ref LowerPolar, ref fT, Flap);
            return LowerPolar.GetMomentCoefficient(AngleOfAttack) + ((UpperPolar.GetMomentCoefficient(AngleOfAttack) - LowerPolar.GetMomentCoefficient(AngleOfAttack)) * fT);
        }

        /// <summary>
        /// Unlike the single-coefficient methods, this one checks the angle of attack against the
        /// AoA range of both chosen polars before interpolating.
        /// </summary>
        public void GetCoefficients(out float Cl, out float Cd, out float Cm, out EStallWarning eStallWarning, float AngleOfAttack, float Flap)
        {
            CheckFlapAngle(ref Flap);
            eStallWarning = EStallWarning.None;
            Polar UpperPolar = new Polar();
            Polar LowerPolar = new Polar();
            double fT = 0.0;

            GetUpperLowerPolar(ref UpperPolar, ref LowerPolar, ref fT, Flap);
            bool bAboveMaxUpper = AngleOfAttack > UpperPolar.MaxAoA;
            bool bBelowMinUpper = AngleOfAttack < UpperPolar.MinAoA;
            bool bAboveMaxLower = AngleOfAttack > LowerPolar.MaxAoA;
            bool bBelowMinLower = AngleOfAttack < LowerPolar.MinAoA;


            // Outside either polar's range, all three coefficients are 0 and the warning is Stall.
            // An angle exactly at MaxAoA or MinAoA still counts as inside.
            if (bAboveMaxUpper || bAboveMaxLower)
            {
                Cl = 0.0f;
                Cm = 0.0f;
                Cd = 0.0f;
                eStallWarning = EStallWarning.Stall;
                return;
            }
            if (bBelowMinUpper || bBelowMinLower)
            {
                Cl = 0.0f;
                Cm = 0.0f;
                Cd = 0.0f;
                eStallWarning = EStallWarning.Stall;
                return;
            }

            // PreStall applies within StallWarningRange of a bound. With MaxAoA 15, an angle of 12
            // gives 16 > 15 and warns, while 10 gives 14 and does not.
            bool bAboveMaxUpperStallWarning = AngleOfAttack + StallWarningRange > UpperPolar.MaxAoA;
            bool bBelowMinUpperStallWarning = AngleOfAttack - StallWarningRange < UpperPolar.MinAoA;
            bool bAboveMaxLowerStallWarning = AngleOfAttack + StallWarningRange > LowerPolar.MaxAoA;
            bool bBelowMinLowerStallWarning = AngleOfAttack - StallWarningRange < LowerPolar.MinAoA;

            if (bAboveMaxUpperStallWarning || bBelowMinUpperStallWarning || bAboveMaxLowerStallWarning || bBelowMinLowerStallWarning)
            {
                eStallWarning = EStallWarning.PreStall;
            }

            Cl = (float)(LowerPolar.GetLiftCoefficient(AngleOfAttack) + ((UpperPolar.GetLiftCoefficient(AngleOfAttack) - LowerPolar.GetLiftCoefficient(AngleOfAttack)) * fT));
            Cd = (float)(LowerPolar.GetDragCoefficient(AngleOfAttack) + ((UpperPolar.GetDragCoefficient(AngleOfAttack) - LowerPolar.GetDragCoefficient(AngleOfAttack)) * fT));
            Cm = (float)(LowerPolar.GetMomentCoefficient(AngleOfAttack) + ((UpperPolar.GetMomentCoefficient(AngleOfAttack) - LowerPolar.GetMomentCoefficient(AngleOfAttack)) * fT));
        }

        /// <summary>
        /// An integer flap with its own polar returns it with fT left at 0. Otherwise the lower
        /// polar is taken at the flap rounded down and the upper one at the flap rounded up, while
        /// fT uses the unrounded flap. With polars at 0 and 10, flap 3.4 gives fT = 3.4 / 10 = 0.34.
        /// </summary>
        private void GetUpperLowerPolar(ref Polar UpperPolar, ref Polar LowerPolar, ref double fT, float Flap)
        {
            // Convert.ToInt32 rounds to the nearest integer, so the equality holds only for
            // whole-number flaps. A whole flap without its own polar, such as 5 with polars at 0
            // and 10, gets floor = ceiling = 5 and fT = 5 / 10 = 0.5.
            int iFlap = Convert.ToInt32(Flap);
            if (iFlap == Flap && CalcPolars.ContainsKey(iFlap))
            {
                UpperPolar = CalcPolars[iFlap];
                LowerPolar = CalcPolars[iFlap];
                return;
            }
            // Both indexes subtract the lowest flap angle because the per-degree lists start
            // there. Every caller clamps first, which keeps them inside the lists.
            int Index = (int)Math.Floor(Flap) - PolarsFlapAngle.Min();
            UpperPolar = UpperPolars[(int)Math.Ceiling(Flap) - PolarsFlapAngle.Min()];
            LowerPolar = LowerPolars[Index];
            fT = Math.Abs((double)(LowerPolar.GetFlapAngle() - Flap)) / Math.Abs((double)(UpperPolar.GetFlapAngle() - LowerPolar.GetFlapAngle()));
        }

        /// <summary>
        /// Clamps Flap into the range of flap angles that have a polar, so a flap beyond either end
        /// uses that end's polar unchanged.
        /// </summary>
        private void CheckFlapAngle(ref float Flap)
        {
            if (Flap < PolarsFlapAngle.Min())
            {
                Flap = PolarsFlapAngle.Min();
            }
            if (Flap > PolarsFlapAngle.Max())
            {
                Flap = PolarsFlapAngle.Max();
            }
        }
    }
}
