/*
 * Builds a tower mesh by hand in GPU buffers and draws it with a shared shader effect. Init fills
 * a 40-vertex, 60-index buffer pair: a 2×4×2 box, a flat square closing it at y=4, a wider square
 * at y=5 and four slanted quads joining the two. Draw rebuilds the world matrix from position,
 * rotation and scale, writes camera, light and texture values into the effect, then draws twice:
 * first the box and both squares, then the four slanted quads with the effect's "Glas" flag set.
 * The effect field must be assigned before Init, and Init must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GalveTec {
    /// <summary>
    /// Holds the placement, the GPU buffers and the effect handle for one tower; the mesh exists
    /// only in the buffers that Init creates.
    /// </summary>
    class TowerObject {
         /// <summary>
         /// Placement read by UpdateWorldMatrix on every Draw; rotation holds pitch in X, yaw in Y
         /// and roll in Z, in radians.
         /// </summary>
         public Vector3 position = Vector3.Zero;
         public Vector3 rotation = Vector3.Zero;
         /// <summary>
         /// Uniform factor; at 0.5 the 4-unit box comes out 2 units tall and the upper square sits
         /// at 2.5.
         /// </summary>
         public float scale = 0.5f;
        
         public Model model;
         /// <summary>
         /// Recomputed at the start of each Draw, so a value written here from outside is
         /// overwritten before use.
         /// </summary>
         public Matrix world;

        public Vector3 color;
        private GraphicsDevice device;
        private VertexDeclaration vertexDeclaration;
        /// <summary>
        /// These counts size the arrays built in Init and feed the draw calls, so they must match
        /// what Init writes.
        /// </summary>
        private int NumberVertices;
        private int NumberIndices;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        /// <summary>
        /// Must be set before Init, which selects its technique; Draw sets parameters by name, so
        /// the effect has to declare every one it uses.
        /// </summary>
        public Effect effect;
        public Texture2D texture;
        
        /// <summary>
        /// Needs the effect already assigned; keeps the device for Draw and uploads the whole mesh
        /// once.
        /// </summary>
        public void Init(GraphicsDevice Device)
        {
            // set color for quad
            color = new Vector3(1.0f, 0f, 0f);

            // setup effect    
            effect.CurrentTechnique = effect.Techniques["SimpleLight"];
            effect.Parameters["BrightSky"].SetValue(new Vector3(0.68f, 0.85f, 0.9f)); // hellblau
            effect.Parameters["DarkSky"].SetValue(new Vector3(0.4f, 0.48f, 0.8f)); //dunkelblau

            // define quad
            device = Device;
            vertexDeclaration = new VertexDeclaration(
               device, VertexPositionNormalTexture.VertexElements);
            // Each of the 10 quads has its own four vertices, so every face gets its own flat
            // normal and texture coordinates: 10 × 4 = 40.
            NumberVertices = 40;
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];

            // Two triangles of three indices per quad: 10 × 6 = 60.
            NumberIndices = 60;
            int[] indices = new int[NumberIndices];

            // The four side walls of the box, each 2 wide and 4 high between y=0 and y=4, spanning
            // x 0..2 and z 0..-2; they take texture coordinates from u 0..0.555, v 0.443..1, front
            // and back sharing one half and right and left the other.
            vertices[0] = new VertexPositionNormalTexture(
                 new Vector3(0, 0, 0), new Vector3(0f, 0f, 1f),    new Vector2(0f, 1f));
            vertices[1] = new VertexPositionNormalTexture(
                 new Vector3(2, 0, 0), new Vector3(0f, 0f, 1f),    new Vector2(0.277f, 1f));
            vertices[2] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, 0), new Vector3(0f, 0f, 1f),    new Vector2(0.277f, 0.443f));
            vertices[3] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, 0), new Vector3(0f, 0f, 1f),    new Vector2(0f, 0.443f));

            vertices[4] = new VertexPositionNormalTexture(
                 new Vector3(2, 0, 0), new Vector3(1f, 0f, 0f),    new Vector2(0.277f, 1f));
            vertices[5] = new VertexPositionNormalTexture(
                 new Vector3(2, 0, -2), new Vector3(1f, 0f, 0f),    new Vector2(0.555f, 1f));
            vertices[6] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, -2), new Vector3(1f, 0f, 0f),    new Vector2(0.555f, 0.443f));
            vertices[7] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, 0), new Vector3(1f, 0f, 0f),    new Vector2(0.277f, 0.443f));

            vertices[8] = new VertexPositionNormalTexture(
                 new Vector3(2, 0, -2), new Vector3(0f, 0f, -1f),    new Vector2(0f, 1f));
            vertices[9] = new VertexPositionNormalTexture(
                 new Vector3(0, 0, -2), new Vector3(0f, 0f, -1f),    new Vector2(0.277f, 1f));
            vertices[10] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, -2), new Vector3(0f, 0f, -1f),    new Vector2(0.277f, 0.443f));
            vertices[11] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, -2), new Vector3(0f, 0f, -1f),    new Vector2(0f, 0.443f));
            
            vertices[12] = new VertexPositionNormalTexture(
                 new Vector3(0, 0, -2), new Vector3(-1f, 0f, 0f),    new Vector2(0.277f, 1f));
            vertices[13] = new VertexPositionNormalTexture(
                 new Vector3(0, 0, 0), new Vector3(-1f, 0f, 0f),    new Vector2(0.555f, 1f));
            vertices[14] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, 0), new Vector3(-1f, 0f, 0f),    new Vector2(0.555f, 0.443f));
            vertices[15] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, -2), new Vector3(-1f, 0f, 0f),    new Vector2(0.277f, 0.443f));

            // Square closing the box at y=4, textured from u and v 0..0.418.
            vertices[16] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, 0), new Vector3(0f, 1f, 0f),    new Vector2(0f, 0.418f));
            vertices[17] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, 0), new Vector3(0f, 1f, 0f),    new Vector2(0.418f, 0.418f));
            vertices[18] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, -2), new Vector3(0f, 1f, 0f),    new Vector2(0.418f, 0f));
            vertices[19] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, -2), new Vector3(0f, 1f, 0f),    new Vector2(0f, 0f));

            // Wider square at y=5 that overhangs the box by 0.5 on every side (x -0.5..2.5, z
            // 0.5..-2.5), using the same texture region as the square below.
            vertices[20] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, 0.5f), new Vector3(0f, 1f, 0f),    new Vector2(0f, 0.418f));
            vertices[21] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, 0.5f), new Vector3(0f, 1f, 0f),    new Vector2(0.418f, 0.418f));
            vertices[22] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, -2.5f), new Vector3(0f, 1f, 0f),    new Vector2(0.418f, 0));
            vertices[23] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, -2.5f), new Vector3(0f, 1f, 0f),    new Vector2(0f, 0f));

            // Front slanted quad from the box's top front edge at y=4 out to the front edge of the
            // wider square at y=5; the slanted quads map the whole texture 0..1 and carry
            // axis-aligned normals.
            vertices[24] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, 0), new Vector3(0f, 0f, 1f),    new Vector2(0f, 1f));
            vertices[25] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, 0), new Vector3(0f, 0f, 1f),    new Vector2(1f, 1f));
            vertices[26] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, 0.5f), new Vector3(0f, 0f, 1f),    new Vector2(1f, 0f));
            vertices[27] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, 0.5f), new Vector3(0f, 0f, 1f),    new Vector2(0f, 0f));

            // Right slanted quad, from x=2 at y=4 out to x=2.5 at y=5.
            vertices[28] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, 0), new Vector3(1f, 0f, 0f),    new Vector2(0f, 1f));
            vertices[29] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, -2), new Vector3(1f, 0f, 0f),    new Vector2(1f, 1f));
            vertices[30] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, -2.5f), new Vector3(1f, 0f, 0f),    new Vector2(1f, 0f));
            vertices[31] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, 0.5f), new Vector3(1f, 0f, 0f),    new Vector2(0f, 0f));

            // Back slanted quad, from z=-2 at y=4 out to z=-2.5 at y=5.
            vertices[32] = new VertexPositionNormalTexture(
                 new Vector3(2, 4, -2), new Vector3(0f, 0f, -1f),    new Vector2(0f, 1f));
            vertices[33] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, -2), new Vector3(0f, 0f, -1f),    new Vector2(1f, 1f));
            vertices[34] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, -2.5f), new Vector3(0f, 0f, -1f),    new Vector2(1f, 0f));
            vertices[35] = new VertexPositionNormalTexture(
                 new Vector3(2.5f, 5, -2.5f), new Vector3(0f, 0f, -1f),    new Vector2(0f, 0f)); 

            // Left slanted quad, from x=0 at y=4 out to x=-0.5 at y=5.
            vertices[36] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, -2), new Vector3(-1f, 0f, 0f),    new Vector2(0f, 1f));
            vertices[37] = new VertexPositionNormalTexture(
                 new Vector3(0, 4, 0), new Vector3(-1f, 0f, 0f),    new Vector2(1f, 1f));
            vertices[38] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, 0.5f), new Vector3(-1f, 0f, 0f),    new Vector2(1f, 0f));
            vertices[39] = new VertexPositionNormalTexture(
                 new Vector3(-0.5f, 5, -2.5f), new Vector3(-1f, 0f, 0f),    new Vector2(0f, 0f)); 



            // Indices for triangles
            indices[0] = 0;
            // Each quad becomes two triangles sharing its first vertex, listed clockwise as seen
            // from the side its normal faces; the front wall gives 0,2,1 and 0,3,2. Reversing this
            // order flips which side XNA's default counterclockwise culling hides.
            indices[1] = 2;
            indices[2] = 1;
            indices[3] = 0;
            indices[4] = 3;
            indices[5] = 2;

            indices[6] = 4;
            indices[7] = 7;
            indices[8] = 6;
            indices[9] = 4;
            indices[10] = 6;
            indices[11] = 5;

            indices[12] = 8;
            indices[13] = 10;
            indices[14] = 9;
            indices[15] = 8;
            indices[16] = 11;
            indices[17] = 10;

            indices[18] = 12;
            indices[19] = 15;
            indices[20] = 14;
            indices[21] = 12;
            indices[22] = 14;
            indices[23] = 13;

            indices[24] = 16;
            indices[25] = 18;
            indices[26] = 17;
            indices[27] = 16;
            indices[28] = 19;
            indices[29] = 18;

            // The y=5 square follows the same pattern, so it is visible from above.
            indices[30] = 20;
            indices[31] = 22;
            indices[32] = 21;          
            indices[33] = 20;
            indices[34] = 23;          
            indices[35] = 22;

            // Indices 36..59 belong to the four slanted quads; Draw reaches them only through its
            // second call, which starts at index 36.
            indices[36] = 24;
            indices[37] = 26;
            indices[38] = 25;
            indices[39] = 24;
            indices[40] = 27;
            indices[41] = 26;

            indices[42] = 28;      
            indices[43] = 31;          
            indices[44] = 30;
            indices[45] = 28;          
            indices[46] = 30;         
            indices[47] = 29;

            indices[48] = 32;
            indices[49] = 34;
            indices[50] = 33;
            indices[51] = 32;
            indices[52] = 35;
            indices[53] = 34;

            indices[54] = 36;
            indices[55] = 39;
            indices[56] = 38;
            indices[57] = 36;
            indices[58] = 38;
            indices[59] = 37;
            

            // Size in bytes is the per-vertex size times 40; WriteOnly suits data that is sent
            // once here and never read back.
            vertexBuffer = new VertexBuffer(device,
                VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
            // 32-bit indices, matching the int array and its element type.
            indexBuffer = new IndexBuffer(device, typeof(int),
                NumberIndices, BufferUsage.WriteOnly);
            indexBuffer.SetData<int>(indices);
            
  
        }


        public void UpdateWorldMatrix()
        {
            // XNA multiplies row vectors, so each vertex is rotated, then scaled, then moved. With
            // no rotation, scale 0.5 and position (10,0,0), corner (2,4,0) lands at (11,2,0).
            world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
        }


        /// <summary>
        /// ShadowOnly is passed straight to the effect's "Shadow" parameter and sunPosition to
        /// "DirectionalLight"; the same parameter values serve both draw calls.
        /// </summary>
        public void Draw(CameraObject camera, Vector3 sunPosition, bool ShadowOnly)
        {

            // Refreshing here means changes to position, rotation or scale take effect on the next
            // Draw without any other call.
            UpdateWorldMatrix();
            Vector3 cameraPosition = camera.cameraPosition;

            // effect parameter
            effect.Parameters["Model"].SetValue(world);
            // The model matrix is sent on its own as well as combined with the camera's view and
            // projection.
            effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            // Both vectors get w = 0 before being handed to the effect.
            effect.Parameters["CamPosition"].SetValue(new Vector4(cameraPosition.X, cameraPosition.Y, cameraPosition.Z, 0.0f));
            effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0.0f));
            effect.Parameters["MeshTexture"].SetValue(texture);
            // Cleared for the first pass because the second half of the previous Draw leaves it
            // true.
            effect.Parameters["Glas"].SetValue(false);
            effect.Parameters["Inside"].SetValue(false);
            effect.Parameters["Shadow"].SetValue(ShadowOnly);
            effect.Parameters["Visibility"].SetValue(1.0f);


            // Each pass sets the vertex declaration, stream and index buffer again before drawing,
            // inside the effect's and the pass's Begin/End pairs.
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {

                pass.Begin();
                device.VertexDeclaration = vertexDeclaration;
                device.Vertices[0].SetSource(vertexBuffer, 0,
                VertexPositionNormalTexture.SizeInBytes);
                device.Indices = indexBuffer;
                // Draws 12 triangles from index 0, that is indices 0..35: the four walls and the
                // two squares; the vertex range of 40 covers the whole buffer.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 0, 12);
                pass.End();

            }
            effect.End();

            // Stays true after Draw returns; only the next Draw sets it back to false.
            effect.Parameters["Glas"].SetValue(true);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {

                pass.Begin();
                device.VertexDeclaration = vertexDeclaration;
                device.Vertices[0].SetSource(vertexBuffer, 0,
                VertexPositionNormalTexture.SizeInBytes);
                device.Indices = indexBuffer;
                // Draws 8 triangles from index 36, that is indices 36..59, so only the four
                // slanted quads are drawn with Glas on.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 36, 8);
                pass.End();

            }
            effect.End();
               

        }
      
    }
}
