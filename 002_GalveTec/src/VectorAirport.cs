/*
 * Draws an airport model whose three ground regions switch between coarse and fine meshes by
 * camera distance, plus water and a water table that shift vertically with distance. Init must run
 * after position and scale are set, since it fixes the three region centers from them and installs
 * the shared effect on every mesh part. Draw picks a detail level per region, sets the camera and
 * three light-space shadow matrices, and draws one mesh per region. It then draws the water layers
 * only within 1500 units of the middle center.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GalveTec
{
    class VectorAirport
    {

        public Model model;
        public Matrix world;
        GraphicsDevice device;
        public Effect effect;
        public Texture2D texture;
        public Texture2D textureCoarse;

        bool ShowUpperDetail = false;
        bool ShowMiddleDetail = false;
        bool ShowLowerDetail = false;
        

        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 8.0f;
        Vector3 centerUpper = Vector3.Zero;
        Vector3 centerMiddle = Vector3.Zero;
        Vector3 centerLower = Vector3.Zero;
        float detailSwitchDistance = 50.0f;


        public void Init(GraphicsDevice Device)
        {
            RemapModel(model, effect);
            // Culling is off for the airport, unlike the SimpleLight technique that Arrow and
            // Building use.
            effect.CurrentTechnique = effect.Techniques["SimpleLightNoCulling"];
            effect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));
            effect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f));  
            device = Device;

            centerUpper = position;
            centerMiddle = position;
            centerLower = position;

            // The offsets scale with the model; with scale 8 the centers are position plus
            // (28,0,24), (56,0,64) and (84,0,104).
            centerUpper.X += 3.5f * scale;
            centerUpper.Z += 3.0f * scale;
            centerMiddle.X += 7.0f * scale;
            centerMiddle.Z += 8.0f * scale;
            centerLower.X += 10.5f * scale;
            centerLower.Z += 13.0f * scale;
        }

        public void Draw(CameraObject camera, Matrix Shadow1, Matrix Shadow2, Matrix Shadow3)
        {
            float distance;
            Vector3 cameraPosition = camera.cameraPosition;
            Vector3 centerUpperPosition = cameraPosition - centerUpper;
            // Within detailSwitchDistance (50) of a center, that region uses its fine mesh; each
            // region draws exactly one of its coarse or fine meshes.
            if (centerUpperPosition.Length() < detailSwitchDistance)
            {
                ShowUpperDetail = true;

            }
            else
            {
                ShowUpperDetail = false;
            }
            
            Vector3 centerMiddlePosition = cameraPosition - centerMiddle;
            if (centerMiddlePosition.Length() < detailSwitchDistance)
            {
                ShowMiddleDetail = true;

            }
            else
            {
                ShowMiddleDetail = false;
            }

            Vector3 centerLowerPosition = cameraPosition - centerLower;
            if (centerLowerPosition.Length() < detailSwitchDistance)
            {
                ShowLowerDetail = true;

            }
            else
            {
                ShowLowerDetail = false;
            }

            world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);

            effect.Parameters["Model"].SetValue(world);
            effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            // Each shadow matrix is prefixed with world, giving object-to-light transforms for the
            // three light view-projections.
            effect.Parameters["LightViewProj1"].SetValue(world * Shadow1);
            effect.Parameters["LightViewProj2"].SetValue(world * Shadow2);
            effect.Parameters["LightViewProj3"].SetValue(world * Shadow3);
            effect.Parameters["TexCorrection"].SetValue(new Vector4(11.328125f, 14.0625f, 0.0f, 0.0f));

            // The coarse flag is set for meshes 2 to 4 and cleared again for meshes 5 to 7.
            effect.Parameters["useCoarseAirport"].SetValue(true);
            effect.CommitChanges();

            // Draw coarse
            if (!ShowLowerDetail)
                model.Meshes[2].Draw();
            if (!ShowMiddleDetail)
                model.Meshes[3].Draw();
            if (!ShowUpperDetail)
                model.Meshes[4].Draw();
            
            effect.Parameters["useCoarseAirport"].SetValue(false);
            effect.CommitChanges();

            // Draw fine
            if (ShowLowerDetail)
                model.Meshes[5].Draw();
            if (ShowMiddleDetail)
                model.Meshes[6].Draw();
            if (ShowUpperDetail)
                model.Meshes[7].Draw();

            distance = (cameraPosition - centerMiddle).Length();
            
            if (distance < 1500.0f)
            {
                // The water mesh uses the unshifted world matrix set before the coarse meshes.
                model.Meshes[1].Draw(); // Draw water
                if (distance > detailSwitchDistance * 1.5f)
                {
                    // this is enough for no foreground visibility
                    float desciseDistance = distance - detailSwitchDistance;
                    // Lowers the water table by (distance - 50) / 100 in world units, applied
                    // after scaling; at distance 250 it drops 2.0.
                    desciseDistance /= 100;
                    world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(new Vector3(position.X, position.Y - desciseDistance, position.Z));
                    effect.Parameters["Model"].SetValue(world);
                    effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                    effect.CommitChanges();
                }
                else
                {
                    // Close up (distance up to 75), the water table is raised by 0.24 minus a
                    // camera-height term: camera Y 45 gives (45 - 25) / 100 = 0.2 and an offset of
                    // +0.04, while a camera Y below 25.1 keeps the full +0.24.
                    float liftFloor = cameraPosition.Y - 25.0f;
                    if (liftFloor < 0.1f)
                    {
                        liftFloor = 0.0f;
                    }
                    else
                    {
                        liftFloor = liftFloor / 100;
                    }
                    world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(new Vector3(position.X, position.Y + 0.24f - liftFloor, position.Z));
                    effect.Parameters["Model"].SetValue(world);
                    effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                    effect.CommitChanges();
                }
                // Drawn last with the shifted matrix, which world keeps after Draw returns.
                model.Meshes[0].Draw(); // Draw watertable
            }
        }

        /// <summary>
        /// Same remapping as in Building: every mesh part draws with this effect.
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
