/*
 * Adds aerodynamics to a structural element. After the element data it reads a polar table from
 * the same buffer, then builds a local frame of normal, chord and span vectors from the dihedral
 * and incidence angles. Each call to GetForcesMoment takes the body's velocity and angular
 * velocity and computes the incoming flow. From that flow it computes and stores the angle of
 * attack, looks up coefficients in the polars, and returns lift, drag and a moment about the CG.
 * Init, GetBytes and GetNumberOfBytes hide the base methods rather than override them, so a call
 * through an ADBaseElement reference handles only the 60-byte element data.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ObroNex
{
    public class ADLiftElement : ADBaseElement
    {
        public Vector3 vNormal_ac = new Vector3();
        public Vector3 vChordline_ac = new Vector3();
        public Vector3 vSpan_ac = new Vector3();

        /// <summary>
        /// Holds the value in degrees. CalculateAngleOfAttack writes it and GetForcesMoment reads
        /// it right afterwards for the coefficient lookup.
        /// </summary>
        public double AngleOfAttack { get; set; }

        public float fAileron;
        public int Flap;

        Polars Polars = new Polars();

        /// <summary>
        /// The buffer holds the element data followed directly by the polar data, so the polars
        /// start at index + 60. FinalizeInit must come after the read because it uses the angles
        /// just loaded.
        /// </summary>
        public void Init(ref byte[] b, int index)
        {
            this.ReadADElementData(ref b, index);
            int readIndex = base.GetNumberOfBytes();
            this.CalculateLocalInertia();
            this.Polars = new Polars();
            this.Polars.Init(ref b, index + readIndex);
            this.FinalizeInit();
        }
        public void GetBytes(ref byte[] b, int index)
        {
            base.GetBytes(ref b, index);
            int readIndex = base.GetNumberOfBytes();
            this.Polars.GetBytes(ref b, index + readIndex);
        }
        public int GetNumberOfBytes()
        {
            int NbOfBytes = 0;
            NbOfBytes += base.GetNumberOfBytes();
            NbOfBytes += this.Polars.GetNumberOfBytes();
            return NbOfBytes;
        }

        /// <summary>
        /// Starts from normal +Y, span +Z and chord +X. Normal and span are rotated about X by the
        /// dihedral angle, then normal and chord are rotated about the new span by the incidence
        /// angle. For example, a dihedral of 90 degrees with zero incidence turns the normal to +Z
        /// and the span to -Y.
        /// </summary>
        public void FinalizeInit()
        {
            vChordline_ac = Vector3.Zero;
            vSpan_ac = Vector3.Zero;
            vNormal_ac = Vector3.Zero;
       
            // standard upside up configuration
            vNormal_ac.Y = 1f;
            vSpan_ac.Z = 1f;
            vChordline_ac.X = 1f;
            
            // first apply dihedral angle, then incidence angle
            float fincidence = MathHelper.ToRadians(ADElementData.fAngleOfIncidence);
            float fDihedralAngle = MathHelper.ToRadians(ADElementData.fDihedralAngle);

            Quaternion q = Quaternion.CreateFromAxisAngle(new Vector3(1.0f, 0.0f, 0.0f), fDihedralAngle);

            vNormal_ac = Vector3.Transform(vNormal_ac, q);
            vSpan_ac = Vector3.Transform(vSpan_ac, q);

            // The axis is the span vector after the dihedral rotation, so incidence pitches the
            // element within its tilted plane. Swapping the two rotations would give a different
            // frame.
            q = Quaternion.CreateFromAxisAngle(vSpan_ac, fincidence);

            vNormal_ac = Vector3.Transform(vNormal_ac, q);
            vChordline_ac = Vector3.Transform(vChordline_ac, q);

            vNormal_ac.Normalize();
            vChordline_ac.Normalize();
            vSpan_ac.Normalize(); // vSpan should be always normalized, used in the force calculations.
        }

        /// <summary>
        /// The float Flap parameter, not the int Flap field, is what reaches the polars.
        /// </summary>
        public void GetForcesMoment(out Vector3 vLiftForce_ac, out Vector3 vDragForce_ac, out Vector3 vMoment_ac, out float Cl, out Polars.EStallWarning eStallWarning, Vector3 vVelocityAC_ac, Vector3 vAngularVelocityAC_ac, float Flap, bool bWing)
        {
            Vector3 vIncidentFlowVelocity_ac = new Vector3();

            this.CalculateAngleOfAttack(vVelocityAC_ac, vAngularVelocityAC_ac, out vIncidentFlowVelocity_ac);

            float Cd, Cm;

            this.Polars.GetCoefficients(out Cl, out Cd, out Cm, out eStallWarning, (float)this.AngleOfAttack, Flap);


            this.CalculateForce(vIncidentFlowVelocity_ac, out vLiftForce_ac, out vDragForce_ac, Cl, Cd);

            Vector3 vMoment = new Vector3();

            this.CalculateMoment(vIncidentFlowVelocity_ac, out vMoment, Cm);

            // Adds the moment of lift and drag about the CG, using vCGAerodynamicCenter_ac as the
            // lever arm.
            vMoment += Vector3.Cross(vCGAerodynamicCenter_ac, vLiftForce_ac);
            vMoment += Vector3.Cross(vCGAerodynamicCenter_ac, vDragForce_ac);

            vMoment_ac = vMoment;
        }
        public void CalculateAngleOfAttack(Vector3 vVelocityAC_ac, Vector3 vAngularVelocityAC_ac, out Vector3 vIncidentFlowVelocity_ac)
        {
            vIncidentFlowVelocity_ac = this.CalculateIncidentFlow(vVelocityAC_ac, vAngularVelocityAC_ac);

            // Flow below 0.1 m/s is set to zero with an angle of 0. The coefficients are then
            // looked up at 0 degrees, while CalculateForce and CalculateMoment see zero length and
            // return zero vectors.
            if (vIncidentFlowVelocity_ac.Length() <= 0.1)
            {
                vIncidentFlowVelocity_ac = Vector3.Zero;
                this.AngleOfAttack = 0;
                return;
            } 

            double dAngleOfAttack = 0;

            Vector3 vFlowNormalized = new Vector3();
            vFlowNormalized = vIncidentFlowVelocity_ac;
            vFlowNormalized.Normalize();

            // The angle is 90 degrees minus the angle between the normal and the flow. Flow along
            // the chord gives a dot product of 0 and an angle of 0, and flow with a component
            // along the normal gives a positive angle.
            dAngleOfAttack = MathHelper.PiOver2 - Math.Acos(Vector3.Dot(this.vNormal_ac, vFlowNormalized));

            double fY = Math.Acos(Vector3.Dot(this.vChordline_ac, vFlowNormalized));

            // When the flow comes from more than 90 degrees off the chord, the angle is shifted by
            // 90 degrees away from zero. For example, 10 degrees becomes 100 and -10 becomes -100.
            if (fY > MathHelper.PiOver2)
            {
                dAngleOfAttack += dAngleOfAttack < 0 ? -MathHelper.PiOver2 : MathHelper.PiOver2;
            }

            this.AngleOfAttack = MathHelper.ToDegrees((float)dAngleOfAttack);
        }

        public Vector3 CalculateIncidentFlow(Vector3 vVelocityAC_ac, Vector3 vAngularVelocityAC_ac)
        {
            Vector3 vIncidentFlowVelocity_ac = new Vector3();
            // The local velocity at the element is v + omega x r, with r taken from
            // vCGCoordinates_ac. It is negated to give the air flowing onto the element.
            vIncidentFlowVelocity_ac = Vector3.Cross(vAngularVelocityAC_ac, this.vCGCoordinates_ac) + vVelocityAC_ac;
            return Vector3.Multiply(vIncidentFlowVelocity_ac, -1f);
        }
        private void CalculateForce(Vector3 vIncidentFlowVelocity_ac, out Vector3 vLiftForce_ac, out Vector3 vDragForce_ac, float Cl, float Cd)
        {
            if (vIncidentFlowVelocity_ac.Length() == 0)
            {
                vLiftForce_ac = Vector3.Zero;
                vDragForce_ac = Vector3.Zero;
                return;
            }

            double Liftforce = 0;
            double Dragforce = 0;

            double QSref = 0;
            // Dynamic pressure times reference area, 0.5 * rho * V^2 * S. For example, V = 10 m/s
            // and S = 2 m^2 give 100 * rho.
            QSref = 0.5d * PhysicsHelper.RHO_std * (double)vIncidentFlowVelocity_ac.LengthSquared() * (double)this.ADElementData.dReferenceSurface;

            Liftforce = Cl * QSref;
            Dragforce = Cd * QSref;

            vIncidentFlowVelocity_ac.Normalize();

            // Drag acts along the flow direction.
            vDragForce_ac = Vector3.Multiply(vIncidentFlowVelocity_ac, (float)Dragforce);

            Vector3 vIncidentFlowVelocityNorm_ac = new Vector3();
            vIncidentFlowVelocityNorm_ac = vIncidentFlowVelocity_ac;
            vIncidentFlowVelocityNorm_ac.Normalize();
            // Lift is perpendicular to both span and flow. If the flow runs parallel to the span,
            // the cross product is zero, normalizing is skipped and lift stays zero.
            vLiftForce_ac = Vector3.Cross(this.vSpan_ac, vIncidentFlowVelocityNorm_ac);
            if (vLiftForce_ac != Vector3.Zero)
            {
                vLiftForce_ac.Normalize();
            }

            vLiftForce_ac = Vector3.Multiply(vLiftForce_ac, (float)Liftforce);
        }
        private void CalculateMoment(Vector3 vIncidentFlowVelocity_ac, out Vector3 vMoment_ac, float Cm)
        {
            if (vIncidentFlowVelocity_ac.Length() == 0)
            {
                vMoment_ac = Vector3.Zero;
                return;
            }

            double Moment = 0;
            Vector3 vIncidentFlowVelocityNorm_ac = new Vector3();

            vIncidentFlowVelocityNorm_ac = vIncidentFlowVelocity_ac;
            vIncidentFlowVelocityNorm_ac.Normalize();

            // The pitching moment magnitude is Cm * q * chord * S.
            Moment = Cm * 0.5d * PhysicsHelper.RHO_std * this.ADElementData.fChordlength * (double)vIncidentFlowVelocity_ac.LengthSquared() * (double)this.ADElementData.dReferenceSurface;

            // Acts about the span axis with its sign reversed. The magnitude is correct only
            // because FinalizeInit leaves vSpan_ac at unit length.
            vMoment_ac = -Vector3.Multiply(this.vSpan_ac, (float)Moment); // normalized!
        }

    }
}
