/*
 * Builds a box around the origin from five inward-facing quads, four walls and a roof with no
 * floor, and keeps them in a vertex buffer and an index buffer. Init fixes every corner from the
 * view distance and has to run before Draw, which only binds the buffers Init made and issues one
 * indexed call. SetPosition records a horizontal position in a field kept apart from the geometry,
 * which stays built around the origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace GalveTec {
    /// <summary>
    /// The skybox, it just a large plane that circles the camera
    /// </summary>
    class SkyBox {
        private GraphicsDevice device;
        public VertexDeclaration vertexDeclaration;
        public int NumberVertices;
        public int NumberIndices;
        VertexBuffer vertexbuffer;
        IndexBuffer indexBuffer;
        public Vector3 position = Vector3.Zero;
        public SkyBox() {}
        public void Init(GraphicsDevice Device, int ViewDistance) {
            device = Device;
            ////Create the skybox plane and the surrounding terrain
            int OceanBorder = 10;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            // Five quads of four corners each give 20 vertices and 30 indices.
            NumberVertices = 20;
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];
            NumberIndices = 5 * 6;
            int[] indices = new int[5 * 6];
            //Bottom
            vertices[0] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, -OceanBorder, ViewDistance), new Vector3(0, 0, -1), new Vector2(0, 0)); //0
            vertices[1] = new VertexPositionNormalTexture(new Vector3(ViewDistance, -OceanBorder, ViewDistance), new Vector3(0, 0, -1), new Vector2(0, 0)); //1
            vertices[2] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, ViewDistance), new Vector3(0, 0, -1), new Vector2(0, 0)); //2
            vertices[3] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, ViewDistance), new Vector3(0, 0, -1), new Vector2(0, 0));  //3
            // Each wall lists its corners as bottom-left, bottom-right, top-left and top-right,
            // then splits them into triangles (a,b,c) and (c,b,d).
            indices[0] = 0; indices[1] = 1; indices[2] = 2; indices[3] = 2; indices[4] = 1; indices[5] = 3;
            //West
            vertices[4] = new VertexPositionNormalTexture(new Vector3(ViewDistance, -OceanBorder, ViewDistance), new Vector3(-1, 0, 0), new Vector2(0, 0)); //4
            vertices[5] = new VertexPositionNormalTexture(new Vector3(ViewDistance, -OceanBorder, -ViewDistance), new Vector3(-1, 0, 0), new Vector2(0, 0)); //5
            vertices[6] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, ViewDistance), new Vector3(-1, 0, 0), new Vector2(0, 0)); //6
            vertices[7] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, -ViewDistance), new Vector3(-1, 0, 0), new Vector2(0, 0)); //7
            indices[6] = 4; indices[7] = 5; indices[8] = 6; indices[9] = 7; indices[10] = 6; indices[11] = 5;
            ////East
            vertices[8] = new VertexPositionNormalTexture(new Vector3(ViewDistance, -OceanBorder, -ViewDistance), new Vector3(0, 0, 1), new Vector2(0, 0)); //8
            vertices[9] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, -OceanBorder, -ViewDistance), new Vector3(0, 0, 1), new Vector2(0, 0)); //9
            vertices[10] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, -ViewDistance), new Vector3(0, 0, 1), new Vector2(0, 0)); //10
            vertices[11] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, -ViewDistance), new Vector3(0, 0, 1), new Vector2(0, 0)); //11
            indices[12] = 8; indices[13] = 9; indices[14] = 10; indices[15] = 11; indices[16] = 10; indices[17] = 9;
            //North
            vertices[12] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, -OceanBorder, -ViewDistance), new Vector3(1, 0, 0), new Vector2(0, 0)); //12
            vertices[13] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, -OceanBorder, ViewDistance), new Vector3(1, 0, 0), new Vector2(0, 0)); //13
            vertices[14] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, -ViewDistance), new Vector3(1, 0, 0), new Vector2(0, 0)); //14
            vertices[15] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, ViewDistance), new Vector3(1, 0, 0), new Vector2(0, 0)); //15
            indices[18] = 12; indices[19] = 13; indices[20] = 14; indices[21] = 15; indices[22] = 14; indices[23] = 13;
            //Top
            vertices[16] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, -ViewDistance), new Vector3(0, -1, 0), new Vector2(0, 0)); //16
            vertices[17] = new VertexPositionNormalTexture(new Vector3(-ViewDistance, ViewDistance, ViewDistance), new Vector3(0, -1, 0), new Vector2(0, 0)); //17
            vertices[18] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, ViewDistance), new Vector3(0, -1, 0), new Vector2(0, 0)); //18
            vertices[19] = new VertexPositionNormalTexture(new Vector3(ViewDistance, ViewDistance, -ViewDistance), new Vector3(0, -1, 0), new Vector2(0, 0)); //19
            indices[24] = 16; indices[25] = 17; indices[26] = 18; indices[27] = 18; indices[28] = 19; indices[29] = 16;

            vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexbuffer.SetData(vertices, 0, vertices.Length);
            indexBuffer = new IndexBuffer(device, typeof(int), NumberIndices, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }
        public void SetPosition(Vector3 pos) {
            // Only X and Z are copied, so position.Y keeps its value and the box follows a point
            // across the horizontal plane only.
            position.X = pos.X;
            position.Z = pos.Z;
        }
        public void Draw() {
            // No effect is set here, so the caller must have one active, as TestQuad.Draw does
            // around its own draw call.
            device.VertexDeclaration = vertexDeclaration;
            device.Vertices[0].SetSource(vertexbuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            device.Indices = indexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 0, NumberIndices / 3);
        }
    }
}
