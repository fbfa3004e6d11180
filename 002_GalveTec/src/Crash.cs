/*
 * Renders a crash as point-sprite particles from one prebuilt vertex buffer holding 2000 impact
 * particles followed by 200 smoke particles. Init must run once to fill that buffer. Start arms
 * the effect at a position, UpdateWithGameTime advances crashTime, and Update derives the impact
 * phase, shader time and visible smoke count from crashTime alone. Draw then passes that state to
 * the shader. Because everything comes from crashTime, UpdateFromReplay can jump to any moment by
 * setting the time and flags directly, and Stop clears the flags so nothing is drawn.
 */
#region USING Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion
namespace GalveTec
{
    class Crash
    {
        GraphicsDevice device;

        /// <summary>
        /// Draw reads the shader and these textures, but this class never assigns them, so they
        /// must be set before Draw runs while a crash is active.
        /// </summary>
        public Effect effect;
        public Texture2D textureCrashDirt;
        public Texture2D textureCrashWater;
        public Texture2D textureSmoke;
        public Texture2D textureWaterRings;

        VertexDeclaration vertexDecl;

        VertexBuffer vertexbufferInitialCrash;

        /// <summary>
        /// Smoke particles, stored after the 2000 impact particles in the same buffer.
        /// </summary>
        int smokeParticleCount = 200;

        public Vector3 initPosition;
        Vector3 crashDirection;

        Vector2 waterCrashPos1Init = Vector2.Zero;
        Vector2 waterCrashPos2Init = Vector2.Zero;
        Vector2 waterCrashPos3Init = Vector2.Zero;
        Vector2 waterCrashPos4Init = Vector2.Zero;

        /// <summary>
        /// World XZ points of a water crash: the first is the crash point, the second lies within 2
        /// units of it on each axis, and the third and fourth within 5.
        /// </summary>
        public Vector2 waterCrashPos1 = Vector2.Zero;
        public Vector2 waterCrashPos2 = Vector2.Zero;
        public Vector2 waterCrashPos3 = Vector2.Zero;
        public Vector2 waterCrashPos4 = Vector2.Zero;





        public CrashType type;
        float crashMaxHeight;
        Matrix world;
        public bool crashActive, waterCrashActive;
        bool firstCrashFrame;

        public bool impactActive;
        /// <summary>
        /// Time since Start; the smoke count, impact phase and shader time are all computed from
        /// it.
        /// </summary>
        public TimeSpan crashTime;
        public float camRotation;
        float drawTime;
        float timeToSpawnSmokeParticle;
        int smokeCounter;

        Random r = new Random();

        public Crash()
        {
        }

