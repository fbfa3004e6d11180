/*
 * Holds one aircraft's world position, orientation quaternion and control-surface deflections in
 * public fields that outside code writes, and turns them into body axes, a pilot head position, a
 * terrain crash test and a multi-mesh draw. Init must run once after model and objectEffect are
 * assigned, because RemapModel binds that single shared effect to every mesh part and Draw
 * afterwards only changes its parameters. Update and CheckForGroundCollision rotate model-space
 * points about the center of gravity, divide them by ten and offset them by position minus that
 * center. Draw uses the same rotation chain with the scale field and picks meshes by fixed index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ObroNex;

namespace GalveTec
{
    /// <summary>
    /// An aircraft instance needs model, objectEffect and texture set and Init called before Draw.
    /// Update should run after orientation or position changes so that the axes and pilot head
    /// position follow.
    /// </summary>
    public class AircraftObject
    {
        #region Public Fiels

        /// <summary>
        /// World position of the aircraft. Every transform below ends by adding position minus the
        /// rotated center of gravity.
        /// </summary>
        public Vector3 position = Vector3.Zero; 
        /// <summary>
        /// These three defaults are the model's own forward (-X), up (Y) and right (Z) axes. Update
        /// overwrites them with the rotated versions.
        /// </summary>
        public Vector3 lookAt = -Vector3.UnitX;
        public Vector3 up = Vector3.UnitY;
        public Vector3 right = Vector3.UnitZ;
       
        // Position of pilot1's head
        public Vector3 Pilot1HeadPosition = new Vector3();
        /// <summary>
        /// Head position in model units. Update rotates it about the center of gravity and divides
        /// it by ten before adding position.
        /// </summary>
        public Vector3 Pilot1HeadOriginalPosition = new Vector3(2.889f, 0.404f, 0.223f);
        /// <summary>
        /// Set by Update to -0.9 times the rotated head point. This is the part of the model-unit
        /// offset that the divide by ten removes.
        /// </summary>
        public Vector3 Pilot1PositionCorrection = new Vector3();

        // The plane model
        public Model model;

        // The world matrix
        private Matrix world;

        // The plane effect
        public Effect objectEffect;

        // The scale
        public float scale = 1;

        // The texture to be used
        public Texture2D texture;

        // Aircraft control parameters
        public float rudder;
        /// <summary>
        /// Together with rudder above, elevator, aileron and flaps are deflection angles in
        /// degrees. Draw passes each through MathHelper.ToRadians to turn the matching mesh about
        /// its hinge.
        /// </summary>
        public float elevator;
        public float aileron;
        public float flaps;
        public float trim;
        public float powerPercentage;
        public float speed;

        // Ground contact
        public bool groundContactLeft;
        public bool groundContactRight;
        public bool groundContactFront;

        // Collision parameters
        public float terrainHeightLeft;
        public float terrainHeightRight;
        public float terrainHeightFront;

        // Center of gravity
        public Vector3 centerOfGravity = Vector3.Zero;

        // Collision points
        private Vector3 wingTipRight = new Vector3(2.633f, -0.070f, -4.989f);
        /// <summary>
        /// Like wingTipRight above, these collision points are in model units.
        /// CheckForGroundCollision rotates each one, divides it by ten and compares it with the
        /// terrain height.
        /// </summary>
        private Vector3 wingTipLeft = new Vector3(2.633f, -0.070f, 4.989f);
        private Vector3 back = new Vector3(7.470f, -0.189f, 0.000f);
        private Vector3 top = new Vector3(2.698f, 0.696f, 0f);
        private Vector3 topBack = new Vector3(7.808f, 1.613f, 0f);
        private Vector3 bottomFront = new Vector3(0.807f, -0.522f, 0f);

        // Orientation quaternion
        public Quaternion orientation = new Quaternion();  

        // Flightdata
        public float pitch;
        public float roll;
        public bool stall;

        // Ground contact parameters
        public float leftWheelImpression;
        /// <summary>
        /// Like leftWheelImpression above, these are vertical offsets in model units that Draw adds
        /// to each wheel mesh. Half of each, plus a small constant on the main gear, lifts the
        /// strut. frontWheelRotation is the nose wheel's steering angle about Y, in degrees.
        /// </summary>
        public float rightWheelImpression;
        public float frontWheelImpression;
        public float frontWheelRotation;

        #endregion

        #region Initialization

        public AircraftObject()
        {

        }

        /// <summary>
        /// Requires model and objectEffect to be non-null. After RemapModel every mesh part draws
        /// with objectEffect, so Draw can steer all meshes through that one effect's parameters.
        /// The sky colours are set once here and are not touched again by Draw.
        /// </summary>
        public void Init()
        {
            RemapModel(this.model, this.objectEffect);

            this.objectEffect.CurrentTechnique = this.objectEffect.Techniques["SimpleLight"];
            this.objectEffect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));
            this.objectEffect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f));
        }

        #endregion

        #region Public Methods

        public void UpdateWorldMatrix()
        {
            
        }

        /// <summary>
        /// Derives the body axes and pilot head placement from orientation and position. It does
        /// not read or change world, which only Draw uses.
        /// </summary>
        public void Update()
        {
            // Each axis is the model's rest axis rotated by orientation. The normalize guards
            // against a slightly non-unit quaternion.
            lookAt = Vector3.Normalize(Vector3.Transform(-Vector3.UnitX, Matrix.CreateFromQuaternion(orientation)));
            up = Vector3.Normalize(Vector3.Transform(Vector3.UnitY, Matrix.CreateFromQuaternion(orientation)));
            right = Vector3.Normalize(Vector3.Transform(Vector3.UnitZ, Matrix.CreateFromQuaternion(orientation)));

            // The center of gravity is rotated into world directions and scaled by one tenth, the
            // same factor applied to the head point below.
            Vector3 cog = Vector3.Transform(centerOfGravity, orientation) / 10f;
            // XNA multiplies row vectors, so the leftmost matrix applies first: shift by cog,
            // rotate, then shift back. With an identity orientation the three cancel, and the
            // result is just Pilot1HeadOriginalPosition.
            Vector3 position_rotCoG = Vector3.Transform(Pilot1HeadOriginalPosition, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            Pilot1HeadPosition = position - cog + position_rotCoG / 10f;            
            // Worked example with identity orientation: the rotated point is (2.889, 0.404,
            // 0.223). The head lands at position - cog + (0.2889, 0.0404, 0.0223), and the
            // correction becomes (-2.6001, -0.3636, -0.2007).
            Pilot1PositionCorrection = position_rotCoG * -9 / 10f;
        }

        /// <summary>
        /// Returns true when any of seven points on the aircraft lies strictly below the terrain
        /// height at its X/Z. The points are the model origin, bottomFront, both wing tips, back,
        /// top and topBack. The ref parameters are only read here.
        /// </summary>
        public bool CheckForGroundCollision(ref ObroNex.Aircraft planePhysics, ref Terrain t)
        {
            // The flag only accumulates. Every point is tested even after one has already hit, and
            // the result is true if any did.
            bool crash = false;

            // The center of gravity comes from the physics object's CoG_ac and qOrientation_ac2wd.
            // The rotation in each point test uses this object's orientation field.
            Vector3 cog = Vector3.Transform(planePhysics.CoG_ac, planePhysics.qOrientation_ac2wd) / 10f;

            // The first test point is the model origin. It is rotated about cog and then mapped to
            // world space the same way Update maps the pilot head.
            Vector3 position_rotCoG = Vector3.Transform(Vector3.Zero, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            position_rotCoG = position - cog + position_rotCoG / 10f;
            if (position_rotCoG.Y < t.GetHeight(position_rotCoG.X, position_rotCoG.Z))
            {
                crash = true;
            }

            // Each remaining point follows the same steps: rotate about cog, divide by ten, add
            // position minus cog, then compare its Y with Terrain.GetHeight at its X and Z. A
            // point exactly at terrain height does not count as a crash.
            Vector3 point_rotCoG = Vector3.Transform(bottomFront, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            point_rotCoG = Vector3.Transform(wingTipRight, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            point_rotCoG = Vector3.Transform(wingTipLeft, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            point_rotCoG = Vector3.Transform(back, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            point_rotCoG = Vector3.Transform(top, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            point_rotCoG = Vector3.Transform(topBack, Matrix.CreateTranslation(cog) * Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog));
            point_rotCoG = position - cog + point_rotCoG / 10f;
            if (point_rotCoG.Y < t.GetHeight(point_rotCoG.X, point_rotCoG.Z))
            {
                crash = true;
            }

            return crash;
        }

        /// <summary>
        /// Draws the aircraft through the shared objectEffect. It needs the model to have at least
        /// 22 meshes, because indices 0 to 21 are used directly. With CoarseShadowOnly only mesh 7
        /// is drawn. Otherwise it draws each moving part with its own world matrix, then the fixed
        /// body, cockpit and windows.
        /// </summary>
        public void Draw(GraphicsDevice device, CameraObject camera, Vector3 sunPosition, bool CoarseShadowOnly, bool fineShadow, bool insideAircraft, float planeVisibility)
        {
            Vector3 midleye = camera.cameraPosition;
            // Both shadow passes use the technique without the depth buffer, and normal drawing
            // uses SimpleLight, the technique Init selected.
            if (CoarseShadowOnly || fineShadow) this.objectEffect.CurrentTechnique = this.objectEffect.Techniques["SimpleLightNoZBuffer"];
            else this.objectEffect.CurrentTechnique = this.objectEffect.Techniques["SimpleLight"];
            // The fourth component is zero, so the camera and sun positions are passed to the
            // shader as direction-style vectors.
            this.objectEffect.Parameters["CamPosition"].SetValue(new Vector4(midleye.X, midleye.Y, midleye.Z, 0));
            this.objectEffect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0f));
            this.objectEffect.Parameters["MeshTexture"].SetValue(this.texture);
            // Glas and Cockpit are reset to false at the start of every call. The previous Draw
            // may have left them true after the window or cockpit meshes.
            this.objectEffect.Parameters["Glas"].SetValue(false);
            this.objectEffect.Parameters["Cockpit"].SetValue(false);
            this.objectEffect.Parameters["Inside"].SetValue(insideAircraft);
            this.objectEffect.Parameters["Shadow"].SetValue(CoarseShadowOnly || fineShadow);
            this.objectEffect.Parameters["Visibility"].SetValue(planeVisibility);
            // CommitChanges pushes the parameter changes to the effect so that the next mesh draw
            // uses them. The same step follows every parameter change below.
            this.objectEffect.CommitChanges();

            // Same rotated, one-tenth center of gravity as in Update. It forms the pivot of the
            // whole-aircraft rotation in every world matrix below.
            Vector3 cog = Vector3.Transform(centerOfGravity, orientation) / 10f;     
       
            if (!CoarseShadowOnly)
            {
                // Hinge axes in model space, normalized because Matrix.CreateFromAxisAngle expects
                // a unit axis.
                Vector3 axisTailleron = new Vector3(0.231f, 1.123f, 0f);
                axisTailleron.Normalize();
                // UnitZ is already unit length, so this normalize leaves it unchanged.
                Vector3 axisSeitenruder = Vector3.UnitZ;
                axisSeitenruder.Normalize();
                Vector3 axisAileronRight = new Vector3(-0.164f, 0.22f, 2.585f);
                axisAileronRight.Normalize();
                Vector3 axisAileronLeft = new Vector3(-0.164f, 0.22f, -2.585f);
                axisAileronLeft.Normalize();
                Vector3 axisFlapRight = new Vector3(-0.096f, 0.122f, 1.427f);
                axisFlapRight.Normalize();
                Vector3 axisFlapLeft = new Vector3(-0.096f, 0.122f, -1.427f);
                axisFlapLeft.Normalize();

                // Draw the aileron
                world = (Matrix.CreateTranslation(
                              new Vector3(-3.243f, 0.21f, 3.385f)) *
                              Matrix.CreateFromAxisAngle(axisFlapLeft, MathHelper.ToRadians(-aileron)) *
                              Matrix.CreateTranslation(
                              new Vector3(3.243f, -0.21f, -3.385f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                // The world matrix above moves the hinge point to the origin, turns the mesh about
                // its axis, and moves it back. It then applies the common chain: rotate about cog,
                // scale, and translate to position minus cog.
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();                
                this.model.Meshes[16].Draw();

                world = (Matrix.CreateTranslation(
                              new Vector3(-3.243f, 0.21f, -3.385f)) *
                              Matrix.CreateFromAxisAngle(axisFlapRight, MathHelper.ToRadians(-aileron)) *
                              Matrix.CreateTranslation(
                              new Vector3(3.243f, -0.21f, 3.385f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();                
                // Both meshes 16 and 17 turn by -aileron, but about axes mirrored in Z. A mirrored
                // rotation with the same angle sign turns the other way, so these two surfaces
                // deflect in opposite senses.
                this.model.Meshes[17].Draw();

                // Draw the flaps
                world = (Matrix.CreateTranslation(
                              new Vector3(-3.407f, 0.431f, 0.796f)) *
                              Matrix.CreateFromAxisAngle(axisAileronLeft, MathHelper.ToRadians(-flaps)) *
                              Matrix.CreateTranslation(
                              new Vector3(3.407f, -0.431f, -0.796f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                // Meshes 9 and 18 use axes mirrored in Z and opposite angle signs (-flaps and
                // +flaps). The two rotations are therefore mirror images, and both sides deflect
                // together.
                this.model.Meshes[9].Draw();

                world = (Matrix.CreateTranslation(
                              new Vector3(-3.407f, 0.431f, -0.796f)) *
                              Matrix.CreateFromAxisAngle(axisAileronRight, MathHelper.ToRadians(flaps)) *
                              Matrix.CreateTranslation(
                              new Vector3(3.407f, -0.431f, 0.796f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                this.model.Meshes[18].Draw();

                // Draw the elevator stabilizer
                world = (Matrix.CreateTranslation(
                              new Vector3(-7.050f, -0.168f, 1.552f)) *
                              Matrix.CreateFromAxisAngle(axisSeitenruder, MathHelper.ToRadians(elevator)) *
                              Matrix.CreateTranslation(
                              new Vector3(7.050f, 0.168f, -1.552f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                // The elevator hinges about the model Z axis through its pivot point and turns by
                // the elevator angle.
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                this.model.Meshes[19].Draw();

                // Draw the rudder
                world = (Matrix.CreateTranslation(
                              new Vector3(-7.301f, -0.318f, 0.000f)) *
                              Matrix.CreateFromAxisAngle(axisTailleron, MathHelper.ToRadians(rudder)) *
                              Matrix.CreateTranslation(
                              new Vector3(7.301f, 0.318f, 0.000f))) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                // The rudder hinges about the tilted axisTailleron through its pivot and turns by
                // the rudder angle.
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                this.model.Meshes[20].Draw();

                // Draw the landing gears
                // Left wheel
                world = Matrix.CreateTranslation(new Vector3(0, leftWheelImpression, 0)) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                // Mesh 6 is raised by the full leftWheelImpression, with no rotation of its own.
                this.model.Meshes[6].Draw();

                world = Matrix.CreateTranslation(new Vector3(0, leftWheelImpression / 2 + 0.04f, 0)) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();
                // The strut mesh rises by half the impression plus 0.04, and its shape depends on
                // the impression. For example, 0.10 gives an offset of 0.09 and mesh 11; 0.20
                // gives 0.14 and mesh 1.
                if (leftWheelImpression < 0.15f)
                    this.model.Meshes[11].Draw();
                else
                    this.model.Meshes[1].Draw();

                // Right wheel
                world = Matrix.CreateTranslation(new Vector3(0, rightWheelImpression, 0)) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);                
                this.objectEffect.CommitChanges();                
                this.model.Meshes[5].Draw();

                world = Matrix.CreateTranslation(new Vector3(0, rightWheelImpression / 2 + 0.04f, 0)) *
                              Matrix.CreateTranslation(cog) * 
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();
                // Same scheme on the right: mesh 5 rises by the full impression. The strut rises
                // by half plus 0.04 and is mesh 10 below 0.15, otherwise mesh 0.
                if (rightWheelImpression < 0.15f)
                    this.model.Meshes[10].Draw();
                else
                    this.model.Meshes[0].Draw();

                // Front wheel
                world = (Matrix.CreateTranslation(new Vector3(-1.118f, 0, 0)) *
                              Matrix.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(frontWheelRotation)) *
                              Matrix.CreateTranslation(new Vector3(1.118f, 0, 0))) *
                              Matrix.CreateTranslation(new Vector3(0, frontWheelImpression, 0)) *
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();
                // The nose wheel first turns about a vertical axis through x = 1.118 by
                // frontWheelRotation degrees. It is then raised by frontWheelImpression before the
                // common chain.
                this.model.Meshes[4].Draw();

                world = Matrix.CreateTranslation(new Vector3(0, frontWheelImpression / 2, 0)) *
                              Matrix.CreateTranslation(cog) * 
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();                
                // The nose strut rises by half the impression, with no extra constant and no
                // steering rotation.
                this.model.Meshes[12].Draw();

                // Draw the rest
                world = 
                              Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                // This plain world matrix stays in effect for every remaining mesh in this branch.
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();

                // In the fine shadow pass the windows are drawn first
                if (fineShadow)
                {
                    // In the fine shadow pass the window meshes 13, 14 and 2 are drawn before the
                    // body with Glas on, and Glas is switched off again before the body meshes.
                    this.objectEffect.Parameters["Glas"].SetValue(true);
                    this.objectEffect.CommitChanges();
                    this.model.Meshes[13].Draw();
                    this.model.Meshes[14].Draw();
                    this.model.Meshes[2].Draw();
                    this.objectEffect.Parameters["Glas"].SetValue(false);
                    this.objectEffect.CommitChanges();
                }

                // Meshes 15 and 21 make up the fixed body and are always drawn in this branch.
                this.model.Meshes[15].Draw();
                this.model.Meshes[21].Draw();

                // Draw the cockpit but only if inside is true / otherwise cockpit will appear throughout world and destroys walls
                if (insideAircraft)
                {
                    // Cockpit stays true for mesh 8 and mesh 3 when inside, and is only cleared at
                    // the start of the next Draw.
                    this.objectEffect.Parameters["Cockpit"].SetValue(true);
                    this.objectEffect.CommitChanges();
                }
                // Mesh 8 is drawn in every case, and mesh 3 only when the view is inside the
                // aircraft.
                this.model.Meshes[8].Draw();
                if (insideAircraft) this.model.Meshes[3].Draw();  

                // Now draw (possibly) the windows
                if (!fineShadow)  // prevents glas being outlayout of meshes to be shadowed by fine shadow map
                {
                    // Outside the fine shadow pass the windows are drawn last, after all opaque
                    // meshes. Glas is left true here and is cleared at the start of the next Draw.
                    this.objectEffect.Parameters["Glas"].SetValue(true);
                    this.objectEffect.CommitChanges();
                    this.model.Meshes[13].Draw();
                    this.model.Meshes[14].Draw();
                    this.model.Meshes[2].Draw();
                }

            }

            else
            {
                // The coarse shadow pass uses only the whole-aircraft transform, with no moving
                // parts, and draws only mesh 7.
                world = Matrix.CreateTranslation(cog) *
                              Matrix.CreateFromQuaternion(orientation) * Matrix.CreateTranslation(-cog) *
                              Matrix.CreateScale(scale) * Matrix.CreateTranslation(position - cog);
                this.objectEffect.Parameters["Model"].SetValue(world);
                this.objectEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                this.objectEffect.CommitChanges();
                this.model.Meshes[7].Draw();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the specified effect as the mesh
        /// effect for the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="effect">The effect.</param>
        public static void RemapModel(Model model, Effect effect)
        {
            // Assigns the same effect instance to every part of every mesh. Parameters set on that
            // effect therefore reach whichever mesh is drawn next.
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                for (int j = 0; j < mesh.MeshParts.Count; j++)
                {
                    ModelMeshPart part = mesh.MeshParts[j];
                    part.Effect = effect;
                }
            }
        }

        #endregion
    }
}
