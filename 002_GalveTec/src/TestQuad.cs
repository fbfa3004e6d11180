/*
 * Draws a textured unit square through a caller-supplied effect, placed in the world by its own
 * rotation, scale and position. Init builds the four-corner square once and picks one of two fixed
 * positions. QuadEffect must be assigned before Draw, which fills the effect parameters from the
 * camera, sun and texture and then draws the square once per pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;


namespace GalveTec
{
    class TestQuad
    {
        private GraphicsDevice device;
        public VertexDeclaration vertexDeclaration;
        public int NumberVertices;
        public int NumberIndices;
        VertexBuffer vertexbuffer;
        IndexBuffer indexBuffer;
        public Effect QuadEffect;
        public Vector3 position = new Vector3(300, 100, -400);
        public Vector3 rotation = Vector3.Zero;
        public float scale = 100;
        public TestQuad() { }
        public void Init(GraphicsDevice Device, bool bDiff)
        {
            // With bDiff set, the square moves from z -400 to z -200, and X and Y stay the same.
            if (bDiff == true)
            {
                position = new Vector3(300, 100, -200);
            }
            device = Device; 
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            NumberVertices = 4;
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];
            NumberIndices = 6;
            int[] indices = new int[6];
            //Bottom
            vertices[0] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector2(0, 1)); //0
            vertices[1] = new VertexPositionNormalTexture(new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector2(0, 0)); //1
            vertices[2] = new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(0, 0, 1), new Vector2(1, 0)); //2
            vertices[3] = new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector2(1, 1));  //3
            indices[0] = 0; indices[1] = 1; indices[2] = 2; indices[3] = 2; indices[4] = 3; indices[5] = 0;



            vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexbuffer.SetData(vertices, 0, vertices.Length);
            indexBuffer = new IndexBuffer(device, typeof(int), NumberIndices, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }
        public void Draw(CameraObject camera, Vector3 sunPosition, Texture2D texture)
        {
            Matrix world = Matrix.Identity;
            //Apply model its rotation position ect
            world *= Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
            QuadEffect.Parameters["Model"].SetValue(world);
            QuadEffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            // The camera and light vectors are passed with W set to 0.
            QuadEffect.Parameters["CamPosition"].SetValue(new Microsoft.Xna.Framework.Vector4(camera.cameraPosition.X, camera.cameraPosition.Y, camera.cameraPosition.Z, 0));
            QuadEffect.Parameters["DirectionalLight"].SetValue(new Microsoft.Xna.Framework.Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0f));
            QuadEffect.Parameters["MeshTexture"].SetValue(texture);
            QuadEffect.Parameters["Glas"].SetValue(false);
            // Every parameter is set before Begin, so none of them needs a CommitChanges call to
            // take effect.
            QuadEffect.Begin();
            // Draw model meshes, using its effects
            foreach (EffectPass effectPass in QuadEffect.CurrentTechnique.Passes)
            {

                effectPass.Begin();
                // The buffers are rebound inside the loop, so each pass draws with the same vertex
                // and index state.
                device.VertexDeclaration = vertexDeclaration;
                device.Vertices[0].SetSource(vertexbuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                device.Indices = indexBuffer;
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 0, NumberIndices / 3);
                effectPass.End();
            }
            QuadEffect.End();
        }
    }
}