        /// <summary>
        /// Fills one buffer with 2200 vertices of 24 bytes each (52800 bytes): 2000 impact
        /// particles, then 200 smoke particles, all at the origin.
        /// </summary>
        public void Init( GraphicsDevice Device)
        {
            device = Device;
            vertexDecl = new VertexDeclaration(device, CrashVertex.VertexElements);


            vertexbufferInitialCrash = new VertexBuffer(device,CrashVertex.SizeInBytes* (2000+ smokeParticleCount), BufferUsage.WriteOnly);







            initPosition = Vector3.Zero;
            CrashVertex[] crashVertices = new CrashVertex[2000+ smokeParticleCount];



            crashMaxHeight = 5;


            for (int i = 0; i < 2000; i++)
            {
                //Position
                crashVertices[i].Position = Vector3.Zero;

                //Normal
                crashVertices[i].Normal = Vector3.UnitX;
                // The Normal holds a random direction: UnitX is tilted up by 0 to 90 degrees about
                // Z, so Y is never negative, then turned 0 to 360 degrees about Y. Rotation keeps
                // length 1, so the scale of 0 to 5 sets its length.
                float f1 = Convert.ToSingle(r.NextDouble() * 90);
                float f2 = Convert.ToSingle(r.NextDouble() * 360);
                crashVertices[i].Normal = Vector3.Transform(crashVertices[i].Normal, Matrix.CreateRotationZ(MathHelper.ToRadians(f1)) * Matrix.CreateRotationY(MathHelper.ToRadians(f2)));

                Vector3.Normalize(crashVertices[i].Normal);
                
                
                float f3 = Convert.ToSingle(r.NextDouble()*5);
                crashVertices[i].Normal *= f3;


            }
            
            for (int i = 2000; i < 2000 + smokeParticleCount; i++)
            {
                //Position
                crashVertices[i].Position = Vector3.Zero;
                // Gives each smoke vertex its place in sequence: 0 for the first, 0.005 more for
                // each one after, up to 0.995.
                crashVertices[i].Position.X = (Convert.ToSingle(i) - 2000.0f) / Convert.ToSingle(smokeParticleCount);

                //Normal
                crashVertices[i].Normal = Vector3.UnitX;
                float f1 = Convert.ToSingle(r.NextDouble() * 90);
                float f2 = Convert.ToSingle(r.NextDouble() * 360);
                crashVertices[i].Normal = Vector3.Transform(crashVertices[i].Normal, Matrix.CreateRotationZ(MathHelper.ToRadians(f1)) * Matrix.CreateRotationY(MathHelper.ToRadians(f2)));

                Vector3.Normalize(crashVertices[i].Normal);
                
                
                float f3 = Convert.ToSingle(r.NextDouble()*5);
                crashVertices[i].Normal *= f3;


            }

            // Spreads 100 seconds over 200 particles, so one new smoke particle appears every 0.5
            // seconds.
            timeToSpawnSmokeParticle = 100 / Convert.ToSingle(smokeParticleCount);

            vertexbufferInitialCrash.SetData(crashVertices);


            float maxSpread = 2;
            float maxSpreadWater = 5;
            waterCrashPos1Init           = new Vector2(0, 0);
            waterCrashPos2Init           = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpread, Convert.ToSingle(r.NextDouble()) * maxSpread);
            waterCrashPos3Init           = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpreadWater, Convert.ToSingle(r.NextDouble()) * maxSpreadWater);
            waterCrashPos4Init           = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpreadWater, Convert.ToSingle(r.NextDouble()) * maxSpreadWater);

        }


        /// <summary>
        /// Arms the effect; Update sets the impact phase on its next call. Y of the direction is
        /// made non-negative, and a water crash replaces the direction with (0, 10, 0) and scatters
        /// new splash points around the crash XZ.
        /// </summary>
        public void Start (Vector3 position,Vector3 direction,CrashType t)
        {
            initPosition = position;
            crashDirection = direction;
            type = t;
            if (crashDirection.Y < 0)
               crashDirection.Y *= -1;

            crashActive = true;
            crashTime = new TimeSpan(0);
            camRotation = -90 ;
            smokeCounter = 0;

            if (t == CrashType.Water)
            {

                waterCrashActive = true;
                crashDirection = new Vector3(0,10,0);
                float maxSpread = 2;
                float maxSpreadWater = 5;
                waterCrashPos2Init = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpread, Convert.ToSingle(r.NextDouble()) * maxSpread);
                waterCrashPos3Init = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpreadWater, Convert.ToSingle(r.NextDouble()) * maxSpreadWater);
                waterCrashPos4Init = new Vector2(Convert.ToSingle(r.NextDouble()) * maxSpreadWater, Convert.ToSingle(r.NextDouble()) * maxSpreadWater);

                waterCrashPos1 = waterCrashPos1Init + new Vector2(position.X, position.Z);
                waterCrashPos2 = waterCrashPos2Init + new Vector2(position.X, position.Z);
                waterCrashPos3 = waterCrashPos3Init + new Vector2(position.X, position.Z);
                waterCrashPos4 = waterCrashPos4Init + new Vector2(position.X, position.Z);
            }
        }

        public void Stop()
        {
            smokeCounter = 0;
            crashActive = false;
            waterCrashActive = false;
            firstCrashFrame = false;
        }

        /// <summary>
        /// Sets the crash state from stored values and recomputes everything derived, so a replay
        /// can land on any time without stepping through earlier ones. The fourth splash point
        /// keeps its previous value.
        /// </summary>
        public void UpdateFromReplay(Vector3 crashPos,Vector2 crashPosWater2,Vector2 crashPosWater3,TimeSpan newCrashTime,bool crashAct,bool impactAct,CrashType ct)
        {
            initPosition = crashPos;
            waterCrashPos1 = new Vector2(crashPos.X, crashPos.Z);
            waterCrashPos2 = crashPosWater2;
            waterCrashPos3 = crashPosWater3;
            crashTime = newCrashTime;
            crashActive = crashAct;
            impactActive = impactAct;
            type = ct;

            Update();
        }

        /// <summary>
        /// Time advances only while the crash is active; a stopped crash keeps its last crashTime.
        /// </summary>
        public void UpdateWithGameTime(GameTime gameTime)
        {
            if (crashActive)
                crashTime = crashTime + gameTime.ElapsedGameTime;

            Update();
        }

        public void Update()
        {
            if (crashActive)
            {
                // Convert.ToInt32 rounds to nearest, with ties to even: 10 seconds gives 20
                // particles, 0.25 seconds gives 0.5 and rounds to 0, and from 100 seconds the cap
                // holds the count at 200.
                smokeCounter = Convert.ToInt32(crashTime.TotalSeconds / timeToSpawnSmokeParticle);
                if (smokeCounter > smokeParticleCount)
                {
                    smokeCounter = smokeParticleCount;
                }

                // During the first second the impact particles show and drawTime runs from 0 to 1;
                // after that drawTime wraps every 100 seconds.
                if (crashTime < TimeSpan.FromSeconds(1))
                {
                    impactActive = true;
                    drawTime = Convert.ToSingle(crashTime.TotalSeconds);
                }
                else
                {
                    drawTime = Convert.ToSingle(crashTime.TotalSeconds % 100); 
                    impactActive = false;
                }
                // Minutes is the minutes part of the TimeSpan, so a water crash stops once 3
                // minutes have passed.
                if ((type == CrashType.Water) && (crashTime.Minutes > 2))
                {
                    Stop();
                }
            }

        }


        /// <summary>
        /// Draws nothing unless the crash is active. Camera and sun are passed relative to the
        /// crash point as w = 0 vectors, and the world matrix only translates to that point.
        /// </summary>
        public void Draw(CameraObject camera,Vector3 sunPosition)
        {


            Vector3 lookAtDir = camera.cameraPosition - initPosition;
            Vector3 sunDir = sunPosition - initPosition;
            if (crashActive)
            {
                effect.Parameters["CamPosition"].SetValue(new Vector4(lookAtDir, 0));
                effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunDir, 0));

                if (type == CrashType.Dirt)
                {
                    effect.Parameters["MeshTexture"].SetValue(textureCrashDirt);
                    effect.Parameters["Water"].SetValue(false);
                }

                else
                {
                    effect.Parameters["MeshTexture"].SetValue(textureCrashWater);
                    effect.Parameters["Water"].SetValue(true);
                }
                world = Matrix.CreateTranslation(initPosition);

                effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
                effect.Parameters["Proj"].SetValue(camera.cameraProjectionMatrix);

                effect.Parameters["ViewportHeight"].SetValue(device.Viewport.Height);
                effect.Parameters["ViewportWidth"].SetValue(device.Viewport.Width);
                effect.Parameters["crashDirection"].SetValue(crashDirection);
                effect.Parameters["smokeDirection"].SetValue(new Vector3(30, 30, 0));
                effect.Parameters["time"].SetValue(drawTime);
                effect.Parameters["crashMaxHeight"].SetValue(crashMaxHeight);

                effect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));






                device.VertexDeclaration = vertexDecl;







                // Both draws read this buffer; point sprites are on for them and switched off
                // again at the end.
                device.Vertices[0].SetSource(vertexbufferInitialCrash, 0, CrashVertex.SizeInBytes);

                device.RenderState.PointSpriteEnable = true;
                device.RenderState.PointSizeMax = 1024;







                //************************************************
                // Impact
                if (impactActive)
                {
                    effect.CurrentTechnique = effect.Techniques["Crash"];
                    effect.Parameters["Smoke"].SetValue(false);


                    effect.Begin();
                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // Each pass of the Crash technique draws the 2000 impact vertices from the
                        // start of the buffer.
                        device.DrawPrimitives(PrimitiveType.PointList, 0, 2000);
                        pass.End();
                    }
                    effect.End();
                }
              
                // Smoke is drawn only for dirt crashes, and only once at least one particle has
                // appeared.
                if ((type == CrashType.Dirt) && (smokeCounter > 0))
                {
                    // --SMOKE------------------------
                    effect.CurrentTechnique = effect.Techniques["CrashSmoke"];
                    effect.Parameters["MeshTexture"].SetValue(textureSmoke);
                    effect.Parameters["Smoke"].SetValue(true);
                    effect.CommitChanges();



                    effect.Begin();

                    effect.CurrentTechnique.Passes[0].Begin();

                    // Draws the last smokeCounter vertices: with 20 particles that is vertices
                    // 2180 to 2199, so the visible set grows backward from the end of the buffer.
                    device.DrawPrimitives(PrimitiveType.PointList, 2000 + smokeParticleCount - smokeCounter, smokeCounter);


                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                }
                device.RenderState.PointSpriteEnable = false;
            }
        }



    }
}
