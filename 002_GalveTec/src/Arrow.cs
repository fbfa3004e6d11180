/*
 * Builds a small arrowhead mesh of two crossed triangles in its own vertex and index buffers and
 * draws it with a shared lighting effect. Init must run once, after effect and texture are
 * assigned, because it selects the technique, sets the sky colors and uploads the geometry. Draw
 * then rebuilds the world matrix from position, rotation and scale on each call and sends the
 * camera, sun and shadow flag to the effect before issuing one indexed draw per pass.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GalveTec
{
    class Arrow
    {
        public  Model model;
        public Matrix world;
        public Vector3 color;

        GraphicsDevice device;
        VertexDeclaration vertexDeclaration;
        int NumberVertices;
        int NumberIndices;

        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        public Effect effect;
        public Texture2D texture;

        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 0.1f;

        public void Init(GraphicsDevice Device)
        {

            color = new Vector3(1.0f, 0.0f, 0.0f);
            effect.CurrentTechnique = effect.Techniques["SimpleLight"];
            effect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f));
            effect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f));
            device = Device;
            

            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);

            NumberVertices = 5;
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];
            NumberIndices = 12;
            int[] indices = new int[NumberIndices];

            // The tip sits at the local origin and the wide edges lie at y = 1, so the arrowhead
            // points down along -Y; because the tip is the origin, rotation and scale leave it
            // exactly at position.
            vertices[0] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector2(0, 1));
            vertices[1] = new VertexPositionNormalTexture(new Vector3(-1, 1, 0), new Vector3(0, 0, 1), new Vector2(0, 0));
            vertices[2] = new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(0, 0, 1), new Vector2(1, 0));
            vertices[3] = new VertexPositionNormalTexture(new Vector3(0, 1, -1), new Vector3(1, 0, 0), new Vector2(1, 1));
            vertices[4] = new VertexPositionNormalTexture(new Vector3(0, 1, 1), new Vector3(1, 0, 0), new Vector2(0, 1));

            // Each of the two triangles appears twice with opposite winding (0,2,1 then 0,1,2), so
            // one copy of it passes back-face culling from either side.
            indices[0] = 0; indices[1] = 2; indices[2] = 1;
            indices[3] = 0; indices[4] = 4; indices[5] = 3;

            indices[6] = 0; indices[7] = 1; indices[8] = 2;
            indices[9] = 0; indices[10] = 3; indices[11] = 4;

            vertexBuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData<VertexPositionNormalTexture>(vertices, 0, vertices.Length);
            // typeof(int) makes 32-bit indices; both buffers are WriteOnly because they are filled
            // once here and never read back.
            indexBuffer = new IndexBuffer(device, typeof(int), NumberIndices, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }

        public void UpdateWorldMatrix()
        {
            // Rows apply left to right: rotate, then scale, then move; with the default scale of
            // 0.1 the arrow is 0.2 units wide and 0.1 tall.
            world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
        }

        public void Draw(CameraObject camera, Vector3 sunPosition, bool ShadowOnly)
        {
            UpdateWorldMatrix();
            Vector3 cameraPosition = camera.cameraPosition;
            
            effect.CurrentTechnique = effect.Techniques["SimpleLight"];
            effect.Parameters["Model"].SetValue(world);
            effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            effect.Parameters["CamPosition"].SetValue(new Vector4(cameraPosition.X, cameraPosition.Y, cameraPosition.Z, 0.0f));
            effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0.0f));
            effect.Parameters["MeshTexture"].SetValue(texture);
            effect.Parameters["Glas"].SetValue(false);
            effect.Parameters["Shadow"].SetValue(ShadowOnly);
            effect.Parameters["Visibility"].SetValue(1.0f);
            
            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = vertexDeclaration;
                device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                device.Indices = indexBuffer;
                // Twelve indices give 12 / 3 = 4 triangles over the 5 vertices.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 0, NumberIndices / 3);

                pass.End();
            }

            effect.End();
        }
    }
}
