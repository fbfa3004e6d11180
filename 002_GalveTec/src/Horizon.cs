/*
 * Builds four flat, upward-facing quads at height zero that together ring an area around the
 * origin, each stretched by the view distance, and stores them once in a vertex buffer and an
 * index buffer. Init computes every corner from the view distance and cell grid width, and it must
 * run before Draw, because Draw reuses the device, declaration and buffers that Init keeps. Draw
 * only binds those buffers and issues one indexed call, leaving shader or effect setup to the
 * caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace GalveTec {
    class Horizon {
        private GraphicsDevice device;
        public VertexDeclaration vertexDeclaration;
        public int NumberVertices;
        public int NumberIndices;
        VertexBuffer vertexbuffer;
        IndexBuffer indexBuffer;
        public Vector3 position = Vector3.Zero;
        public Horizon() {}
        public void Init(GraphicsDevice Device, int ViewDistance, int cellGridWith) {
            // Both borders are four cells wide, so with cellGridWith 8 each one is 32 units.
            int borderTerrain = cellGridWith * 4;
            int borderOcean = cellGridWith * 4;
            // The view distance is doubled before use, so a ViewDistance of 100 makes every strip
            // 200 units deep.
            ViewDistance *= 2;
            float surshift = 2.0479999f;
            device = Device;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            NumberVertices = 16;
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];
            NumberIndices = 4 * 6;
            int[] indices = new int[4 * 6];
            //Bottom
            var posX = 0.0f;
            // With borderTerrain 32, the doubled distance 200 and surshift 2.0479999, the corners
            // in X and Z trace to about (0,-229.95), (232,-229.95), (232,-29.95) and (0,-29.95),
            // giving a band 232 wide and 200 deep.
            var posZ = -(borderTerrain + ViewDistance) + surshift;
            float texX = borderOcean + ViewDistance;
            var texZ = -(borderTerrain + ViewDistance) + surshift;
            float maxCoordX = borderOcean + ViewDistance;
            var maxCoordZ = -borderTerrain + surshift;
            var minX = 0.0f;
            var minZ = -borderTerrain + surshift;
            // U runs to 700 and V to 300 across a strip, far outside 0 to 1, so how the texture
            // repeats depends on the sampler's address mode. BorderVTex shifts one axis by 0.1.
            float UTex = 700;
            float VTex = 300;
            float BorderVTex = 0.1f;
            vertices[0] = new VertexPositionNormalTexture(new Vector3(posX, 0, posZ), new Vector3(0, 1, 0), new Vector2(0.0f, 0.0f + BorderVTex)); //0
            vertices[1] = new VertexPositionNormalTexture(new Vector3(texX, 0, texZ), new Vector3(0, 1, 0), new Vector2(UTex, 0.0f + BorderVTex)); //1   
            vertices[2] = new VertexPositionNormalTexture(new Vector3(maxCoordX, 0, maxCoordZ), new Vector3(0, 1, 0), new Vector2(UTex, VTex + BorderVTex)); //2
            vertices[3] = new VertexPositionNormalTexture(new Vector3(minX, 0, minZ), new Vector3(0, 1, 0), new Vector2(0.0f, VTex + BorderVTex));  //3
            indices[0] = 0; indices[1] = 1; indices[2] = 2; indices[3] = 2; indices[4] = 3; indices[5] = 0;

            ////North
            posX = borderOcean - surshift;
            // Using the same example numbers, the corners fall at about (29.95,-32), (229.95,-32),
            // (229.95,200) and (29.95,200).
            posZ = -borderTerrain;
            texX = posX + ViewDistance;
            texZ = posZ;
            maxCoordX = posX + ViewDistance;
            maxCoordZ = ViewDistance;
            minX = posX;
            minZ = ViewDistance;
            UTex = 700;
            VTex = 300;
            // U takes the 300 span and V the 700 span, swapped against the first strip, so the
            // texture lies a quarter turn round on this quad.
            vertices[4] = new VertexPositionNormalTexture(new Vector3(posX, 0, posZ), new Vector3(0, 1, 0), new Vector2(-BorderVTex, 0.0f)); //4
            vertices[5] = new VertexPositionNormalTexture(new Vector3(texX, 0, texZ), new Vector3(0, 1, 0), new Vector2(VTex - BorderVTex, 0.0f)); //5   
            vertices[6] = new VertexPositionNormalTexture(new Vector3(maxCoordX, 0, maxCoordZ), new Vector3(0, 1, 0), new Vector2(VTex - BorderVTex, UTex)); //6
            vertices[7] = new VertexPositionNormalTexture(new Vector3(minX, 0, minZ), new Vector3(0, 1, 0), new Vector2(-BorderVTex, UTex));  //7
            indices[6] = 4; indices[7] = 5; indices[8] = 6; indices[9] = 7; indices[10] = 4; indices[11] = 6;

            ////South
            posX = -ViewDistance;
            // Using the same example numbers, the corners fall at about (-200,-2.05), (32,-2.05),
            // (32,197.95) and (-200,197.95).
            posZ = -surshift;
            texX = borderOcean;
            texZ = posZ;
            maxCoordX = borderOcean;
            maxCoordZ = ViewDistance - surshift;
            minX = -ViewDistance;
            minZ = ViewDistance - surshift;
            UTex = 700;
            VTex = 300;
            vertices[8] = new VertexPositionNormalTexture(new Vector3(posX, 0, posZ), new Vector3(0, 1, 0), new Vector2(0.0f, -BorderVTex)); //8
            vertices[9] = new VertexPositionNormalTexture(new Vector3(texX, 0, texZ), new Vector3(0, 1, 0), new Vector2(UTex, -BorderVTex)); //9   
            vertices[10] = new VertexPositionNormalTexture(new Vector3(maxCoordX, 0, maxCoordZ), new Vector3(0, 1, 0), new Vector2(UTex, VTex - BorderVTex)); //10
            vertices[11] = new VertexPositionNormalTexture(new Vector3(minX, 0, minZ), new Vector3(0, 1, 0), new Vector2(0.0f, VTex - BorderVTex));  //11
            indices[12] = 8; indices[13] = 9; indices[14] = 10; indices[15] = 11; indices[16] = 8; indices[17] = 10;

            ////Est
            posX = -ViewDistance + surshift;
            // Using the same example numbers, the corners fall at about (-197.95,-232),
            // (2.05,-232), (2.05,0) and (-197.95,0).
            posZ = -(borderTerrain + ViewDistance);
            texX = surshift;
            texZ = posZ;
            maxCoordX = surshift;
            maxCoordZ = 0;
            minX = -ViewDistance + surshift;
            minZ = 0;
            // VTex and UTex trade values here, so U spans 300 and V spans 700, and the 0.1 shift
            // moves onto U.
            VTex = 700;
            UTex = 300;
            vertices[12] = new VertexPositionNormalTexture(new Vector3(posX, 0, posZ), new Vector3(0, 1, 0), new Vector2(0.0f + BorderVTex, 0.0f)); //12
            vertices[13] = new VertexPositionNormalTexture(new Vector3(texX, 0, texZ), new Vector3(0, 1, 0), new Vector2(UTex + BorderVTex, 0.0f)); //13   
            vertices[14] = new VertexPositionNormalTexture(new Vector3(maxCoordX, 0, maxCoordZ), new Vector3(0, 1, 0), new Vector2(UTex + BorderVTex, VTex)); //14
            vertices[15] = new VertexPositionNormalTexture(new Vector3(minX, 0, minZ), new Vector3(0, 1, 0), new Vector2(0.0f + BorderVTex, VTex));  //15
            indices[18] = 12; indices[19] = 13; indices[20] = 14; indices[21] = 15; indices[22] = 12; indices[23] = 14;


            vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexbuffer.SetData(vertices, 0, vertices.Length);
            // Indices are stored as 32-bit values, matching both the int array and the typeof(int)
            // element type.
            indexBuffer = new IndexBuffer(device, typeof(int), NumberIndices, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }
        public void Draw() {
            device.VertexDeclaration = vertexDeclaration;
            // Stream 0 is bound with the same stride that sized the buffer. The counts come from
            // the fields Init set, so the call draws 24 / 3 = 8 triangles.
            device.Vertices[0].SetSource(vertexbuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            device.Indices = indexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, 0, NumberIndices / 3);
        }
    }
}
