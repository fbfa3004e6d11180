using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ObroNex
{
    public class Aircraft
    {
        #region EnumGroundContact Enumeration
        
        /// <summary>
        /// Enumerates the status of the 3 ground contacts
        /// </summary>
        public enum GroundContact
        {
            None = 0x0,
            WheelLeft = 0x1,
            WheelRight = 0x2,
            WheelFront = 0x4
        }
        #endregion

        /// <summary>
        /// Whole aircraft mass
        /// </summary>
        public float mass { get; set; }
        
        /// <summary>
        /// Aircraft momentum of inertia
        /// </summary>
        public Matrix Inertia { get; set; }
        
        /// <summary>
        /// Inverted momentum of inertia
        /// </summary>
        public Matrix InverseInertia { get; set; }
        
        /// <summary>
        /// Lift force represented by aircraft coordinates
        /// </summary>
        public Vector3 LiftForce_ac { get; set; }
        
        /// <summary>
        /// Lift force represented by world coordinates
        /// </summary>
        public Vector3 LiftForce_wd { get; set; }
        
        /// <summary>
        /// Drag force represented by aircraft coordinates
        /// </summary>
        public Vector3 DragForce_ac { get; set; }
        
        /// <summary>
        /// Drag force represented by world coordinates
        /// </summary>
        public Vector3 DragForce_wd { get; set; }
        
        /// <summary>
        /// The sum of all forces represented by aircraft coordinates
        /// </summary>
        public Vector3 TotalForce_ac { get; set; }
        
        /// <summary>
        /// The sum of all forces represented by world coordinates
        /// </summary>
        public Vector3 TotalForce_wd { get; set; }
        
        /// <summary>
        /// Gravity force represented by world coordinates
        /// </summary>
        public Vector3 GravityForce_wd { get; set; }
        
        /// <summary>
        /// The sum of all momentum represented by aircraft coordinates
        /// </summary>
        public Vector3 Moment_ac { get; set; }
        
        /// <summary>
        /// Velocity of aircraft represented by world coordinates
        /// </summary>
        public Vector3 Velocity_wd { get; set; }
        
        /// <summary>
        /// Velocity of aircraft represented by aircraft coordinates
        /// </summary>
        public Vector3 Velocity_ac { get; set; }

        /// <summary>
        /// Thrust represented by aircraft coordinates
        /// </summary>
        public Vector3 Thrust_ac { get; set; }

        /// <summary>
        /// Thrust represented by world coordinates
        /// </summary>
        public Vector3 Thrust_wd { get; set; }

        /// <summary>
        /// Maximum thrust represented by aircraft coordinates
        /// </summary>
        public Vector3 ThrustMax_ac { get; set; }

        /// <summary>
        /// Maximum thrust represented by world coordinates
        /// </summary>
        public Vector3 ThrustMax_wd { get; set; }

        /// <summary>
        /// Angular velocity of aircraft represented by aircraft coordinates
        /// </summary>
        public Vector3 AngularVelocity_ac;
        
        /// <summary>
        /// Quaternion of orientation converting from aircraft to world coordinate system.
        /// </summary>
        public Quaternion qOrientation_ac2wd;

        /// <summary>
        /// Quaternion of orientation converting from world to aircraft coordinate system.
        /// </summary>
        public Quaternion qOrientation_wd2ac;

        /// <summary>
        /// Quaternion of orientation converting from sf/ground orientated to world coordinate orientated.
        /// </summary>
        public Quaternion qOrientation_wd2sf;

        /// <summary>
        /// Quaternion of orientation converting from world to sf/ground orientated coordinate orientated.
        /// </summary>
        public Quaternion qOrientation_sf2wd;

        /// <summary>
        /// Quaternion of orientation converting from aircraft to sf/ground orientated coordinate orientated.
        /// </summary>
        public Quaternion qOrientation_ac2sf;

        /// <summary>
        /// Quaternion of orientation converting from sf/ground orientated to aircraft coordinate orientated.
        /// </summary>
        public Quaternion qOrientation_sf2ac;

        /// <summary>
        /// Position of aircraft represented by world coordinates
        /// </summary>
        public Vector3 Position_wd;

        /// <summary>
        /// Position of aircraft represented by aircraft coordinates
        /// </summary>
        public Vector3 Position_ac;

        /// <summary>
        /// Deflection value of rudder
        /// </summary>
        private float _RudderDeflection = 0.0F;

        /// <summary>
        /// Gets or sets the rudder deflection.
        /// </summary>
        /// <value>The rudder deflection.</value>
        public float RudderDeflection { get; set; }

        /// <summary>
        /// Deflection value of elevator
        /// </summary>
        private float _ElevatorDeflection = 0.0F;
        
        /// <summary>
        /// Gets or sets the elevator deflection.
        /// </summary>
        /// <value>The elevator deflection.</value>
        public float ElevatorDeflection { get; set; }

        /// <summary>
        /// Deflection value of ailerons
        /// </summary>
        private float _AileronsDeflection = 0.0F;
        
        /// <summary>
        /// Gets or sets the ailerons deflection.
        /// </summary>
        /// <value>The ailerons deflection.</value>
        public float AileronsDeflection { get; set; }

        /// <summary>
        /// Deflection value of flaps
        /// </summary>
        private float _FlapsDeflection = 0.0F;
        
        /// <summary>
        /// Gets or sets the flaps deflection.
        /// </summary>
        /// <value>The flaps deflection.</value>
        public float FlapsDeflection { get; set; }

        /// <summary>
        /// Primary Position of elevator (trim)
        /// </summary>
        private float _Trim = 0.0F;

        /// <summary>
        /// Gets or sets the trim.
        /// </summary>
        /// <value>The trim.</value>
        public float Trim
        {
            get { return _Trim; }
            set {
                // limit manipulation
                if (value > 20)
                {
                    _Trim = 20;
                }
                else
                {
                    if (value < -20)
                    {
                        _Trim = -20;
                    }
                    else
                    {
                        _Trim = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the cl of wing fuselage.
        /// </summary>
        /// <value>The cl of wing fuselage.</value>
        public float ClWingFuselage { get; set; }

        /// <summary>
        /// Gets or sets the cl of wing flap.
        /// </summary>
        /// <value>The cl of wing flap.</value>
        public float ClWingFlap { get; set; }

        /// <summary>
        /// Gets or sets the cl of wing aileron.
        /// </summary>
        /// <value>The cl of wing aileron.</value>
        public float ClWingAileron { get; set; }

        /// <summary>
        /// Current stall warning status
        /// </summary>
        private Polars.EStallWarning _eStallWarning = Polars.EStallWarning.None;

        /// <summary>
        /// Gets the e stall warning.
        /// if we don't fly (Velocity below 1m/sec) we don't have a stall
        /// </summary>
        /// <value>The e stall warning.</value>
        public Polars.EStallWarning eStallWarning
        {
            get
            {
                // A forward speed below 1 m/s suppresses the warning, so a parked aircraft never
                // reports a stall.
                if (Math.Abs(Velocity_ac.X) < 1.0)
                    return Polars.EStallWarning.None;

                return _eStallWarning;
            }
        }

        /// <summary>
        /// the Angle of Attack landing edge of right wing - fuselage
        /// </summary>
        /// <value>The Angle of Attack right wing fuselage.</value>
        public double AoARightWingFuselage { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of right wing - flaps
        /// </summary>
        /// <value>The Angle of Attack right wing flap.</value>
        public double AoARightWingFlap { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of right wing - aileron
        /// </summary>
        /// <value>The Angle of Attack right wing aileron.</value>
        public double AoARightWingAileron { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of left wing - fuselage
        /// </summary>
        /// <value>The Angle of Attack left wing fuselage.</value>
        public double AoALeftWingFuselage { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of left wing - flaps
        /// </summary>
        /// <value>The Angle of Attack left wing flap.</value>
        public double AoALeftWingFlap { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of left wing - aileron
        /// </summary>
        /// <value>The Angle of Attack left wing aileron.</value>
        public double AoALeftWingAileron { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of elevator
        /// </summary>
        /// <value>The Angle of Attack elevator.</value>
        public double AoAElevator { get; set; }

        /// <summary>
        /// the Angle of Attack landing edge of rudder
        /// </summary>
        /// <value>The Angle of Attack rudder.</value>
        public double AoARudder { get; set; }

        /// <summary>
        /// Gets or sets the position of the COG in aircraft coordinate system
        /// </summary>
        /// <value>The COG_ac.</value>
        public Vector3 CoG_ac { get; set; }

        /// <summary>
        /// Gets or sets the roll.
        /// </summary>
        /// <value>The roll.</value>
        public float Roll { get; set; }

        /// <summary>
        /// Gets or sets the pitch.
        /// </summary>
        /// <value>The pitch.</value>
        public float Pitch { get; set; }

        /// <summary>
        /// Gets or sets the yaw.
        /// </summary>
        /// <value>The yaw.</value>
        public float Yaw { get; set; }

        /// <summary>
        /// DESIGN POSITON RightWingFuselage: landing edge at left, right edge (y = 0.68) at fuselage
        /// </summary>
        private ADLiftElement RightWingFuselage = new ADLiftElement();
        
        /// <summary>
        /// DESIGN POSITON RightWingFlap landing edge at left, right edge (y = 0.68) at fuselage
        /// </summary>
        private ADLiftElement RightWingFlap = new ADLiftElement();
        
        /// <summary>
        /// landing edge at left, right edge (y = 0.68) at fuselage
        /// </summary>
        private ADLiftElement RightWingAileron = new ADLiftElement();
        
        /// <summary>
        /// landing edge at right, right edge (y = -0.68) at fuselage
        /// </summary>
        private ADLiftElement LeftWingFuselage = new ADLiftElement();
        
        /// <summary>
        /// The left wing flap
        /// </summary>
        private ADLiftElement LeftWingFlap = new ADLiftElement();
        
        /// <summary>
        /// The left wing aileron
        /// </summary>
        private ADLiftElement LeftWingAileron = new ADLiftElement();

        /// <summary>
        /// The fuselage motor
        /// </summary>
        private ADStructureElement FuselageMotor = new ADStructureElement();

        /// <summary>
        /// The fuselage cockpit
        /// </summary>
        private ADStructureElement FuselageCockpit = new ADStructureElement();

        /// <summary>
        /// The fuselage tail
        /// </summary>
        private ADStructureElement FuselageTail = new ADStructureElement();

        /// <summary>
        /// The elevator
        /// </summary>
        private ADLiftElement Elevator = new ADLiftElement();

        /// <summary>
        /// The rudder
        /// </summary>
        private ADLiftElement Rudder = new ADLiftElement();

        /// <summary>
        /// gear
        /// </summary>
        public Gear3W Gear = new Gear3W();

        /// <summary>
        /// Collection of AD elements;
        /// </summary>
        private List<ADBaseElement> ADElements = new List<ADBaseElement>();

        /// <summary>
        /// Allocators for forces, when airplane does not move to compensate vibration
        /// </summary>
        private Vector3 ForceWL = Vector3.Zero;
        private Vector3 ForceWR = Vector3.Zero;
        private Vector3 ForceWF = Vector3.Zero;

        /// <summary>
        /// Normal of the ground surface represented by world coordinates
        /// </summary>
        private Vector3 vSurfaceNormal_wd;

        /// <summary>
        /// Ground heights below the wheels represented by world coordinates
        /// </summary>
        private float GroundHeightWheelFront_wd;
        private float GroundHeightWheelLeft_wd;
        private float GroundHeightWheelRight_wd;

        /// <summary>
        /// Initializes a new instance of the <see cref="Aircraft"/> class.
        /// </summary>
        public Aircraft()
        {
            Inertia = new Matrix();
            InverseInertia = new Matrix();
            LiftForce_ac = new Vector3();
            LiftForce_wd = new Vector3();
            DragForce_ac = new Vector3();
            DragForce_wd = new Vector3();
            TotalForce_ac = new Vector3();
            TotalForce_wd = new Vector3();
            GravityForce_wd = new Vector3();
            Moment_ac = new Vector3();
            Velocity_wd = new Vector3();
            Velocity_ac = new Vector3();
            AngularVelocity_ac = new Vector3();
            qOrientation_ac2wd = new Quaternion();
            qOrientation_wd2ac = new Quaternion();
            qOrientation_sf2ac = new Quaternion();
            qOrientation_ac2sf = new Quaternion();
            qOrientation_sf2wd = new Quaternion();
            qOrientation_wd2sf = new Quaternion();
            Position_wd = new Vector3();
            Position_ac = new Vector3();
            Thrust_ac = new Vector3();
            Thrust_wd = new Vector3();
            ThrustMax_ac = new Vector3(-1750.0F, 0, 0);
            ThrustMax_wd = new Vector3();
            CoG_ac = new Vector3();

            Velocity_ac = Vector3.Zero;
            Velocity_wd = Vector3.Zero;
            AngularVelocity_ac = Vector3.Zero;
            SimulationTime = 0;
            Thrust_ac = Vector3.Zero;
            Thrust_wd = Vector3.Zero;
            LiftForce_ac = Vector3.Zero;
            LiftForce_wd = Vector3.Zero;
            DragForce_ac = Vector3.Zero;
            DragForce_wd = Vector3.Zero;
            TotalForce_ac = Vector3.Zero;
            TotalForce_wd = Vector3.Zero;
            Moment_ac = Vector3.Zero;
            GravityForce_wd = Vector3.Zero;
            GravityForce_wd = Vector3.Multiply(Vector3.UnitY, -(float)PhysicsHelper.g);

            RudderDeflection = 0.0F;
            AileronsDeflection = 0.0F;
            FlapsDeflection = 0.0F;
            ElevatorDeflection = 0.0F;
            ClWingAileron = 0.0F;
            ClWingFlap = 0.0F;
            ClWingFuselage = 0.0F;
            _eStallWarning = Polars.EStallWarning.None;
            Roll = 0.0F;
            Pitch = 0.0F;
            Yaw = 0.0F;

            qOrientation_ac2wd = Quaternion.Identity;
            qOrientation_wd2ac = Quaternion.Identity;
            qOrientation_sf2ac = Quaternion.Identity;
            qOrientation_ac2sf = Quaternion.Identity;
            qOrientation_sf2wd = Quaternion.Identity;
            qOrientation_wd2sf = Quaternion.Identity;
            nGroundContact = 0;
        }

        /// <summary>
        /// Inits the specified aircraft.
        /// </summary>
        public void Init(ref byte[] b, int index)
        {
            ADElements.Add(RightWingFuselage);
            ADElements.Add(RightWingFlap);
            ADElements.Add(RightWingAileron);
            ADElements.Add(LeftWingFuselage);
            ADElements.Add(LeftWingFlap);
            ADElements.Add(LeftWingAileron);
            ADElements.Add(FuselageMotor);
            ADElements.Add(FuselageCockpit);
            ADElements.Add(FuselageTail);
            ADElements.Add(Elevator);
            ADElements.Add(Rudder);

            int nBytes = 0;

            // Each block is a 4-byte length followed by that many bytes for one element. The
            // elements are read in this fixed order, which must match the data layout, ending with
            // the gear.
            nBytes = BitConverter.ToInt32(b, index);
            RightWingFuselage.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            RightWingFlap.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            RightWingAileron.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            LeftWingFuselage.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            LeftWingFlap.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            LeftWingAileron.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            FuselageMotor.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            FuselageCockpit.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            FuselageTail.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            Elevator.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            Rudder.Init(ref b, index + 4);
            index += nBytes + 4;

            nBytes = BitConverter.ToInt32(b, index);
            Gear.Init(ref b, index + 4); index += nBytes + 4; 

            // calculate cog and inertia tensor
            CalculateCoG();
            CalculateInertiaTensor();

			// multiply gravity force with mass
			GravityForce_wd *= mass;

            QoL = new QualityOfLanding();
        }

        /// <summary>
        /// Gets the polars.
        /// </summary>
        private Polars GetPolars(ref byte[] b, int index)
        {
            Polars p = new Polars();
            p.Init(ref b, index);
            return p;
        }

        /// <summary>
        /// Calculates the COG.
        /// </summary>
        private void CalculateCoG()
        {
            // mass and cog
            Vector3 SumOfMassXPos_ac = new Vector3(0.0F, 0.0F, 0.0F);

            foreach (ADBaseElement e in ADElements)
            {
                mass += e.ADElementData.fMass;
                SumOfMassXPos_ac += (e.ADElementData.vDesignCoordinates_ac * e.ADElementData.fMass);
            }

            mass += Gear.GearData.MassWheelFront;
            mass += Gear.GearData.MassWheelLeft;
            mass += Gear.GearData.MassWheelRight;

            SumOfMassXPos_ac += (Gear.GearData.vDesignCoordinatesWheelFront_ac * Gear.GearData.MassWheelFront);
            SumOfMassXPos_ac += (Gear.GearData.vDesignCoordinatesWheelLeft_ac * Gear.GearData.MassWheelLeft);
            SumOfMassXPos_ac += (Gear.GearData.vDesignCoordinatesWheelRight_ac * Gear.GearData.MassWheelRight);

            // CoG is the mass-weighted mean of element and wheel design positions. mass
            // accumulates with +=, so calling this a second time would double count. Init must
            // therefore run only once per instance.
            CoG_ac = SumOfMassXPos_ac * (1.0F / mass);

            // recalc positions relating to cog for all elements
            foreach (ADBaseElement e in ADElements)
            {
                // All element and wheel positions are moved to be relative to the CoG. The inertia
                // tensor and every moment arm depend on this, so it must run before
                // CalculateInertiaTensor.
                e.vCGCoordinates_ac = e.ADElementData.vDesignCoordinates_ac - CoG_ac;
                e.vCGAerodynamicCenter_ac =
                     e.ADElementData.vDCAerodynamicCenter_ac - CoG_ac;
            }

            Gear.WheelFront.vCGShockAbsorberWheelUpperPos_ac =
                Gear.WheelFront.vDCShockAbsorberWheelUpperPos_ac - CoG_ac;

            Gear.WheelLeft.vCGShockAbsorberWheelUpperPos_ac =
                Gear.WheelLeft.vDCShockAbsorberWheelUpperPos_ac - CoG_ac;

            Gear.WheelRight.vCGShockAbsorberWheelUpperPos_ac =
                Gear.WheelRight.vDCShockAbsorberWheelUpperPos_ac - CoG_ac;

            Gear.WheelFront.vCGWheelPos_ac = Gear.GearData.vDesignCoordinatesWheelFront_ac - CoG_ac;
            Gear.WheelLeft.vCGWheelPos_ac = Gear.GearData.vDesignCoordinatesWheelLeft_ac - CoG_ac;
            Gear.WheelRight.vCGWheelPos_ac = Gear.GearData.vDesignCoordinatesWheelRight_ac - CoG_ac;
        }

        /// <summary>
        /// Calculates the inertia tensor.
        /// </summary>
        private void CalculateInertiaTensor()
        {
            float Ixx = 0;
            float Iyy = 0;
            float Izz = 0;
            float Ixy = 0;
            float Ixz = 0;
            float Iyz = 0;

            Matrix MomentumOfInertia = new Matrix();

            Inertia = Matrix.Identity;

            foreach (ADBaseElement e in ADElements)
            {
                // Each element adds its own local inertia plus a parallel axis term m·d², where d
                // is its distance from the CoG. For example, a 10 kg part at y = 2, z = 0 adds 40
                // to Ixx.
                Ixx += e.vLocalInertia.X + e.ADElementData.fMass * (e.vCGCoordinates_ac.Y * e.vCGCoordinates_ac.Y + e.vCGCoordinates_ac.Z * e.vCGCoordinates_ac.Z);
                Iyy += e.vLocalInertia.Y + e.ADElementData.fMass * (e.vCGCoordinates_ac.Z * e.vCGCoordinates_ac.Z + e.vCGCoordinates_ac.X * e.vCGCoordinates_ac.X);
                Izz += e.vLocalInertia.Z + e.ADElementData.fMass * (e.vCGCoordinates_ac.X * e.vCGCoordinates_ac.X + e.vCGCoordinates_ac.Y * e.vCGCoordinates_ac.Y);
                Ixy += e.ADElementData.fMass * (e.vCGCoordinates_ac.X * e.vCGCoordinates_ac.Y);
                Ixz += e.ADElementData.fMass * (e.vCGCoordinates_ac.X * e.vCGCoordinates_ac.Z);
                Iyz += e.ADElementData.fMass * (e.vCGCoordinates_ac.Y * e.vCGCoordinates_ac.Z);
            }

            CalculateGearInertiaTensor(ref Ixx, ref Iyy, ref Izz, ref Ixy, ref Ixz, ref Iyz);

            MomentumOfInertia = Matrix.Identity;
            MomentumOfInertia.M11 = Ixx;
            MomentumOfInertia.M22 = Iyy;
            MomentumOfInertia.M33 = Izz;
            // Products of inertia are stored negated off the diagonal, following the standard
            // tensor form. The matrix must be invertible, or InverseInertia will be invalid.
            MomentumOfInertia.M12 = -Ixy;
            MomentumOfInertia.M21 = -Ixy;
            MomentumOfInertia.M13 = -Ixz;
            MomentumOfInertia.M31 = -Ixz;
            MomentumOfInertia.M23 = -Iyz;
            MomentumOfInertia.M32 = -Iyz;
            Inertia = MomentumOfInertia;
            InverseInertia = Matrix.Invert(Inertia);
        }

        /// <summary>
        /// Calculates the gear inertia tensor.
        /// </summary>
        private void CalculateGearInertiaTensor(ref float Ixx, ref float Iyy, ref float Izz, ref float Ixy, ref float Ixz, ref float Iyz)
        {
            Ixx += Gear.WheelFront.vLocalInertia.X + Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.Y * Gear.WheelFront.vCGWheelPos_ac.Y + Gear.WheelFront.vCGWheelPos_ac.Z * Gear.WheelFront.vCGWheelPos_ac.Z);
            Iyy += Gear.WheelFront.vLocalInertia.Y + Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.Z * Gear.WheelFront.vCGWheelPos_ac.Z + Gear.WheelFront.vCGWheelPos_ac.X * Gear.WheelFront.vCGWheelPos_ac.X);
            Izz += Gear.WheelFront.vLocalInertia.Z + Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.X * Gear.WheelFront.vCGWheelPos_ac.X + Gear.WheelFront.vCGWheelPos_ac.Y * Gear.WheelFront.vCGWheelPos_ac.Y);
            Ixy += Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.X * Gear.WheelFront.vCGWheelPos_ac.Y);
            Ixz += Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.X * Gear.WheelFront.vCGWheelPos_ac.Z);
            Iyz += Gear.WheelFront.WheelMass * (Gear.WheelFront.vCGWheelPos_ac.Y * Gear.WheelFront.vCGWheelPos_ac.Z);

            Ixx += Gear.WheelRight.vLocalInertia.X + Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.Y * Gear.WheelRight.vCGWheelPos_ac.Y + Gear.WheelRight.vCGWheelPos_ac.Z * Gear.WheelRight.vCGWheelPos_ac.Z);
            Iyy += Gear.WheelRight.vLocalInertia.Y + Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.Z * Gear.WheelRight.vCGWheelPos_ac.Z + Gear.WheelRight.vCGWheelPos_ac.X * Gear.WheelRight.vCGWheelPos_ac.X);
            Izz += Gear.WheelRight.vLocalInertia.Z + Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.X * Gear.WheelRight.vCGWheelPos_ac.X + Gear.WheelRight.vCGWheelPos_ac.Y * Gear.WheelRight.vCGWheelPos_ac.Y);
            Ixy += Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.X * Gear.WheelRight.vCGWheelPos_ac.Y);
            Ixz += Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.X * Gear.WheelRight.vCGWheelPos_ac.Z);
            Iyz += Gear.WheelRight.WheelMass * (Gear.WheelRight.vCGWheelPos_ac.Y * Gear.WheelRight.vCGWheelPos_ac.Z);

            Ixx += Gear.WheelLeft.vLocalInertia.X + Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.Y * Gear.WheelLeft.vCGWheelPos_ac.Y + Gear.WheelLeft.vCGWheelPos_ac.Z * Gear.WheelLeft.vCGWheelPos_ac.Z);
            Iyy += Gear.WheelLeft.vLocalInertia.Y + Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.Z * Gear.WheelLeft.vCGWheelPos_ac.Z + Gear.WheelLeft.vCGWheelPos_ac.X * Gear.WheelLeft.vCGWheelPos_ac.X);
            Izz += Gear.WheelLeft.vLocalInertia.Z + Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.X * Gear.WheelLeft.vCGWheelPos_ac.X + Gear.WheelLeft.vCGWheelPos_ac.Y * Gear.WheelLeft.vCGWheelPos_ac.Y);
            Ixy += Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.X * Gear.WheelLeft.vCGWheelPos_ac.Y);
            Ixz += Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.X * Gear.WheelLeft.vCGWheelPos_ac.Z);
            Iyz += Gear.WheelLeft.WheelMass * (Gear.WheelLeft.vCGWheelPos_ac.Y * Gear.WheelLeft.vCGWheelPos_ac.Z);
        }

        /// <summary>
        /// Initializes the simulation.
        /// </summary>
        /// <param name="StartVelocity_ac">The start velocity_ac.</param>
        /// <param name="StartAngularVelocity_ac">The start angular velocity_ac.</param>
        /// <param name="StartPosition_wd">The start position_wd.</param>
        /// <param name="StartOrientation_wd">The start orientation_wd.</param>
        public void InitializeSimulation(Vector3 StartVelocity_ac, Vector3 StartAngularVelocity_ac, Vector3 StartPosition_wd, Quaternion StartOrientation_wd)
        {
            Quaternion StartOrientationWD2AC = new Quaternion();
            StartOrientationWD2AC = StartOrientation_wd;
            // The inverse of a unit quaternion is its conjugate. Normalizing keeps it unit length
            // even if StartOrientation_wd was not quite normalized.
            StartOrientationWD2AC.Conjugate();
            StartOrientationWD2AC.Normalize();
            Velocity_ac = StartVelocity_ac;
            AngularVelocity_ac = StartAngularVelocity_ac;
            Position_wd = StartPosition_wd;
            Position_ac = Vector3.Transform (Position_wd, StartOrientationWD2AC);

            qOrientation_ac2wd = StartOrientation_wd;
            qOrientation_wd2ac = StartOrientationWD2AC;

            Velocity_wd = Vector3.Transform(Velocity_ac, qOrientation_ac2wd);

            Gear.WheelFront.vWdWheelPos_wd = StartPosition_wd + Vector3.Transform(Gear.WheelFront.vCGWheelPos_ac, qOrientation_ac2wd);
            Gear.WheelFront.vWdWheelPos_ac = Position_ac + Gear.WheelFront.vCGWheelPos_ac;
            // Only the Y component of each wheel's velocity is seeded. It is the body velocity
            // plus w x r at the wheel.
            Gear.WheelFront.vWdWheelVel_ac.Y = StartVelocity_ac.Y + Vector3.Cross(StartAngularVelocity_ac, Gear.WheelFront.vCGWheelPos_ac).Y;
            Gear.WheelFront.vWdWheelVel_wd = Vector3.Transform(Gear.WheelFront.vWdWheelVel_ac, qOrientation_ac2wd);
            // The base strut length is the vertical distance from the upper mount to the wheel,
            // measured in CoG-relative coordinates.
            Gear.WheelFront.ShockAbsorberBaseLength = Gear.WheelFront.vCGShockAbsorberWheelUpperPos_ac.Y - Gear.WheelFront.vCGWheelPos_ac.Y;
            // Spring and damping constants are hard-coded here and override any values the gear
            // data may have set. The nose wheel is softer in spring and stiffer in damping than
            // the main wheels.
            Gear.WheelFront.SpringConstant = 23000;
            Gear.WheelFront.DampConstant = 6000;

            Gear.WheelLeft.vWdWheelPos_wd = StartPosition_wd + Vector3.Transform(Gear.WheelLeft.vCGWheelPos_ac, qOrientation_ac2wd);
            Gear.WheelLeft.vWdWheelPos_ac = Position_ac + Gear.WheelLeft.vCGWheelPos_ac;
            Gear.WheelLeft.vWdWheelVel_ac.Y = StartVelocity_ac.Y + Vector3.Cross(StartAngularVelocity_ac, Gear.WheelLeft.vCGWheelPos_ac).Y;
            Gear.WheelLeft.vWdWheelVel_wd = Vector3.Transform(Gear.WheelLeft.vWdWheelVel_ac, qOrientation_ac2wd);
            Gear.WheelLeft.ShockAbsorberBaseLength = Gear.WheelLeft.vCGShockAbsorberWheelUpperPos_ac.Y - Gear.WheelLeft.vCGWheelPos_ac.Y;
            Gear.WheelLeft.SpringConstant = 40000;
			Gear.WheelLeft.DampConstant = 3500;

            Gear.WheelRight.vWdWheelPos_wd = StartPosition_wd + Vector3.Transform(Gear.WheelRight.vCGWheelPos_ac, qOrientation_ac2wd);
            Gear.WheelRight.vWdWheelPos_ac = Position_ac + Gear.WheelRight.vCGWheelPos_ac;
            Gear.WheelRight.vWdWheelVel_ac.Y = StartVelocity_ac.Y + Vector3.Cross(StartAngularVelocity_ac, Gear.WheelRight.vCGWheelPos_ac).Y;
            Gear.WheelRight.vWdWheelVel_wd = Vector3.Transform(Gear.WheelRight.vWdWheelVel_ac, qOrientation_ac2wd);
            Gear.WheelRight.ShockAbsorberBaseLength = Gear.WheelRight.vCGShockAbsorberWheelUpperPos_ac.Y - Gear.WheelRight.vCGWheelPos_ac.Y;
            Gear.WheelRight.SpringConstant = 40000;
			Gear.WheelRight.DampConstant = 3500;
        }

        /// <summary>
        /// Simulation time
        /// </summary>
        private double SimulationTime;

        /// <summary>
        /// Quality of landing
        /// </summary>
        public QualityOfLanding QoL;
        
        /// <summary>
        /// Simulations the step.
        /// </summary>
        /// <param name="TimeStep">The time step.</param>
        public void SimulationStep(float TimeStep, float GroundHeightWheelLeft_wd, float GroundHeightWheelRight_wd, float GroundHeightWheelFront_wd)
        {
            // increment simulation time
            SimulationTime += TimeStep;

            this.GroundHeightWheelLeft_wd = GroundHeightWheelLeft_wd;
            this.GroundHeightWheelRight_wd = GroundHeightWheelRight_wd;
            this.GroundHeightWheelFront_wd = GroundHeightWheelFront_wd;

            SetDeflection();

            // Initialize force vectors
            Moment_ac = Vector3.Zero;

            Vector3 vLift_ac = new Vector3();
            Vector3 vDrag_ac = new Vector3();
            Vector3 vMoment_ac = new Vector3();
            float ClCalculated;
            Polars.EStallWarning eStallWarningElement;

            RightWingFuselage.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, 0, true);
            LiftForce_ac = vLift_ac;
            DragForce_ac = vDrag_ac;
            Moment_ac = vMoment_ac;
            ClWingFuselage = ClCalculated;
            AoARightWingFuselage = RightWingFuselage.AngleOfAttack;

            RightWingFlap.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, _FlapsDeflection, true);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            ClWingFlap = ClCalculated;
            AoARightWingFlap = RightWingFlap.AngleOfAttack; 

            // The right aileron gets the negated deflection so the two ailerons deflect in
            // opposite directions and produce roll.
            RightWingAileron.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, -_AileronsDeflection, true);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            ClWingAileron = ClCalculated;
            AoARightWingAileron = RightWingAileron.AngleOfAttack; 

            LeftWingFuselage.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, 0, true);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            AoALeftWingFuselage = LeftWingFuselage.AngleOfAttack;

            LeftWingFlap.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, _FlapsDeflection, true);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            AoALeftWingFlap = LeftWingFlap.AngleOfAttack; 

            // Only the left aileron writes the stored stall warning, so eStallWarning reflects
            // that single element. The other elements report into a local that is discarded,
            // except the rudder, which is checked below.
            LeftWingAileron.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out _eStallWarning,
				                                  Velocity_ac, AngularVelocity_ac, _AileronsDeflection, true);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            AoALeftWingAileron = LeftWingAileron.AngleOfAttack; 

            Elevator.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, _ElevatorDeflection, false);
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac * 1.0F;
            AoAElevator = Elevator.AngleOfAttack; 

            Rudder.GetForcesMoment(out vLift_ac, out vDrag_ac, out vMoment_ac, out ClCalculated, out eStallWarningElement, Velocity_ac, AngularVelocity_ac, _RudderDeflection, false);
            // A stalled rudder keeps its lift but has its drag and moment replaced by a flat plate
            // value from GetForcesMomentStallRudder.
            if (eStallWarningElement == Polars.EStallWarning.Stall)
            {
                GetForcesMomentStallRudder(out vDrag_ac, out vMoment_ac);
            }
            LiftForce_ac += vLift_ac;
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;
            AoARudder = Rudder.AngleOfAttack; 

            GetForcesMomentMotorFuselage(out vDrag_ac, out vMoment_ac);
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;

            GetForcesMomentCockpitFuselage(out vDrag_ac, out vMoment_ac);
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;

            GetForcesMomentTailFuselage(out vDrag_ac, out vMoment_ac);
            DragForce_ac += vDrag_ac;
            Moment_ac += vMoment_ac;

            TransformACForces2World();

            // Lift, drag and thrust must already be in world coordinates here, so
            // TransformACForces2World has to run first. Gravity was scaled by mass in Init and is
            // added as a force, not as an acceleration.
            TotalForce_wd = LiftForce_wd + DragForce_wd + Thrust_wd + GravityForce_wd;
            TotalForce_ac = Vector3.Transform(TotalForce_wd, qOrientation_wd2ac);

            int eGroundContact = 0; ;
            // The surface frame is rebuilt from the three ground heights before contact is
            // checked, because CheckGroundContact uses vSurfaceNormal_wd and the ground forces use
            // qOrientation_ac2sf.
            CalculateSurfaceTransformation();
            CheckGroundContact(out eGroundContact);

            // additional info for landing quality
            
            if (eGroundContact != (int)GroundContact.None)
            {                
                Vector3 vWLAircraftForce_ac, vWRAircraftForce_ac, vWFAircraftForce_ac, vWLMoment_ac, vWRMoment_ac, vWFMoment_ac;
                // The ground forces are computed after the aerodynamic total, because the friction
                // model is handed TotalForce_ac split evenly across the wheels in contact.
                GetForcesMomentGroundContact(eGroundContact, out vWLAircraftForce_ac, out vWRAircraftForce_ac, out vWFAircraftForce_ac, out vWLMoment_ac, out vWRMoment_ac, out vWFMoment_ac, TimeStep);

                Vector3 vAircraftForce_ac = vWLAircraftForce_ac + vWRAircraftForce_ac + vWFAircraftForce_ac;
                vAircraftForce_ac = Vector3.Transform(vAircraftForce_ac, qOrientation_ac2wd);                

                TotalForce_wd += vAircraftForce_ac;
                // Ground contact moments are added at one fifth of their computed size, while the
                // contact forces go into the total at full size.
                Moment_ac += (vWLMoment_ac / 5.0F) + (vWRMoment_ac / 5.0F) + (vWFMoment_ac / 5.0F);

                // TotalForce_ac is recomputed so it matches the world total after the ground
                // forces are added.
                TotalForce_ac = Vector3.Transform(TotalForce_wd, qOrientation_wd2ac);

                // quality of touch down
                if (!QoL.bTouched)
                {
                    QualityOfTouchDown q = new QualityOfTouchDown();
                    q.TouchDownACVelocity_sf = Vector3.Transform(Velocity_wd, qOrientation_wd2sf);                    
                    q.LandingVelocity_ac = Velocity_ac;
                    q.nFirstContact = eGroundContact;
                    q.RemainingLift_ac = LiftForce_ac + Vector3.Transform(GravityForce_wd, qOrientation_wd2ac);
                    q.eStallWarning = eStallWarning;
                    QoL.AddQoTDs(q);
                    QoL.LandingHeightPos_wd = Position_wd;
                    QoL.bTouched = true;
                }
                                
                // This runs after the touchdown is recorded, so the rating sees the unlimited sink
                // rate.
                LimitTouchDownVelocity();
            }
            else
            {
                QoL.bTouched = false;
                // The landing record is cleared only once the aircraft has climbed ResetHeightY_wd
                // above the height where it touched down. A short hop keeps earlier touchdowns in
                // the same record.
                if (Position_wd.Y > QoL.LandingHeightPos_wd.Y + QoL.ResetHeightY_wd)
                {
                    QoL.Clear();
                }
            }            

            // Translation, rotation, angles and wheel update run in this order. FinalizeWheels
            // places the wheels using the new position and orientation, and nGroundContact is set
            // last so that AntiVibration in the next step sees this step's contact state.
            CalculateTranslation(TimeStep);
            CalculateRotation(TimeStep);
            CalculateRollPitchYaw();
            FinalizeWheels(eGroundContact);

            nGroundContact = eGroundContact;
        }


        /// <summary>
        /// Ground contact state of the last simulation step
        /// </summary>
        public int nGroundContact;

        /// <summary>
        /// Sets the deflection.
        /// </summary>
        private void SetDeflection()
        {
            // Each surface moves toward its command by exactly one unit per simulation step,
            // whatever TimeStep is. A fractional command is never reached exactly, so the value
            // keeps stepping one unit either side of it, for example 0 to 1 to 0 for a command of
            // 0.5.
            if (RudderDeflection != _RudderDeflection)
            {
                _RudderDeflection = _RudderDeflection < RudderDeflection ? _RudderDeflection + 1 : _RudderDeflection - 1;
            }

            // The elevator surface moves toward the command plus the trim.
            if (ElevatorDeflection != _ElevatorDeflection - Trim)
            {
                _ElevatorDeflection = _ElevatorDeflection - Trim < ElevatorDeflection ? _ElevatorDeflection + 1 : _ElevatorDeflection - 1;
            }

            if (AileronsDeflection != _AileronsDeflection)
            {
                _AileronsDeflection = _AileronsDeflection < AileronsDeflection ? _AileronsDeflection + 1 : _AileronsDeflection - 1;
            }

            if (FlapsDeflection != _FlapsDeflection)
            {
                _FlapsDeflection = _FlapsDeflection < FlapsDeflection ? _FlapsDeflection + 1 : _FlapsDeflection - 1;
            }
        }

        /// <summary>
        /// Checks the ground contact.
        /// </summary>
        /// <param name="eGroundContact">The Enum e ground contact.</param>
        private void CheckGroundContact(out int eGroundContact)
        {
            eGroundContact = (int)GroundContact.None;

            float wheelLeftHeight = Gear.WheelLeft.vWdWheelPos_wd.Y - Gear.GearData.RadiusWheelLeft - GroundHeightWheelLeft_wd;
            float wheelRightHeight = Gear.WheelRight.vWdWheelPos_wd.Y - Gear.GearData.RadiusWheelRight - GroundHeightWheelRight_wd;
            float wheelFrontHeight = Gear.WheelFront.vWdWheelPos_wd.Y - Gear.GearData.RadiusWheelFront - GroundHeightWheelFront_wd;
            wheelLeftHeight = (float)Math.Round(wheelLeftHeight, 2);
            wheelRightHeight = (float)Math.Round(wheelRightHeight, 2);
            wheelFrontHeight = (float)Math.Round(wheelFrontHeight, 2);
            // Heights are rounded to centimetres first, so a wheel less than half a centimetre
            // above the ground already counts as touching.
            bool leftContact = wheelLeftHeight <= 0.0f;
            bool rightContact = wheelRightHeight <= 0.0f;
            bool frontContact = wheelFrontHeight <= 0.0f;

            float DotUp = Vector3.Dot(Vector3.UnitY, vSurfaceNormal_wd);            
            if (frontContact)
            {
                // wheel height is zero or negative here, so the penetration depth projected onto
                // the wheel's strut direction moves the strut's local Y by that amount. The strut
                // vector is reset to its base length in FinalizeWheels before the next check.
                float l = wheelFrontHeight * DotUp;
                Vector3 dir = (l * vSurfaceNormal_wd);
                Vector3 n = Vector3.Transform(Gear.WheelFront.vSHUMWheelPos_ac, qOrientation_ac2wd);
                n.Normalize();

                float dot = Vector3.Dot(n, dir);                
                Gear.WheelFront.vSHUMWheelPos_ac.Y += dot;

                // Contact bits are added, not ORed. Each wheel is checked once, so the sum equals
                // the OR of the GroundContact flags, for example 1 + 2 + 4 = 7 with all three
                // wheels down.
                eGroundContact += (int)GroundContact.WheelFront;
            }

            if (leftContact)
            {
                float l = wheelLeftHeight * DotUp;
                Vector3 dir = (l * vSurfaceNormal_wd);
                Vector3 n = Vector3.Transform(Gear.WheelLeft.vSHUMWheelPos_ac, qOrientation_ac2wd);
                n.Normalize();

                float dot = Vector3.Dot(n, dir);
                Gear.WheelLeft.vSHUMWheelPos_ac.Y += dot;
                
                eGroundContact += (int)GroundContact.WheelLeft;
            }

            if (rightContact)
            {
                float l = wheelRightHeight * DotUp;
                Vector3 dir = (l * vSurfaceNormal_wd);
                Vector3 n = Vector3.Transform(Gear.WheelRight.vSHUMWheelPos_ac, qOrientation_ac2wd);
                n.Normalize();

                float dot = Vector3.Dot(n, dir);
                Gear.WheelRight.vSHUMWheelPos_ac.Y += dot;

                eGroundContact += (int)GroundContact.WheelRight;
            }
        }

        /// <summary>
        /// Limits the touch down velocity.
        /// </summary>
        private void LimitTouchDownVelocity()
        {
            Vector3 vSurfaceVelocity_sf = Vector3.Transform(Velocity_wd, qOrientation_wd2sf);
            // A sink rate faster than 6.5 per second along the surface normal is set to zero, not
            // to 6.5. The velocity along the surface is kept. This runs only while a wheel is on
            // the ground.
            if (vSurfaceVelocity_sf.Y < -6.5f)
            {
                vSurfaceVelocity_sf.Y = 0;
                Velocity_wd = Vector3.Transform(vSurfaceVelocity_sf, qOrientation_sf2wd);
            }
        }

        /// <summary>
        /// Calculates the surface transformation.
        /// </summary>
        private void CalculateSurfaceTransformation()
        {
            // The ground plane is spanned by three sample points: front wheel height at x = -1,
            // left at z = 1 and right at z = -1. These are fixed unit offsets, not the actual
            // wheel positions, so only the height differences shape the plane. With equal heights
            // v0 is (1,0,1), v1 is (1,0,-1), and their cross product normalizes to (0,1,0).
            Vector3 v0 = new Vector3(0.0f, GroundHeightWheelLeft_wd, 1.0f) - new Vector3(-1.0f, GroundHeightWheelFront_wd, 0.0f);
            Vector3 v1 = new Vector3(0.0f, GroundHeightWheelRight_wd, -1.0f) - new Vector3(-1.0f, GroundHeightWheelFront_wd, 0.0f);
            // The cross product order makes the normal point up for ground that is roughly level.
            // Swapping v0 and v1 flips it downward.
            Vector3 v2 = Vector3.Cross(v0, v1);
            v2.Normalize();
            Vector3 v3 = v0;
            v3.Normalize();
            Vector3 v4 = Vector3.Cross(v3, v2);

            // The columns are the surface x, y and z axes in world coordinates, with the normal as
            // the local up axis. XNA uses row vectors, so this is read as the surface-to-world
            // rotation.
            Matrix matSectoWd = new Matrix(
                    v3.X, v2.X, v4.X, 0.0f,
                    v3.Y, v2.Y, v4.Y, 0.0f,
                    v3.Z, v2.Z, v4.Z, 0.0f,
                    0.0f, 0.0f, 0.0f, 1.0f);
            qOrientation_sf2wd = Quaternion.CreateFromRotationMatrix(matSectoWd);
            qOrientation_sf2wd.Normalize();

            qOrientation_wd2sf = Quaternion.Conjugate(qOrientation_sf2wd);
            qOrientation_wd2sf.Normalize();

            // This combines the surface-to-world and world-to-aircraft rotations. It uses the
            // orientation from before this step's integration, because CalculateRotation runs
            // later in the step.
            qOrientation_sf2ac = qOrientation_sf2wd * qOrientation_wd2ac;
            qOrientation_sf2ac.Normalize();
            qOrientation_ac2sf = Quaternion.Conjugate(qOrientation_sf2ac);
            qOrientation_ac2sf.Normalize();

            vSurfaceNormal_wd = v2;
        }

        /// <summary>
        /// Gets the forcesWL moment ground contact.
        /// </summary>
        /// <param name="eGroundContact">Enum of ground contact.</param>
        /// <param name="vWLAircraftForce_ac">The aircraft force_aircraft coord sys of WL.</param>
        /// <param name="vWRAircraftForce_ac">The aircraft force_aircraft coord sys of WR.</param>
        /// <param name="vWFAircraftForce_ac">The aircraft force_aircraft coord sys of WF.</param>
        /// <param name="vWLMoment_ac">The moment_aircraft coord sys of WL.</param>
        /// <param name="vWRMoment_ac">The moment_aircraft coord sys of WR.</param>
        /// <param name="vWFMoment_ac">The moment_aircraft coord sys of WF.</param>
        private void GetForcesMomentGroundContact(int eGroundContact, out Vector3 vWLAircraftForce_ac, out Vector3 vWRAircraftForce_ac, out Vector3 vWFAircraftForce_ac, out Vector3 vWLMoment_ac, out Vector3 vWRMoment_ac, out Vector3 vWFMoment_ac, float TimeStep)
        {
            vWLAircraftForce_ac = Vector3.Zero;
            vWRAircraftForce_ac = Vector3.Zero;
            vWFAircraftForce_ac = Vector3.Zero;
            vWLMoment_ac = Vector3.Zero;
            vWRMoment_ac = Vector3.Zero;
            vWFMoment_ac = Vector3.Zero;

            Vector3 ForceWF_ac;
            Vector3 MomentWF_ac;
            Vector3 AntiForceWF_ac;
            Vector3 AntiMomentWF_ac;
            Vector3 ForceWL_ac;
            Vector3 MomentWL_ac;
            Vector3 AntiForceWL_ac;
            Vector3 AntiMomentWL_ac;
            Vector3 ForceWR_ac;
            Vector3 MomentWR_ac;
            Vector3 AntiForceWR_ac;
            Vector3 AntiMomentWR_ac;
            int nContacts = 0;
            // nContacts is at least 1 whenever this method is called, because SimulationStep calls
            // it only when eGroundContact is not None. This keeps the division of TotalForce_ac
            // below from dividing by zero.
            nContacts += ((eGroundContact & (int)GroundContact.WheelFront) == (int)GroundContact.WheelFront) ? 1 : 0;
            nContacts += ((eGroundContact & (int)GroundContact.WheelRight) == (int)GroundContact.WheelRight) ? 1 : 0;
            nContacts += ((eGroundContact & (int)GroundContact.WheelLeft) == (int)GroundContact.WheelLeft) ? 1 : 0;

            if ((eGroundContact & (int)GroundContact.WheelFront) == (int)GroundContact.WheelFront)
            {
                // Strut closing speed is the aircraft Y velocity at the strut's upper mount minus
                // the wheel's own Y velocity.
                Gear.WheelFront.dVel_ac =
                    (Velocity_ac +
                     Vector3.Cross(AngularVelocity_ac, Gear.WheelFront.vCGShockAbsorberWheelUpperPos_ac)).Y -
                    Gear.WheelFront.vWdWheelVel_ac.Y;
                // Strut extension is measured relative to the base length, so 0 means unloaded and
                // a negative value means compressed. The value is rounded to centimetres, which
                // removes tiny oscillations.
                Gear.WheelFront.dLen_ac = Gear.WheelFront.vSHUMWheelPos_ac.Length() -
                                                 Gear.WheelFront.ShockAbsorberBaseLength;
                Gear.WheelFront.dVel_ac = (float)Math.Round(Gear.WheelFront.dVel_ac, 2);
                Gear.WheelFront.dLen_ac = (float)Math.Round(Gear.WheelFront.dLen_ac, 2);
                Gear.WheelFront.GetForcesMoment(qOrientation_wd2ac, qOrientation_ac2sf, out ForceWF_ac, out MomentWF_ac, out AntiForceWF_ac, TimeStep);
                // The spring force from the wheel is passed in and comes back overwritten as the
                // friction counter-force, so AntiForceW*_ac holds only the friction result after
                // this call.
                Gear.WheelFront.
                    GetFrictionForceMoment(Velocity_ac, AngularVelocity_ac, qOrientation_wd2ac, qOrientation_ac2sf, TotalForce_ac / nContacts, AntiForceWF_ac, mass, TimeStep, out AntiForceWF_ac,
                                           out AntiMomentWF_ac);
                vWFAircraftForce_ac = ForceWF_ac + AntiForceWF_ac;
                vWFMoment_ac = MomentWF_ac + AntiMomentWF_ac;
            }

            if ((eGroundContact & (int)GroundContact.WheelRight) == (int)GroundContact.WheelRight)
            {
                Gear.WheelRight.dVel_ac =
                    (Velocity_ac +
                     Vector3.Cross(AngularVelocity_ac, Gear.WheelRight.vCGShockAbsorberWheelUpperPos_ac)).Y -
                    Gear.WheelRight.vWdWheelVel_ac.Y;
                Gear.WheelRight.dLen_ac = Gear.WheelRight.vSHUMWheelPos_ac.Length() -
                                                 Gear.WheelRight.ShockAbsorberBaseLength;
                Gear.WheelRight.dVel_ac = (float)Math.Round(Gear.WheelRight.dVel_ac, 2);
                Gear.WheelRight.dLen_ac = (float)Math.Round(Gear.WheelRight.dLen_ac, 2);
                Gear.WheelRight.GetForcesMoment(qOrientation_wd2ac, qOrientation_ac2sf, out ForceWR_ac, out MomentWR_ac, out AntiForceWR_ac,
                                                     TimeStep);
                Gear.WheelRight.
                    GetFrictionForceMoment(Velocity_ac, AngularVelocity_ac, qOrientation_wd2ac, qOrientation_ac2sf, TotalForce_ac / nContacts, AntiForceWR_ac, mass, TimeStep, out AntiForceWR_ac,
                                           out AntiMomentWR_ac);
                vWRAircraftForce_ac = ForceWR_ac + AntiForceWR_ac;
                vWRMoment_ac = MomentWR_ac + AntiMomentWR_ac;
            }

            if ((eGroundContact & (int)GroundContact.WheelLeft) == (int)GroundContact.WheelLeft)
            {
                Gear.WheelLeft.dVel_ac =
                    (Velocity_ac +
                     Vector3.Cross(AngularVelocity_ac, Gear.WheelLeft.vCGShockAbsorberWheelUpperPos_ac)).Y -
                    Gear.WheelLeft.vWdWheelVel_ac.Y;
                Gear.WheelLeft.dLen_ac = Gear.WheelLeft.vSHUMWheelPos_ac.Length() -
                                                 Gear.WheelLeft.ShockAbsorberBaseLength;
                Gear.WheelLeft.dVel_ac = (float)Math.Round(Gear.WheelLeft.dVel_ac, 2);
                Gear.WheelLeft.dLen_ac = (float)Math.Round(Gear.WheelLeft.dLen_ac, 2);
                Gear.WheelLeft.GetForcesMoment(qOrientation_wd2ac, qOrientation_ac2sf, out ForceWL_ac, out MomentWL_ac, out AntiForceWL_ac,
                                                    TimeStep);
                Gear.WheelLeft.
                    GetFrictionForceMoment(Velocity_ac, AngularVelocity_ac, qOrientation_wd2ac, qOrientation_ac2sf, TotalForce_ac / nContacts, AntiForceWL_ac, mass, TimeStep, out AntiForceWL_ac,
                                           out AntiMomentWL_ac);
                vWLAircraftForce_ac = ForceWL_ac + AntiForceWL_ac;
                vWLMoment_ac = MomentWL_ac + AntiMomentWL_ac;
            }

			AntiVibration(ref vWFAircraftForce_ac, ref vWLAircraftForce_ac, ref vWRAircraftForce_ac);

        }

        /// <summary>
        /// Calculates the translation.
        /// </summary>
        /// <param name="TimeStep">The time step.</param>
        private void CalculateTranslation(float TimeStep)
        {
			// This uses explicit Euler integration with the force total from this step. Mass must
			// be nonzero, which Init ensures only if the loaded element masses sum to a nonzero
			// value.
			Velocity_wd += Vector3.Multiply(TotalForce_wd, ((float)TimeStep / mass));
			Velocity_ac = Vector3.Transform(Velocity_wd, qOrientation_wd2ac);			

			// limit airspeed to max 360 km/h = 100 m/s
            const float MaxAirspeed = 100.0F;
			
			// Forward flight is along negative aircraft X, as with ThrustMax_ac, so only forward
			// speed is capped at 100. Backward and sideways speeds are not limited.
			if (Velocity_ac.X < -MaxAirspeed)
			{
				Vector3 v = Velocity_ac;
				v.X = -MaxAirspeed;
				Velocity_ac = v;
				Velocity_wd = Vector3.Transform(Velocity_ac, qOrientation_ac2wd);
			}

			Position_wd += Vector3.Multiply(Velocity_wd, (float)TimeStep);
			Position_ac = Vector3.Transform(Position_wd, qOrientation_wd2ac);

			// round to prevent liquid air between wing and ground
			Position_wd = PhysicsHelper.Round(Position_wd, 3);
			Position_ac = PhysicsHelper.Round(Position_ac, 3);			
        }

        /// <summary>
        /// Calculates the rotation.
        /// </summary>
        /// <param name="TimeStep">The time step.</param>
        private void CalculateRotation(float TimeStep)
        {
			Vector3 Torque = new Vector3();
			Torque = Vector3.Transform(AngularVelocity_ac, Inertia);

			Vector3 TorqueCalc = new Vector3();
			TorqueCalc = Vector3.Cross(AngularVelocity_ac, Torque);
			Vector3 TorqueResult = new Vector3();

			TorqueResult = Moment_ac - TorqueCalc;

			// > pitch damper
			Vector3 TorqueDamper = new Vector3();
			// A fixed linear damping of 5000, 5000 and 3000 times the angular rate is always
			// applied, in the air and on the ground.
			TorqueDamper.X = 5000 * AngularVelocity_ac.X;
			TorqueDamper.Y = 5000 * AngularVelocity_ac.Y;
			TorqueDamper.Z = 3000 * AngularVelocity_ac.Z;

			TorqueResult -= TorqueDamper;
			// < pitch damper
			
			Vector3 AngularAccel = new Vector3();
			AngularAccel = Vector3.Transform(TorqueResult, InverseInertia);
			AngularVelocity_ac += Vector3.Multiply(AngularAccel, (float)TimeStep);

			// This builds the quaternion (w, 1), not the pure quaternion (w, 0), so the product
			// with the orientation adds a term proportional to the orientation itself. That term
			// is removed by the normalization that follows.
			Quaternion q = new Quaternion(AngularVelocity_ac, 1.0f);
			Quaternion dq = Quaternion.Multiply(Quaternion.Multiply(qOrientation_ac2wd, q), (float)(0.5f * TimeStep));

			qOrientation_ac2wd += dq; // integration of quaternion
			// The orientation must be renormalized every step, because additive quaternion
			// integration drifts off unit length.
			qOrientation_ac2wd = Quaternion.Normalize(qOrientation_ac2wd); // normalize after integration
			qOrientation_wd2ac = Quaternion.Conjugate(qOrientation_ac2wd);
			qOrientation_wd2ac = Quaternion.Normalize(qOrientation_wd2ac);			
        }

        /// <summary>
        /// Calculates the roll, pitch and yaw.
        /// </summary>
        private void CalculateRollPitchYaw()
        {
            Matrix tmpMat = Matrix.CreateFromQuaternion(qOrientation_ac2wd);
            // Angle extraction assumes forward is the aircraft X row and up is the Y row of the
            // rotation matrix. Asin clamps to -90 through 90 degrees, so pitch cannot show beyond
            // vertical. A value slightly above 1 from rounding would give NaN.
            Pitch = MathHelper.ToDegrees((float)Math.Asin(tmpMat.M12));
            Yaw = MathHelper.ToDegrees((float)Math.Atan2(-tmpMat.M13, tmpMat.M11));
            Roll = MathHelper.ToDegrees((float)Math.Atan2(-tmpMat.M32, tmpMat.M22));

        }

        /// <summary>
        /// Finalizes the wheels.
        /// </summary>
        private void FinalizeWheels(int eGroundContact)
        {
            int eGroundContact2;

            Gear.WheelFront.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelFront.vCGWheelPos_ac, qOrientation_ac2wd);
            // Each strut is reset to its unloaded base length before the second contact check,
            // which then compresses it again against the ground using the updated pose.
            Gear.WheelFront.vSHUMWheelPos_ac.Y = -Gear.WheelFront.ShockAbsorberBaseLength;
            Gear.WheelRight.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelRight.vCGWheelPos_ac, qOrientation_ac2wd);
            Gear.WheelRight.vSHUMWheelPos_ac.Y = -Gear.WheelRight.ShockAbsorberBaseLength;
            Gear.WheelLeft.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelLeft.vCGWheelPos_ac, qOrientation_ac2wd);
            Gear.WheelLeft.vSHUMWheelPos_ac.Y = -Gear.WheelLeft.ShockAbsorberBaseLength;

            // The contact result of this second check is not used. The call is made only to
            // reposition the struts.
            CheckGroundContact(out eGroundContact2);
            // Only the front strut's clamp affects the result. When it bottoms out, the rotation
            // rate about Z is zeroed so the nose cannot pitch further into the ground.
            bool limited = LimitShockAbsorberLength(ref Gear.WheelFront.vSHUMWheelPos_ac, Gear.WheelFront.ShockAbsorberBaseLength, 0.3f);
            if (limited)
            {
                AngularVelocity_ac.Z = 0.0F;
            }

            Gear.WheelFront.vCGWheelDynamicPos_ac = Gear.WheelFront.vCGShockAbsorberWheelUpperPos_ac + Gear.WheelFront.vSHUMWheelPos_ac;
            Gear.WheelFront.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelFront.vCGWheelDynamicPos_ac, qOrientation_ac2wd);
            Gear.WheelFront.dLen_ac = Gear.WheelFront.vSHUMWheelPos_ac.Length() - Gear.WheelFront.ShockAbsorberBaseLength;


            LimitShockAbsorberLength(ref Gear.WheelRight.vSHUMWheelPos_ac, Gear.WheelRight.ShockAbsorberBaseLength, 0.3f);
            Gear.WheelRight.vCGWheelDynamicPos_ac = Gear.WheelRight.vCGShockAbsorberWheelUpperPos_ac + Gear.WheelRight.vSHUMWheelPos_ac;
            Gear.WheelRight.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelRight.vCGWheelDynamicPos_ac, qOrientation_ac2wd);
            Gear.WheelRight.dLen_ac = Gear.WheelRight.vSHUMWheelPos_ac.Length() - Gear.WheelRight.ShockAbsorberBaseLength;

            LimitShockAbsorberLength(ref Gear.WheelLeft.vSHUMWheelPos_ac, Gear.WheelLeft.ShockAbsorberBaseLength, 0.3f);
            Gear.WheelLeft.vCGWheelDynamicPos_ac = Gear.WheelLeft.vCGShockAbsorberWheelUpperPos_ac + Gear.WheelLeft.vSHUMWheelPos_ac;
            Gear.WheelLeft.vWdWheelPos_wd = Position_wd + Vector3.Transform(Gear.WheelLeft.vCGWheelDynamicPos_ac, qOrientation_ac2wd);
            Gear.WheelLeft.dLen_ac = Gear.WheelLeft.vSHUMWheelPos_ac.Length() - Gear.WheelLeft.ShockAbsorberBaseLength;
        }

		/// <summary>
		/// When mass does not move it means that mass is not compensated. This routine is to compensate it in case of not moving
		/// </summary>
		/// <param name="vWFAircraftForce_ac"></param>
		/// <param name="vWLAircraftForce_ac"></param>
		/// <param name="vWRAircraftForce_ac"></param>
		private void AntiVibration(ref Vector3 vWFAircraftForce_ac, ref Vector3 vWLAircraftForce_ac, ref Vector3 vWRAircraftForce_ac)
		{
			// all wheels are on the ground
			int eFullCollission = (int)GroundContact.WheelFront | (int)GroundContact.WheelLeft | (int)GroundContact.WheelRight;
			// The comparison uses nGroundContact from the previous step, because it is updated
			// only at the end of SimulationStep.
			bool bVibracion = eFullCollission == nGroundContact;
			bool bStop = Math.Abs(Velocity_ac.X) < 0.01F; // airplane does not move in x direction szero airspeed
			int nDamper = 30; // how long do we vibrate
			if (bStop && bVibracion == true)
			{
				// For the first 30 standstill steps the wheel forces are summed and passed through
				// unchanged.
				if (nVibCounter < nDamper) // increment forces
				{
					ForceWF += vWFAircraftForce_ac;
					ForceWL += vWLAircraftForce_ac;
					ForceWR += vWRAircraftForce_ac;
					nVibCounter++;
					return;
				}

				// On step 31 the summed forces are averaged in the surface frame. Each vertical
				// force is then scaled so the three together cancel gravity, keeping each wheel's
				// share. For example, if the means are 3000, 3000 and 2000 against a gravity of
				// -9000, f is -1000, and the parts 375, 375 and 250 are subtracted, so the sum
				// becomes 9000. Sideways components are dropped. If the vertical sum is zero, the
				// division gives NaN.
				if (nVibCounter == nDamper)
				{
					nVibCounter++; // ok we once calculate newly the forces
					ForceWF = Vector3.Transform(ForceWF, qOrientation_ac2sf);
					ForceWL = Vector3.Transform(ForceWL, qOrientation_ac2sf);
					ForceWR = Vector3.Transform(ForceWR, qOrientation_ac2sf);
					Vector3 Gravity = -mass * PhysicsHelper.g * Vector3.UnitY;
					Gravity = Vector3.Transform(Gravity, qOrientation_wd2sf);

					ForceWF.Y = ForceWF.Y / nDamper; // mean
					ForceWL.Y = ForceWL.Y / nDamper; // mean
					ForceWR.Y = ForceWR.Y / nDamper; // mean
					float tmpVerticalForces = ForceWF.Y + ForceWL.Y + ForceWR.Y; // should be how much the mass needs
					float f = Gravity.Y + tmpVerticalForces; // must compensate
					float tmpWF_compensate= f * ForceWF.Y / tmpVerticalForces;
					float tmpWL_compensate = f * ForceWL.Y / tmpVerticalForces;
					float tmpWR_compensate = f * ForceWR.Y / tmpVerticalForces;
					ForceWF.Y -= tmpWF_compensate;
					ForceWL.Y -= tmpWL_compensate;
					ForceWR.Y -= tmpWR_compensate;
					ForceWF.X = 0;
					ForceWF.Z = 0;
					ForceWL.X = 0;
					ForceWL.Z = 0;
					ForceWR.X = 0;
					ForceWR.Z = 0;
					ForceWF = Vector3.Transform(ForceWF, qOrientation_sf2ac);
					ForceWL = Vector3.Transform(ForceWL, qOrientation_sf2ac);
					ForceWR = Vector3.Transform(ForceWR, qOrientation_sf2ac);
					vWFAircraftForce_ac = ForceWF;
					vWLAircraftForce_ac = ForceWL;
					vWRAircraftForce_ac = ForceWR;
					return;
				}
				// From then on the stored balanced forces are applied every step and all motion is
				// zeroed, which holds the aircraft still until it moves in X or loses full
				// contact.
				if (nVibCounter > nDamper) // no vibration move the plane
				{
					Velocity_ac = Vector3.Zero;
					Velocity_wd = Vector3.Zero;
					AngularVelocity_ac = Vector3.Zero;
					vWFAircraftForce_ac = ForceWF;
					vWLAircraftForce_ac = ForceWL;
					vWRAircraftForce_ac = ForceWR;

					return;
				}
			}
			else
			{
				// Any motion or loss of full contact restarts the 30-step averaging from zero.
				nVibCounter = 0; // reset counter, also reset forces, should not be precure, because once after a while switch off
				ForceWF = Vector3.Zero;
				ForceWL = Vector3.Zero;
				ForceWR = Vector3.Zero;
			}
		}

        /// <summary>
        /// Limits the shock absorber length.
        /// </summary>
        /// <param name="vSHUMWheelPos_ac">The vSHUMWheelPos_ac.</param>
        /// <param name="BaseLen">The base len.</param>
        /// <param name="dMaxLen">The d max len.</param>
        /// <returns></returns>
        private bool LimitShockAbsorberLength(ref Vector3 vSHUMWheelPos_ac, float BaseLen, float dMaxLen)
        {
            // The strut is clamped to base length plus or minus 0.3 along its own direction. The
            // method returns true only when the strut is clamped at full compression.
            if (vSHUMWheelPos_ac.Length() > BaseLen + dMaxLen)
            {
                vSHUMWheelPos_ac = Vector3.Normalize(vSHUMWheelPos_ac) * (BaseLen + dMaxLen);
                return false;
            }
            if (vSHUMWheelPos_ac.Length() < BaseLen - dMaxLen)
            {
                // A zero-length strut vector would normalize to NaN here.
                vSHUMWheelPos_ac = Vector3.Normalize(vSHUMWheelPos_ac) * (BaseLen - dMaxLen);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Transform all forces to world coordinate system.
        /// </summary>
        private void TransformACForces2World()
        {
            LiftForce_wd = Vector3.Transform(LiftForce_ac, qOrientation_ac2wd);
            DragForce_wd = Vector3.Transform(DragForce_ac, qOrientation_ac2wd);
            Thrust_wd = Vector3.Transform(Thrust_ac, qOrientation_ac2wd);
        }

        /// <summary>
        /// Gets the forces moment motor fuselage.
        /// </summary>
        /// <param name="vForces_ac">The v forces_ac.</param>
        /// <param name="vMoment_ac">The v moment_ac.</param>
        private void GetForcesMomentMotorFuselage(out Vector3 vForces_ac, out Vector3 vMoment_ac)
        {
            vForces_ac = new Vector3();
            vMoment_ac = new Vector3();

            float Cd0 = 0.13f;
            float Dragarea = FuselageMotor.ADElementData.DimensionY * FuselageMotor.ADElementData.DimensionZ * (float)Math.PI;
            // Motor drag coefficient falls linearly with throttle, from 0.73 at idle to 0.2 at
            // full thrust. For example, half thrust gives 0.2 + 0.53 × 0.5 = 0.465. ThrustMax_ac.X
            // must be nonzero.
            Cd0 = 0.2f + 0.53f * (1 - (Thrust_ac.X / ThrustMax_ac.X));
            float DragCd = 0.5f * (float)PhysicsHelper.RHO_std * Dragarea * Cd0 * Velocity_ac.X * Velocity_ac.X;

            // Drag is applied only while moving forward (negative X). Velocity squared is
            // positive, so the resulting force is positive X, opposing the motion.
            if (Velocity_ac.X >= 0)
            {
                DragCd = 0;
            }

            vForces_ac.X = DragCd;
            vForces_ac.Y = 0;
            vForces_ac.Z = 0;
            vMoment_ac = Vector3.Cross(FuselageMotor.vCGCoordinates_ac, vForces_ac);
        }

        /// <summary>
        /// Gets the cockpit fuselage.
        /// </summary>
        /// <param name="vForces_ac">The v forces_ac.</param>
        /// <param name="vMoment_ac">The v moment_ac.</param>
        private void GetForcesMomentCockpitFuselage(out Vector3 vForces_ac, out Vector3 vMoment_ac)
        {
            vForces_ac = new Vector3();
            vMoment_ac = new Vector3();

            float MomentX = 0;
            float ReferenceAreaX = FuselageCockpit.ADElementData.DimensionY * FuselageCockpit.ADElementData.DimensionX;
            // Sideways Z motion creates a Z force of fixed coefficient 0.35 on the side area. The
            // sign is flipped so the force always opposes the motion. The name MomentX refers to
            // the resulting moment axis, but the value is a force.
            MomentX = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaX * 0.35f * Velocity_ac.Z * Velocity_ac.Z;

            if (Velocity_ac.Z > 0)
            {
                MomentX = -MomentX;
            }

            float MomentY = 0;
            float ReferenceAreaY = FuselageCockpit.ADElementData.DimensionZ * FuselageCockpit.ADElementData.DimensionX;
            MomentY = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaY * 0.35f * Velocity_ac.Y * Velocity_ac.Y;

            if (Velocity_ac.Y > 0)
            {
                MomentY = -MomentY;
            }

            vForces_ac.X = 0;
            vForces_ac.Y = MomentY;
            vForces_ac.Z = MomentX;
            vMoment_ac = Vector3.Cross(FuselageCockpit.vCGCoordinates_ac, vForces_ac);
        }

        /// <summary>
        /// Gets the tail fuselage.
        /// </summary>
        /// <param name="vForces_ac">The v forces_ac.</param>
        /// <param name="vMoment_ac">The v moment_ac.</param>
        private void GetForcesMomentTailFuselage(out Vector3 vForces_ac, out Vector3 vMoment_ac)
        {
            vForces_ac = new Vector3();
            vMoment_ac = new Vector3();

            float MomentX = 0;
            float ReferenceAreaX = FuselageTail.ADElementData.DimensionY * FuselageTail.ADElementData.DimensionX;
            MomentX = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaX * 0.35f * Velocity_ac.Z * Velocity_ac.Z;

            if (Velocity_ac.Z > 0)
            {
                MomentX = -MomentX;
            }

            float MomentY = 0;
            float ReferenceAreaY = FuselageTail.ADElementData.DimensionZ * FuselageTail.ADElementData.DimensionX;
            MomentY = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaY * 0.35f * Velocity_ac.Y * Velocity_ac.Y;

            if (Velocity_ac.Y > 0)
            {
                MomentY = -MomentY;
            }

            float MomentZ = 0;
            float ReferenceAreaZ = FuselageTail.ADElementData.DimensionY * FuselageTail.ADElementData.DimensionZ;
            MomentZ = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaZ * 0.35f * Velocity_ac.X * Velocity_ac.X;

            // Tail drag along X is applied only when moving backward (positive X). Forward flight
            // gives no tail drag here.
            if (Velocity_ac.X > 0)
            {
                MomentZ = -MomentZ;
            }
            else
            {
                MomentZ = 0;
            }

            vForces_ac.X = MomentZ;
            vForces_ac.Y = MomentY;
            vForces_ac.Z = MomentX;
            vMoment_ac = Vector3.Cross(FuselageTail.vCGCoordinates_ac, vForces_ac);
        }

        /// <summary>
        /// Gets the forces moment of stall rudder.
        /// If Rudder runs into stall, its force decreases to Cd of plate, better, than additional unsteady oscilation. This helps to avoid 
        /// spin
        /// </summary>
        /// <param name="vForces_ac">The vForces_ac.</param>
        /// <param name="vMoment_ac">The vMoment_ac.</param>
        private void GetForcesMomentStallRudder(out Vector3 vForces_ac, out Vector3 vMoment_ac)
        {
            vForces_ac = new Vector3();
            vMoment_ac = new Vector3();

            float MomentX = 0;
            float ReferenceAreaX = Rudder.ADElementData.DimensionY * Rudder.ADElementData.DimensionX;
            // Only the sideways component is modelled for the stalled rudder. It uses the flat
            // plate coefficient and opposes Z velocity.
            MomentX = 0.5f * (float)PhysicsHelper.RHO_std * ReferenceAreaX * PhysicsHelper.Cd_Plate * Velocity_ac.Z * Velocity_ac.Z;

            if (Velocity_ac.Z > 0)
            {
                MomentX = -MomentX;
            }

            vForces_ac.X = 0;
            vForces_ac.Y = 0;
            vForces_ac.Z = MomentX;
            vMoment_ac = Vector3.Cross(Rudder.vCGCoordinates_ac, vForces_ac);
        }

        /// <summary>
        /// Vibration counter
        /// </summary>
        private int nVibCounter;
    } // end class

  
} // end namespace
