/*
 * Draws one building model at each point in the position array, sharing a single effect that Init
 * installs on every mesh part. Draw sets the per-frame lighting values once. Then, for each
 * position, it builds a world matrix, draws the building shell only when the camera is within 80
 * units, and always draws the glass mesh with the glass flag raised except in the shadow pass.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GalveTec
{
    class Building
    {
        public Model model;
        public Vector3[] position;
        public Matrix world;
        GraphicsDevice device;
        public Effect effect;
        public Texture2D texture;
       
        public Vector3 rotation = Vector3.Zero;
        public float scale = 0.5f;

        public Building()
        {
            // Two slots, both at the origin until the caller fills them; Draw renders one building
            // per element.
            position = new Vector3[2];
        }

        public void Init(GraphicsDevice Device)
        {
            RemapModel(model, effect);
            effect.CurrentTechnique = effect.Techniques["SimpleLight"];
            effect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));
            effect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f));  
            device = Device;
        }

        public void Draw(CameraObject camera, Vector3 sunPosition, bool ShadowOnly)
        {

            Vector3 cameraPosition = camera.cameraPosition;
            
            effect.CurrentTechnique = effect.Techniques["SimpleLight"];
            effect.Parameters["CamPosition"].SetValue(new Vector4(cameraPosition.X, cameraPosition.Y, cameraPosition.Z, 0.0f));
            
            effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0.0f));
            effect.Parameters["MeshTexture"].SetValue(texture);
            effect.Parameters["Glas"].SetValue(false);
            effect.Parameters["Inside"].SetValue(false);
            effect.Parameters["Shadow"].SetValue(ShadowOnly);
            effect.Parameters["Visibility"].SetValue(1.0f);
            effect.CommitChanges();

            foreach (Vector3 buildingPosition in position) {

                world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(buildingPosition);

                effect.Parameters["Model"].SetValue(world);
                effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                // Resets the flag that the previous iteration's glass draw left set to true, so
                // the next shell is not shaded as glass.
                effect.Parameters["Glas"].SetValue(false);
                effect.CommitChanges();

                // Example: a building at (0,0,0) with the camera at (60,0,60) gives a distance of
                // about 84.9, so only the glass is drawn.
                if ((buildingPosition - camera.cameraPosition).Length() < 80.0f)
                model.Meshes[0].Draw(); // Draw building

                // In the shadow pass Glas stays false, as for the aircraft's cockpit glass.
                effect.Parameters["Glas"].SetValue(!ShadowOnly);
                effect.CommitChanges();
                model.Meshes[1].Draw(); // Draw glass
            }
        }

        /// <summary>
        /// Points every part of every mesh at the given effect, so parameters set on that effect
        /// apply whenever a mesh draws.
        /// </summary>
        public static void RemapModel(Model model, Effect effect)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
            }
        }
    }
}
