/*
 * Renders an aircraft model through one shared custom effect. Init must run after model and
 * AircraftEffect are assigned: it points every mesh part at that effect, picks the lighting
 * technique and sky colours, sets a start pose and snapshots the bone transforms. Each Draw call
 * builds a world matrix from position, orientation and scale. It turns bone 39 by the rudder angle
 * on top of its snapshot, passes the matrices, camera and sun to the effect, and draws a fixed
 * list of mesh indices, with the glass meshes last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace GalveTec
{
    class PlaneObject
    {
        public Model model;
        
        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 0.10f;

        /// <summary>
        /// Draw applies this after a half turn about Y and before scaling and translation.
        /// </summary>
        public Quaternion orientation = new Quaternion();
        /// <summary>
        /// Angle in degrees, converted with ToRadians in Draw and used to turn bone 39 about its
        /// local Y axis.
        /// </summary>
        public float rudder;

        private Matrix world;
        /// <summary>
        /// Draw composes the rudder turn onto these saved transforms rather than the bone's current
        /// one, so the angle is set fresh each frame instead of adding up across calls.
        /// </summary>
        private Matrix[] originalTransforms;

        public Effect AircraftEffect;
        public Texture2D texture;


        public PlaneObject() 
        {
        }
        
        public void Init()
        {
            // Every mesh part now shares this one Effect instance, so parameters set in Draw apply
            // to whichever mesh is drawn next.
            RemapModel(model, AircraftEffect);

            //Get the selected effect
            AircraftEffect.CurrentTechnique = AircraftEffect.Techniques["SimpleLight"];

            AircraftEffect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.90f));
            AircraftEffect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f));

            position = new Vector3(5378.2f, 25.136f, -3780);
            rotation = new Vector3(0, MathHelper.ToRadians(123), 0);



            // Sized from the bone count, so Draw's use of index 39 needs a model with at least 40
            // bones.
            originalTransforms = new Matrix[model.Bones.Count];
            model.CopyBoneTransformsTo(originalTransforms);

        }

        public void Draw(GraphicsDevice device, CameraObject camera, Vector3 sunPosition, bool ShadowOnly, int planePart)
        {
            int propBladesTransform = 39;
            // In XNA's row-vector order the rotation comes first and the saved bone transform
            // second; with rudder = 90 the part gets a quarter turn about its own Y axis before
            // the bone moves it into place.
            Matrix rudderTransform = Matrix.CreateRotationY(MathHelper.ToRadians(rudder)) * originalTransforms[propBladesTransform];

            model.Bones[propBladesTransform].Transform = rudderTransform;

            // Order is a half turn about Y, then orientation, then uniform scale, then translation
            // to position.
            world = Matrix.CreateRotationY(MathHelper.Pi) *
            Matrix.CreateFromQuaternion(orientation) *
            Matrix.CreateScale(scale) *
            Matrix.CreateTranslation(position);

            Vector3 eye = camera.cameraPosition;

            //Send the transformations to the model effect to apply to the models meshes
            AircraftEffect.Parameters["Model"].SetValue(world);
            AircraftEffect.Parameters["ModelViewProj"].SetValue(
                world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            AircraftEffect.Parameters["CamPosition"].SetValue(
                new Vector4(eye.X, eye.Y, eye.Z, 0.0f));

            AircraftEffect.Parameters["DirectionalLight"].SetValue(
                new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0));

            AircraftEffect.Parameters["MeshTexture"].SetValue(texture);

            AircraftEffect.Parameters["Glas"].SetValue(false);
            AircraftEffect.Parameters["Shadow"].SetValue(ShadowOnly);
            // Parameter changes made between draws only reach the device after CommitChanges, so
            // each matrix switch below is followed by one.
            AircraftEffect.CommitChanges();
            model.Meshes[0].Draw(); //Body
            model.Meshes[1].Draw(); //cockpitcover (3d mesh and no mapping)
            model.Meshes[4].Draw(); //flipCockpit
            model.Meshes[8].Draw(); //BavarianPropeller
            model.Meshes[9].Draw(); //BavarianRudder
            model.Meshes[10].Draw(); //BavarianRudder2
            model.Meshes[13].Draw(); //BavarianAilerons
            model.Meshes[19].Draw(); //BavarianAnchor
            model.Meshes[20].Draw(); //BavarianFlaps
            model.Meshes[22].Draw(); //BavarianWingBlades
            model.Meshes[23].Draw(); //BavarianWingBlades2
            model.Meshes[24].Draw(); //BavarianVTOLengines
            model.Meshes[25].Draw(); //BavarianVTOLengines2
            model.Meshes[26].Draw(); //BavarianHelicopter
            model.Meshes[27].Draw(); //BavarianHelicopter2
            model.Meshes[28].Draw(); //BavarianHelicopter3
            model.Meshes[29].Draw(); //BavarianHelicopter4
            model.Meshes[30].Draw(); //BavarianHelicopter5
            model.Meshes[31].Draw(); //BavarianHelicopter6
            model.Meshes[32].Draw(); //BavarianWhip
            model.Meshes[36].Draw();
            model.Meshes[38].Draw(); //BavarianInvisibleWhip
            // The blades are drawn with their turned bone transform in front of the world matrix.
            AircraftEffect.Parameters["Model"].SetValue(rudderTransform * world);
            AircraftEffect.Parameters["ModelViewProj"].SetValue(rudderTransform * world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            AircraftEffect.CommitChanges();
            model.Meshes[39].Draw(); //PropellerBlades (extended 3d)
            AircraftEffect.Parameters["Model"].SetValue(world);
            AircraftEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            AircraftEffect.CommitChanges();

            
            
            
            // Shadow-only passes skip these cockpit and decoration meshes.
            if (!ShadowOnly)
            {
                model.Meshes[14].Draw(); //inner Cockpit
                model.Meshes[34].Draw(); //BavarianMeilenstein
                model.Meshes[35].Draw(); //BavarianFlag
                model.Meshes[37].Draw(); //BavarianShadow
            }

            if (!ShadowOnly)
            {

                // In normal passes the glass meshes are drawn with Glas on; in shadow passes it
                // stays at the false value set earlier.
                AircraftEffect.Parameters["Glas"].SetValue(true);
            }
            model.Meshes[2].Draw(); //cockpit glas1 (3d mesh and no mapping)
            model.Meshes[3].Draw(); //cockpit glas2 (3d mesh and no mapping)

        }


        /// <summary>
        /// Static, so it can assign one effect to every part of any model; the parts keep that
        /// effect until it is set again.
        /// </summary>
        public static void RemapModel(Model model, Effect effect)
        {
            // Apply custom rendering settings.
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                foreach (ModelMeshPart part in mesh.MeshParts){
                        part.Effect = effect;
                
                }
            }
        }
    }
}
