/*
 * Simulates a three-wheel landing gear, grades landings, holds shared physics constants and
 * helpers, and records flight values in fixed-size buffers. Gear3W unpacks its data from a byte
 * array into Gear3WData and then builds three Wheel objects, each copying its own side's values
 * from that data. A Wheel reads dLen_ac and dVel_ac, which are set from outside, to produce
 * suspension and wheel forces in GetForcesMoment; GetFrictionForceMoment scales its friction
 * limits by a wheel-force argument of the kind GetForcesMoment returns in ForceWheel_ac.
 * QualityOfLanding turns collected touchdown records into a score and grade. VDBlackBox keeps 24
 * BBList ring buffers and writes them out as text columns.
 */
#pragma warning disable 1591

namespace ObroNex
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections;
    using global::System.Linq;
    using global::System.Text;
    using global::Microsoft.Xna.Framework;
    using global::System.IO;

    
    /// <summary>
    /// Each orientation property pair holds a rotation and its inverse; setting either side
    /// normalizes it and rewrites the partner, so the two never drift apart.
    /// </summary>
    public class Wheel
    {
        public enum WheelPos { Left, Right, Front }

        public WheelPos eWheelPos;
        public float RadiusWheel;
        public float WheelMass;
        public float WheelWidth;
        public float ShockAbsorberBaseLength;
        public Vector3 vLocalInertia;
        public Vector3 vCGWheelDynamicPos_ac;
        public Vector3 vSHUMWheelPos_ac;
        public Vector3 vSHUMWheelVel_ac;
        Vector3 _vCGWheelPos_ac;
        public Vector3 vDCWheelPos_ac;
        public Vector3 vDCShockAbsorberWheelUpperPos_ac;
        public Vector3 vCGShockAbsorberWheelUpperPos_ac;
        public Vector3 vWdWheelPos_wd;
        public Vector3 vWdWheelPos_ac;
        public Vector3 vWdWheelVel_wd;
        public Vector3 vWdWheelVel_ac;
        public float DampConstant;
        public float SpringConstant;
        int _nBrake;
        public float dLen_ac;
        public float dVel_ac;
        Quaternion _qOrientation_wl2ac;
        Quaternion _qOrientation_ac2wl;
        Quaternion _qOrientation_wl2sf;
        Quaternion _qOrientation_sf2wl;

        /// <summary>
        /// The setter also derives vSHUMWheelPos_ac as the offset from
        /// vCGShockAbsorberWheelUpperPos_ac, so that field must be set first. For example, a wheel
        /// at (1,-1,0) with the mount at (1,0,0) gives (0,-1,0). The setter also resets
        /// vCGWheelDynamicPos_ac to the new position.
        /// </summary>
        public Vector3 vCGWheelPos_ac
        {
            get { return _vCGWheelPos_ac; }
            set
            {
                _vCGWheelPos_ac = value;
                vSHUMWheelPos_ac = vCGWheelPos_ac - vCGShockAbsorberWheelUpperPos_ac;
                vCGWheelDynamicPos_ac = _vCGWheelPos_ac;
            }
        }

        /// <summary>
        /// Brake setting is clamped to 0..100 and read later as a percentage. For example, 150 is
        /// stored as 100 and -5 as 0.
        /// </summary>
        public int nBrake
        {
            get { return _nBrake; }
            set
            {
                if (value < 0)
                    _nBrake = 0;
                else if (value > 100)
                    _nBrake = 100;
                else
                    _nBrake = value;
            }
        }

        /// <summary>
        /// For a unit quaternion the conjugate is its inverse, so normalizing before conjugating
        /// keeps ac2wl an exact inverse of wl2ac.
        /// </summary>
        public Quaternion qOrientation_wl2ac
        {
            get { return _qOrientation_wl2ac; }
            set
            {
                _qOrientation_wl2ac = value;
                _qOrientation_wl2ac = Quaternion.Normalize(_qOrientation_wl2ac);
                _qOrientation_ac2wl = Quaternion.Conjugate(_qOrientation_wl2ac);
                _qOrientation_ac2wl = Quaternion.Normalize(_qOrientation_ac2wl);
            }
        }

        public Quaternion qOrientation_ac2wl
        {
            get { return _qOrientation_ac2wl; }
            set
            {
                _qOrientation_ac2wl = value;
                _qOrientation_ac2wl = Quaternion.Normalize(_qOrientation_ac2wl);
                _qOrientation_wl2ac = Quaternion.Conjugate(_qOrientation_ac2wl);
                _qOrientation_wl2ac = Quaternion.Normalize(_qOrientation_wl2ac);
            }
        }

        /// <summary>
        /// Same pairing as above; GetFrictionForceMoment assigns this property on every call, which
        /// also refreshes qOrientation_sf2wl.
        /// </summary>
        public Quaternion qOrientation_wl2sf
        {
            get { return _qOrientation_wl2sf; }
            set
            {
                _qOrientation_wl2sf = value;
                _qOrientation_wl2sf = Quaternion.Normalize(_qOrientation_wl2sf);
                _qOrientation_sf2wl = Quaternion.Conjugate(_qOrientation_wl2sf);
                _qOrientation_sf2wl = Quaternion.Normalize(_qOrientation_sf2wl);
            }
        }

        public Quaternion qOrientation_sf2wl
        {
            get { return _qOrientation_sf2wl; }
            set
            {
                _qOrientation_sf2wl = value;
                _qOrientation_sf2wl = Quaternion.Normalize(_qOrientation_sf2wl);
                _qOrientation_wl2sf = Quaternion.Conjugate(_qOrientation_sf2wl);
                _qOrientation_wl2sf = Quaternion.Normalize(_qOrientation_wl2sf);
            }
        }

        /// <summary>
        /// Bounds applied by LimitSpringDamp to dLen_ac and dVel_ac before any suspension force is
        /// computed.
        /// </summary>
        float SpringLimit = 0.3f;
        float DampLimit = 6.5f;

        Wheel() { }
        
        public Wheel(WheelPos wp, ref Gear3WData GearData)
        {
            this.Init(wp, ref GearData);
        }
        
        /// <summary>
        /// Copies the chosen side's radius, mass, width and design positions out of GearData. These
        /// are float and Vector3 values, so later edits to GearData do not reach this wheel. An
        /// enum value outside the three cases leaves these fields untouched.
        /// </summary>
        public void Init(WheelPos wp, ref Gear3WData GearData)
        {
            switch (wp)
            {
                case WheelPos.Left:
                    vDCWheelPos_ac = GearData.vDesignCoordinatesWheelLeft_ac;
                    RadiusWheel = GearData.RadiusWheelLeft;
                    WheelMass = GearData.MassWheelLeft;
                    WheelWidth = GearData.WidthWheelLeft;
                    vDCShockAbsorberWheelUpperPos_ac = GearData.vDCShockAbsorberWheelLeftUpper_ac;
                    eWheelPos = WheelPos.Left;
                    break;
                case WheelPos.Right:
                    vDCWheelPos_ac = GearData.vDesignCoordinatesWheelRight_ac;
                    RadiusWheel = GearData.RadiusWheelRight;
                    WheelMass = GearData.MassWheelRight;
                    WheelWidth = GearData.WidthWheelRight;
                    vDCShockAbsorberWheelUpperPos_ac = GearData.vDCShockAbsorberWheelRightUpper_ac;
                    eWheelPos = WheelPos.Right;
                    break;
                case WheelPos.Front:
                    vDCWheelPos_ac = GearData.vDesignCoordinatesWheelFront_ac;
                    RadiusWheel = GearData.RadiusWheelFront;
                    WheelMass = GearData.MassWheelFront;
                    WheelWidth = GearData.WidthWheelFront;
                    vDCShockAbsorberWheelUpperPos_ac = GearData.vDCShockAbsorberWheelFrontUpper_ac;
                    eWheelPos = WheelPos.Front;
                    break;
            }
            
            qOrientation_wl2ac = new Quaternion();
            qOrientation_ac2wl = new Quaternion();
            qOrientation_wl2sf = new Quaternion();
            qOrientation_sf2wl = new Quaternion();

            // Assigning identity through the setters also sets ac2wl and sf2wl to identity, so a
            // new wheel starts with all four rotations neutral.
            qOrientation_wl2ac = Quaternion.Identity;
            qOrientation_wl2sf = Quaternion.Identity;
        }

        /// <summary>
        /// Takes the Z term of a solid cylinder, m·r²/2. For example, m = 10 and r = 0.3 give Z =
        /// 0.45.
        /// </summary>
        private void CalculateLocaleInertia()
        {
            // cylinder assumtion
            vLocalInertia.X = WheelMass * (0 * RadiusWheel * RadiusWheel + 0 * WheelWidth * WheelWidth);
            vLocalInertia.Y = vLocalInertia.X;
            vLocalInertia.Z = WheelMass / 2.0f * (RadiusWheel * RadiusWheel);
        }

        /// <summary>
        /// Computes a spring-damper force F = -c·dVel - k·dLen along Y after clamping, and its
        /// moment about the origin taken at the upper shock mount. The wheel's vertical force is
        /// gravity minus that suspension force. For example, with identity wd2ac, m = 10, k =
        /// 20000, dLen = 0.05 and dVel = 0, ForceAC_ac.Y = -1000 and fTotalForce = -98.1 + 1000 =
        /// 901.9.
        /// </summary>
        public void GetForcesMoment(Quaternion qOrientation_wd2ac, Quaternion qOrientation_ac2sf, out Vector3 ForceAC_ac, out Vector3 MomentAC_ac, out Vector3 ForceWheel_ac,float TimeStep)
        {
            Vector3 GravityForce_ac = Vector3.Transform(new Vector3(0.0f, -(WheelMass * PhysicsHelper.g), 0.0f), qOrientation_wd2ac);
            
            // Must run before the force line. For example, dLen_ac = 0.5 becomes 0.3, capping the
            // spring term at k·0.3.
            LimitSpringDamp();

            ForceAC_ac = new Vector3();

            ForceAC_ac = Vector3.Zero;
            ForceAC_ac.Y = -DampConstant * dVel_ac - SpringConstant * dLen_ac;
            MomentAC_ac = Vector3.Cross(vCGShockAbsorberWheelUpperPos_ac, ForceAC_ac);

            ForceWheel_ac = Vector3.Zero;
            float fTotalForce = GravityForce_ac.Y + -(ForceAC_ac.Y);
            ForceWheel_ac.Y += fTotalForce;

            //// Calculation for Shock absorber movement
            vSHUMWheelVel_ac.Y += fTotalForce * TimeStep / WheelMass;
            // Position is advanced with the velocity just updated on the line above, giving a
            // semi-implicit Euler step. A zero WheelMass makes that velocity infinite or NaN.
            vSHUMWheelPos_ac.Y += vSHUMWheelVel_ac.Y * TimeStep;

            // Calculation for Wheel movement
            // No Up-drive
            if (dVel_ac < 0.0f) // avoid wheel to fall up at ground, when
                // velocity component to shock absorber is negative -> gets stuck at ground to prevent to sink in 
            {
                // With negative dVel_ac the vertical wheel velocity is held at zero instead of
                // accumulating.
                vWdWheelVel_ac.Y = 0.0f;
            }
            else // Normal fall down
            {
                // dVel_ac is added as a velocity on each call, without a TimeStep factor.
                vWdWheelVel_ac.Y += dVel_ac;
            }
        }

        /// <summary>
        /// Symmetric clamp that keeps the sign. For example, dVel_ac = -8 becomes -6.5, and dLen_ac
        /// = 0.2 is unchanged.
        /// </summary>
        void LimitSpringDamp()
        {
            if (Math.Abs(dLen_ac) > SpringLimit)
                dLen_ac = dLen_ac < 0.0f ? -SpringLimit : SpringLimit;

            if( Math.Abs(dVel_ac) > DampLimit)
                dVel_ac = dVel_ac < 0.0f ? -DampLimit : DampLimit;
        }

        /// <summary>
        /// Finds the wheel's contact velocity (body velocity plus ω × r) and the applied force in
        /// the wheel frame. The X component is handled with the brake-dependent coefficient Cr and
        /// the Z component with the static and sliding coefficients. All limits scale with the
        /// vertical part of ForceWheel_ac in the sf frame. Moving components get a force opposing
        /// their velocity, capped so it cannot reverse the velocity within dt. Resting components
        /// get a force that cancels the applied force up to the limit.
        /// </summary>
        public void GetFrictionForceMoment(Vector3 ACVelocity_ac, Vector3 ACAngluarVelocity_ac, Quaternion qOrientation_wd2ac, Quaternion qOrientation_ac2sf, Vector3 ACForceOnWheel_ac, Vector3 ForceWheel_ac, float mass, float dt, out Vector3 FrictionForce_ac, out Vector3 FrictionMoment_ac)
        {
            Vector3 vShUmVel_ul = new Vector3();
            Vector3 vShUmVel_lf = new Vector3();
            
            Vector3 vShUmForce_ul = new Vector3(); // Force on spring shock absorber unsprung mass in unsprung local frame
            Vector3 vShUmForce_lf = new Vector3(); // Force on spring shock absorber unsprung mass in unsprung local frame
            
            Vector3 vFrictionForce_lf;
            vFrictionForce_lf = new Vector3();


            Vector3 vACForceOnWheel_wl = Vector3.Transform(ACForceOnWheel_ac, qOrientation_ac2wl);
            

            // Stored through the property, so qOrientation_wl2sf and sf2wl keep this value after
            // the call returns.
            qOrientation_wl2sf = qOrientation_wl2ac * qOrientation_ac2sf;

            vShUmForce_ul = Vector3.Transform(new Vector3(vACForceOnWheel_wl.X, 0.0f, 0.0f), qOrientation_wl2sf);
            vShUmForce_lf = Vector3.Transform(new Vector3(0.0f, 0.0f, vACForceOnWheel_wl.Z), qOrientation_wl2sf);

            Vector3 vWheelVelFr = ACVelocity_ac + Vector3.Cross(ACAngluarVelocity_ac, vCGWheelDynamicPos_ac);
            vWheelVelFr = Vector3.Transform(vWheelVelFr, qOrientation_ac2wl);

            vShUmVel_ul = Vector3.Transform(new Vector3(vWheelVelFr.X, 0.0f, 0.0f), qOrientation_wl2sf);
            vShUmVel_lf = Vector3.Transform(new Vector3(0.0f, 0.0f, vWheelVelFr.Z), qOrientation_wl2sf);

            // Calculate rolling friction
            float fRollingResistance = CalculateVelocityBrakeFactor(Math.Abs(vWheelVelFr.X));
            float Cr;
            Cr = 0.0f;
            
            // For example, with nBrake = 100 at 20 m/s the factor is 0.675 and Cr = 0.015 +
            // 1·0.485·0.675 ≈ 0.342. With nBrake = 0, Cr stays at 0.015 at any speed.
            Cr = PhysicsHelper.Cr_WheelOnAsphalt + ((float)nBrake / 100.0f) * (PhysicsHelper.Cmax - PhysicsHelper.Cr_WheelOnAsphalt) * fRollingResistance;


            // Only the Y component survives, so Length() below is |Y| in the sf frame, i.e. the
            // vertical load.
            Vector3 vTotalWheelForce_sf = Vector3.Transform(ForceWheel_ac, qOrientation_ac2sf);
            vTotalWheelForce_sf.X = 0.0f;
            vTotalWheelForce_sf.Z = 0.0f;

            // For example, a 1000 N load gives a static limit of 900 N, a sliding limit of 2000 N
            // and, with Cr = 0.342, a brake limit of 342 N.
            float fStaticFrictionForce = vTotalWheelForce_sf.Length() * PhysicsHelper.Cs_WheelOnAsphalt;         
            float fStaticFrictionForceBrakes = vTotalWheelForce_sf.Length() * Cr;
            float fSlidingFrictionForce = vTotalWheelForce_sf.Length() * PhysicsHelper.Ck_WheelOnAsphalt;

            // A moving X component gets the brake force opposing it, unless that force would stop
            // the wheel within dt. For example, with mass 500, dt 0.01 and 342 N, VelDiff is
            // 0.00685. A speed of 0.005 then gets 500·0.005/0.01 = 250 N, which brings it exactly
            // to rest.
            if (Math.Abs(vWheelVelFr.X) != 0.0f)
            {
                Vector3 vShUmFrictionForce_lf = -Vector3.Normalize(vShUmVel_ul) * fStaticFrictionForceBrakes;
                float VelDiff = vShUmFrictionForce_lf.Length() * dt / mass;

                if (vShUmVel_ul.Length() < VelDiff)
                {
                    float ForceToSlow = mass * vShUmVel_ul.Length() / dt;
                    vFrictionForce_lf = -Vector3.Normalize(vShUmVel_ul) * ForceToSlow;
                }
                else
                {                   
                    vFrictionForce_lf = vShUmFrictionForce_lf;
                }
            }
            else if (vShUmForce_ul.Length() > fStaticFrictionForceBrakes)
            {
                vFrictionForce_lf = -Vector3.Normalize(vShUmForce_ul) * fStaticFrictionForceBrakes;
            }
            else
            {
                vFrictionForce_lf = -vShUmForce_ul;
            }

            // Lateral speeds below 0.03 count as resting, so tiny drift gets no velocity-based
            // force. In the resting branches the break-away test uses the static limit, while the
            // opposing force takes the sliding magnitude.
            if (Math.Abs(vWheelVelFr.Z) >= 0.03f)
            {
                Vector3 vShUmFrictionForce_ul = -Vector3.Normalize(vShUmVel_lf) * fSlidingFrictionForce;
                float VelDiff = vShUmFrictionForce_ul.Length() * dt / mass;

                if (vShUmVel_lf.Length() < VelDiff)
                {
                    float ForceToSlow = mass * vShUmVel_lf.Length() / dt;
                    vFrictionForce_lf += -Vector3.Normalize(vShUmVel_lf) * ForceToSlow;
                }
                else
                {
                    vFrictionForce_lf += vShUmFrictionForce_ul;
                }
            }
            else if (vShUmForce_lf.Length() > fStaticFrictionForce)
            {
                vFrictionForce_lf += -Vector3.Normalize(vShUmForce_lf) * fSlidingFrictionForce;
            }
            else
            {
                vFrictionForce_lf += -vShUmForce_lf;
            }

            // Returns the friction force to the ac frame with the inverse of ac2sf, and takes its
            // moment about the origin at the wheel's dynamic position.
            FrictionForce_ac = Vector3.Transform(vFrictionForce_lf, Quaternion.Conjugate(qOrientation_ac2sf));
            FrictionMoment_ac = Vector3.Cross(vCGWheelDynamicPos_ac, FrictionForce_ac);          
        }

        /// <summary>
        /// Returns 1 below 3 m/s and 0.25 above 40 m/s. In between it returns 1 - 0.65·v/40; for
        /// example, v = 20 gives 0.675. The factor steps from 1 to about 0.951 at 3 m/s, and from
        /// 0.35 to 0.25 past 40 m/s.
        /// </summary>
        float CalculateVelocityBrakeFactor(float Vel)
        {
            float vBrakeFactor = 0.0f;
            float minVel = 3.0f;
            float maxVel = 40.0f;

            if (Vel < minVel)
                return 1.0f;

            if (Vel > maxVel)
                return 0.25f;

            vBrakeFactor = 1.0f - 0.65f * Vel / maxVel;
            return vBrakeFactor;
        }
    }
}
namespace ObroNex
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::Microsoft.Xna.Framework;
    using global::System.IO;

    // class for landinggear with three wheels
    public class Gear3W
    {
        public Gear3WData GearData;
        public Wheel WheelLeft;
        public Wheel WheelRight;
        public Wheel WheelFront;
        /// <summary>
        /// Bit flags, so combinations are unions. For example, ContactLR = 3, ContactLF = 5,
        /// ContactRF = 6 and ContactLRF = 7.
        /// </summary>
        protected enum Contact
        {
            ContactLeft = 1 << 0,
            ContactRight = 1 << 1,
            ContactFront = 1 << 2,
            ContactLR = ContactLeft | ContactRight,
            ContactLF = ContactLeft | ContactFront,
            ContactRF = ContactRight | ContactFront,
            ContactLRF = ContactLR | ContactFront
        }

        /// <summary>
        /// Replaces GearData with a new instance filled from b starting at index.
        /// </summary>
        protected void ReadGear3WData(ref byte[] b, int index)
        {
            GearData = new Gear3WData();
            GearData.SetBytes(ref b, index);
        }

        /// <summary>
        /// Data must be read before FinalizeInit, because each Wheel copies its values from
        /// GearData when it is constructed.
        /// </summary>
        public void Init(ref byte[] b, int index)
        {
            // unpack data and creates and initialize a new body
            ReadGear3WData(ref b, index);
            GetNumberOfBytes();
            FinalizeInit();
        }

        /// <summary>
        /// Writes the current GearData back into b at index, the reverse of ReadGear3WData.
        /// </summary>
        public void GetBytes(ref byte[] b, int index)
        {
            GearData.GetBytes(ref b, index);
        }
        public int GetNumberOfBytes()
        {
            return GearData.GetNumberOfBytes();
        }

        /// <summary>
        /// Each call rebuilds all three wheels, so any per-wheel state such as nBrake or suspension
        /// values starts over.
        /// </summary>
        protected void FinalizeInit()
        {
            WheelLeft = new Wheel(Wheel.WheelPos.Left, ref GearData);
            WheelRight = new Wheel(Wheel.WheelPos.Right, ref GearData);
            WheelFront = new Wheel(Wheel.WheelPos.Front, ref GearData);
        }

        /// <summary>
        /// Wheels stay null until Init runs.
        /// </summary>
        public Gear3W()
        {
        }
    }
}
namespace ObroNex
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using global::System.Text;
	using global::Microsoft.Xna.Framework;

	public class QualityOfTouchDown
	{
		public Vector3 LandingVelocity_ac;
		public Vector3 TouchDownACVelocity_sf;
		public Vector3 TouchDownFrontWheelVel_sf;
		public Vector3 RemainingLift_ac;
		public int nFirstContact;
		public Polars.EStallWarning eStallWarning;

		public QualityOfTouchDown()
		{
		}
	}
	/// <summary>
	/// Score parts are a category's range score times its weight. The maximum is 50 for touchdown
	/// speed, 30 for stall, 50 for remaining lift and 40 for touchdown count, 170 in total.
	/// </summary>
	public class QualityOfLanding
	{
		public enum QoL { nd, fatal, poor, good, verygood, excellent };

		/// <summary>
		/// Touchdown counts above this leave the count score at its three-touchdown value.
		/// </summary>
		int nMaxTDScored = 3;

		public int nScore = 0;
		public List<QualityOfTouchDown> QoTDs = new List<QualityOfTouchDown>();

		// QoL factor scoring
		int TDVelWeightFactor = 5;
		float[] TDVelRange = { 2.0f, 3.5f, 4.5f };
		int[] TDVelScore = { 10, 5, 1 };
		int StallWeightFactor = 3;
		int[] StallScore = { 10, 5, 1 };
		int RemLiftWeightFactor = 5;
		float[] RemLiftRange = { 0.0f, 1000.0f };
		int[] RemLiftScore = { 10, 5, 1 };
		int TDNumberWeightFactor = 4;
		int[] TDNumberRange = { 1, 2, 3 };
		int[] TDNumberScore = { 10, 5, 1 };
		/// <summary>
		/// Descending thresholds for excellent, verygood, good and poor, in that order.
		/// </summary>
		int[] OverallScoreRange = { 150, 120, 50, 0 };

		// Quality of Landing
		public QoL eQoL = QoL.nd;
		
		public Vector3 TouchDownFrontWheelMaxVel_sf;
		
		
		public bool bTouched = false;
		bool bTD1Scored = false;
		bool bTD2Scored = false;
		bool bTD3Scored = false;
		bool bScoreOnce = false;
		public Vector3 LandingHeightPos_wd;
		
		
		public float ResetHeightY_wd = 5.0f;

		/// <summary>
		/// bTouched, LandingHeightPos_wd and TouchDownFrontWheelMaxVel_sf are not reset here;
		/// bTouched must be cleared separately before AddQoTDs accepts records again.
		/// </summary>
		public void Clear()
		{
			eQoL = QoL.nd;
			nScore = 0;
			QoTDs.Clear();
			bScoreOnce = false;
			bTD1Scored = false;
			bTD2Scored = false;
			bTD3Scored = false;
		}

		/// <summary>
		/// Safe to call repeatedly: ScoreOnce adds only on the first call, and ScoreTDs adjusts the
		/// count score as records arrive. For example, a first touchdown at 1.5 m/s with neither
		/// Stall nor PreStall, zero remaining lift and one record scores 50 + 3 + 50 + 40 = 143,
		/// which grades verygood.
		/// </summary>
		public QoL GetQualityOfLanding()
		{
			if (QoTDs.Count() == 0)
				return QoL.nd;

			ScoreOnce();

			if (eQoL == QoL.fatal)
				return QoL.fatal;

			ScoreTDs();
			
			if(nScore >= OverallScoreRange[0])
				return QoL.excellent;
			else if (nScore >= OverallScoreRange[1])
				return QoL.verygood;
			else if (nScore >= OverallScoreRange[2])
				return QoL.good;
			else if (nScore >= OverallScoreRange[3])
				return QoL.poor;
			
			// Reached only with a negative nScore. For example, if the first grading already finds
			// two records, the lowest non-fatal ScoreOnce total of 13 plus ScoreTDs' -40 + 20
			// gives -7.
			return QoL.nd;
		}

		/// <summary>
		/// Scores only the first touchdown record. Above 4.5 m/s it zeroes nScore and sets fatal;
		/// stall and lift points are still added afterwards, but GetQualityOfLanding returns fatal
		/// before they matter.
		/// </summary>
		void ScoreOnce()
		{
			if (!bScoreOnce)
			{
				bScoreOnce = true;

				// Score TouchDownACVelocity_sf
				float TDVelMax = Math.Abs(QoTDs[0].TouchDownACVelocity_sf.Y);

				// For example, |Y| = 3.0 falls in the second range and adds 5·5 = 25.
				if (TDVelMax <= TDVelRange[0])
					nScore += TDVelScore[0] * TDVelWeightFactor;
				else if (TDVelMax <= TDVelRange[1])
					nScore += TDVelScore[1] * TDVelWeightFactor;
				else if (TDVelMax <= TDVelRange[2])
					nScore += TDVelScore[2] * TDVelWeightFactor;
				else
				{
					nScore = 0;
					eQoL = QoL.fatal;
				}

				// Score Stall on first landing (worst is value most important)
				if (QoTDs[0].eStallWarning == Polars.EStallWarning.Stall)
					nScore += StallScore[0] * StallWeightFactor;
				else if (QoTDs[0].eStallWarning == Polars.EStallWarning.PreStall)
					nScore += StallScore[1] * StallWeightFactor;
				else
					nScore += StallScore[2] * StallWeightFactor;

				// Score remaining Lift for first landing
				if (QoTDs[0].RemainingLift_ac.Length() <= RemLiftRange[0])
					nScore += RemLiftScore[0] * RemLiftWeightFactor;
				else if (QoTDs[0].RemainingLift_ac.Length() <= RemLiftRange[1])
					nScore += RemLiftScore[1] * RemLiftWeightFactor;
				else
					nScore += RemLiftScore[2] * RemLiftWeightFactor;
			}
		}

		/// <summary>
		/// Swaps the previous count score for the new one, so the net contribution is 40 for one
		/// touchdown, 20 for two and 5 for three. The flags stop each step from repeating on later
		/// calls.
		/// </summary>
		void ScoreTDs()
		{
			// TDs
			int nTDs = QoTDs.Count();

			if (nTDs <= nMaxTDScored)
			{
				if (nTDs == 1 && !bTD1Scored)
				{
					nScore += TDNumberScore[0] * TDNumberWeightFactor;
					bTD1Scored = true;
				}
				else if (nTDs == 2 && !bTD2Scored)
				{
					nScore -= TDNumberScore[0] * TDNumberWeightFactor;
					nScore += TDNumberScore[1] * TDNumberWeightFactor;
					bTD2Scored = true;
				}
				else if (nTDs == 3 && !bTD3Scored)
				{
					nScore -= TDNumberScore[1] * TDNumberWeightFactor;
					nScore += TDNumberScore[2] * TDNumberWeightFactor;
					bTD3Scored = true;
				}
			}
		}

		/// <summary>
		/// Records are ignored while bTouched is true.
		/// </summary>
		public void AddQoTDs(QualityOfTouchDown QoTD)
		{
			if (!bTouched)
				QoTDs.Add(QoTD);
		}
	}
}
namespace ObroNex
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::Microsoft.Xna.Framework;

    /// <summary>
    /// Mutable static coefficients read by the wheel friction code; changing one affects every
    /// Wheel.
    /// </summary>
    class PhysicsHelper
    {
        public static float RHO_std = 1.225f;
        public static float Cr_WheelOnAsphalt = 0.015f;
        public static float Cr_WheelOnEarth = 0.05f;
        public static float Cs_WheelOnAsphalt = 0.9f;
        public static float Cd_Plate = 1.1f;
        public static float Ck_WheelOnAsphalt = 2.0f;
        public static float Cmax = 0.5f;
        public static float g = 9.81f;

        /// <summary>
        /// Constant-acceleration step applied the same way to position and to the orientation
        /// vector. For example, x = 0, v = 2, a = 1 and dT = 0.1 give x = 0.205 and v = 2.1.
        /// </summary>
        public static void IEM1(ref Vector3 Position, ref Vector3 Velocity, Vector3 Acceleration, ref Vector3 Orientation, ref Vector3 AngularVelocity, Vector3 AngularAcceleration, float dT)
        {
            // The position terms take the velocity from before this step: x + v dT + a dT^2 / 2.
            Position = Position + Vector3.Multiply(Velocity, (float)dT) + Vector3.Multiply(Acceleration, (float)(0.5 * dT * dT));
            // Must come after the position line; swapping the two would make the position use the
            // new velocity.
            Velocity = Velocity + Vector3.Multiply(Acceleration, (float) dT);

            Orientation = Orientation + Vector3.Multiply(AngularVelocity, (float)dT) + Vector3.Multiply(AngularAcceleration, (float)(0.5 * dT * dT));
            AngularVelocity = AngularVelocity + Vector3.Multiply(AngularAcceleration, (float)dT);
        }

        /// <summary>
        /// Rounds each component through Math.Round(double, int), which rounds midpoints to even.
        /// For example, 1.23456 with 2 decimals gives 1.23.
        /// </summary>
        public static Vector3 Round(Vector3 vVec, int nDecimals)
        {
            return new Vector3()
            {
                X = (float)Math.Round(vVec.X, nDecimals),
                Y = (float)Math.Round(vVec.Y, nDecimals),
                Z = (float)Math.Round(vVec.Z, nDecimals)
            };
        }

        /// <summary>
        /// Uses a strict comparison, so a component equal to SmoothFactor is kept. For example,
        /// with 0.01, (0.005, -0.02, 0.01) becomes (0, -0.02, 0.01).
        /// </summary>
        public static void ZeroSmoothValues(ref Vector3 vec, float SmoothFactor)
        {
            if (Math.Abs(vec.X) < SmoothFactor)
                vec.X = 0.0f;

            if (Math.Abs(vec.Y) < SmoothFactor)
                vec.Y = 0.0f;

            if (Math.Abs(vec.Z) < SmoothFactor)
                vec.Z = 0.0f;
        }
    }
}
namespace ObroNex
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.IO;
    using global::Microsoft.Xna.Framework;

    /// <summary>
    /// Ring buffer pre-filled with Maximum zeros; Add overwrites slots in order and wraps to 0.
    /// After 3001 adds, slot 0 holds the newest value and slot 1 the oldest, so list order is not
    /// time order once it wraps.
    /// </summary>
    public  class BBList
    {
        public List<float> _List = new List<float>();
        public int Maximum = 3000;
        int i = 0;

        public BBList()
        {
            for ( int i =0; i < Maximum; i++)
                _List.Add(0.0f);
        }

        public void Add(float value)
        {
            if (i == Maximum)
                i = 0;

            _List[i] = value;
            i++;
        }
    }

    /// <summary>
    /// Buffers are exported row by row by slot index, so a row lines up across columns only when
    /// every buffer received the same number of Add calls.
    /// </summary>
    public class VDBlackBox
    {
        public bool Active = false;

        public BBList RWAileronCl = new BBList();
        public BBList RWFlapCl = new BBList();
        public BBList RWFuselageCl = new BBList();
        public BBList RWAileronAoA = new BBList();
        public BBList RWFlapAoA = new BBList();
        public BBList RWFuselageAoA = new BBList();
        public BBList LWAileronCl = new BBList();
        public BBList LWFlapCl = new BBList();
        public BBList LWFuselageCl = new BBList();
        public BBList LWAileronAoA = new BBList();
        public BBList LWFlapAoA = new BBList();
        public BBList LWFuselageAoA = new BBList();
        public BBList RudderCl = new BBList();
        public BBList ElevatorCl = new BBList();
        public BBList RudderAoA = new BBList();
        public BBList ElevatorAoA = new BBList();
        public BBList RudderDeflection = new BBList();
        public BBList ElevatorDeflection = new BBList();
        public BBList RWFlapDeflection = new BBList();
        public BBList LWFlapDeflection = new BBList();
        public BBList RWAileronDeflection = new BBList();
        public BBList LWAileronDeflection = new BBList();
        public BBList Time = new BBList();
        public BBList Velocity = new BBList();

        public void ReleaseBlackBox()
        {
            if (Active)
            {
                // StreamWriter overwrites an existing file and throws DirectoryNotFoundException
                // if the folder does not exist.
                StreamWriter SW = new StreamWriter("C:\\Users\\SampleUser\\Desktop\\SimData\\BB.txt");

                // Column order here matches the order of the writes below.
                SW.WriteLine("Time Velocity RWAileronCl RWFlapCl RWFuselageCl RWAileronAoA  RWFlapAoA RWFuselageAoA LWAileronCl LWFlapCl LWFuselageCl  LWAileronAoA  LWFlapAoA LWFuselageAoA RudderCl ElevatorCl RudderAoA ElevatorAoA RudderDeflection  ElevatorDeflection  RWFlapDeflection  LWFlapDeflection  RWAileronDeflection LWAileronDeflection");

                // Every buffer uses the default Maximum of 3000, so RWAileronAoA's count serves
                // for all columns.
                for (int cnt = 0; cnt < RWAileronAoA.Maximum; cnt++)
                {
                    // "F3" formats with the current culture, so the decimal separator may be a
                    // comma, which a reader splitting on spaces will still see as one field.
                    SW.Write(Time._List[cnt].ToString("F3") + " ");
                    SW.Write(Velocity._List[cnt].ToString("F3") + " ");

                    SW.Write(RWAileronCl._List[cnt].ToString("F3") + " ");
                    SW.Write(RWFlapCl._List[cnt].ToString("F3") + " ");
                    SW.Write(RWFuselageCl._List[cnt].ToString("F3") + " ");
                    SW.Write(RWAileronAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(RWFlapAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(RWFuselageAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(LWAileronCl._List[cnt].ToString("F3") + " ");
                    SW.Write(LWFlapCl._List[cnt].ToString("F3") + " ");
                    SW.Write(LWFuselageCl._List[cnt].ToString("F3") + " ");
                    SW.Write(LWAileronAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(LWFlapAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(LWFuselageAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(RudderCl._List[cnt].ToString("F3") + " ");
                    SW.Write(ElevatorCl._List[cnt].ToString("F3") + " ");
                    SW.Write(RudderAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(ElevatorAoA._List[cnt].ToString("F3") + " ");
                    SW.Write(RudderDeflection._List[cnt].ToString("F3") + " ");
                    SW.Write(ElevatorDeflection._List[cnt].ToString("F3") + " ");
                    SW.Write(RWFlapDeflection._List[cnt].ToString("F3") + " ");
                    SW.Write(LWFlapDeflection._List[cnt].ToString("F3") + " ");
                    SW.Write(RWAileronDeflection._List[cnt].ToString("F3") + " ");
                    // The row ends with "\n" instead of WriteLine, so each row ends with a line
                    // feed on every platform.
                    SW.Write(LWAileronDeflection._List[cnt].ToString("F3") + "\n");
                }

                // Closing flushes the buffered text to the file.
                SW.Close();
            }
        }
    }
}
