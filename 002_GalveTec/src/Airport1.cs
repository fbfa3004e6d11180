/*
 * Builds a flat textured ground mesh on the plane y = 25 out of eight adjacent patches, then draws
 * each patch with its own texture. Init must run first. It fills a 120-vertex buffer and a
 * 354-entry index buffer, and records how many indices each patch owns and one correction vector
 * per patch. Patches share the vertices along their seams, and texture coordinates are a single
 * linear mapping of position across the whole mesh. Draw builds a world matrix from position,
 * rotation and scale and sets the shared effect parameters once. It then walks the index buffer
 * patch by patch, advancing a running offset by each patch's index count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace GalveTec
{
    /// <summary>
    /// Holds the GPU buffers and per-patch drawing data for one mesh. All geometry is created in
    /// Init and Draw only reads it, so repeated Draw calls reuse the same buffers.
    /// </summary>
    class Airport1
    {
        /// <summary>
        /// Stored by Init and used by Draw to bind buffers and issue draws, so Draw relies on Init
        /// having run first.
        /// </summary>
        GraphicsDevice device;
        /// <summary>
        /// Describes the position, normal and texture layout of VertexPositionNormalTexture. Draw
        /// reassigns it on every pass so a draw never depends on the layout the device held before.
        /// </summary>
        public VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Vertex count, 120. Draw passes this full count as the vertex range of every patch. That
        /// is needed because a patch's triangles also use vertices stored with its neighbours; for
        /// example, patch 1 uses vertices 18 and 20 of patch 0.
        /// </summary>
        public int NumberVertices;
        /// <summary>
        /// Total index count, 354. It equals the sum of numberIndices, 57 + 36 + 42 * 4 + 36 + 57,
        /// so the running offset in Draw ends exactly at the end of the buffer.
        /// </summary>
        public int NumberIndices;
        /// <summary>
        /// Write-only GPU copy of the 120 vertices, sized SizeInBytes * 120 bytes.
        /// </summary>
        VertexBuffer vertexbuffer;
        /// <summary>
        /// Index buffer whose consecutive triples form triangles. The patches occupy consecutive
        /// ranges of it in patch order.
        /// </summary>
        IndexBuffer indexBuffer;
        /// <summary>
        /// Set by the caller before Draw. The effect must expose "SurfaceTexture", "TexCorrection",
        /// "Model", "ModelViewProj", "CamPosition" and "DirectionalLight" parameters, because Draw
        /// writes them by name.
        /// </summary>
        public Effect APeffect;
        /// <summary>
        /// One texture per patch. Draw reads entries 0 to 7, so the caller must supply at least
        /// eight. Entry k is bound while the index range of patch k is drawn.
        /// </summary>
        public Texture2D[] textures;
        /// <summary>
        /// Per-patch vector sent to the effect's TexCorrection parameter. Init sets X and Y to the
        /// same pair for all eight patches. Z and W are set to the smallest u and v used by that
        /// patch's vertices; for example, patch 3 gets Z = 8/28 and W = 12/32.
        /// </summary>
        public Vector4[] TextureCorrection;

        /// <summary>
        /// World placement used by Draw. The mesh is rotated first, then scaled uniformly, then
        /// moved by position.
        /// </summary>
        public Vector3 position = new Vector3(0, 0, 0);
        /// <summary>
        /// Angles in radians. Y is used as yaw, X as pitch and Z as roll in
        /// Matrix.CreateFromYawPitchRoll.
        /// </summary>
        public Vector3 rotation = Vector3.Zero;
        /// <summary>
        /// Uniform scale factor; 1 leaves the coordinates written in Init unchanged.
        /// </summary>
        public float scale = 1;


        /// <summary>
        /// Index count per patch, in draw order. Each entry must be a multiple of three because
        /// Draw divides it by three to get the triangle count; for example, 57 gives 19 triangles.
        /// </summary>
        private int[] numberIndices;

            /// <summary>
            /// Builds all geometry. It creates eight patches of vertices on the plane y = 25 with
            /// up-facing normals, the matching texture correction vectors and the triangle indices,
            /// and finally uploads the GPU buffers. Calling it again allocates new buffers and
            /// replaces the references to the old ones.
            /// </summary>
            public void Init(GraphicsDevice Device)
        {
            device = Device;

                // Built from the same element list as the vertex struct used below, so the
                // declaration and the vertex data agree.
                vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);

                // Must equal the highest vertex index used plus one; the last vertex written is
                // 119.
                NumberVertices = 120;

                VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[NumberVertices];

                // Sized to hold every entry written below, from indices[0] to indices[353].
                NumberIndices = 354;

                // Patch sizes in triangles are 19, 12, 14, 14, 14, 14, 12 and 19. Their index
                // counts must still sum to NumberIndices whenever triangles are added or removed.
                numberIndices = new int[8] { 57, 36, 42, 42, 42, 42, 36, 57 };
                // Each entry is filled at the end of that patch's vertex block below.
                TextureCorrection = new Vector4[8];

                int[] indices = new int[NumberIndices];

                
                // Base corner of patch 0: terminalX = 5352 and terminalZ = 3792. Z values below
                // are written as -(base + offset), so a larger offset moves a vertex toward
                // negative world Z.
                float terminalX = 4*1338;
                float terminalZ = 4*948;
                // Each following base moves x up by 8 or 16 and the z base down by 16. Because of
                // the negation, each patch sits 16 world units further toward positive Z than the
                // one before. Worked through: taxiX = 5360 and taxiZ = 3776.
                float taxiX = terminalX + 8;
                float taxiZ = terminalZ - 16;
                // From here each pair is the base corner of one patch, taxiWidth and taxiLength
                // for patch 2 up to taxiWidth6 and taxiLength6 for patch 7. Traced: taxiWidth =
                // 5368, taxiWidth2 = 5384, taxiWidth3 = 5392, taxiWidth4 = 5408, taxiWidth5 = 5416
                // and taxiWidth6 = 5424, while the lengths fall 3760, 3744, 3728, 3712, 3696,
                // 3680.
                float taxiWidth = taxiX + 8;
                float taxiLength = taxiZ - 16;

                float taxiWidth2 = taxiWidth + 16;
                float taxiLength2 = taxiLength - 16;

                float taxiWidth3 = taxiWidth2 + 8;
                float taxiLength3 = taxiLength2 - 16;

                float taxiWidth4 = taxiWidth3 + 16;
                float taxiLength4 = taxiLength3 - 16;

                float taxiWidth5 = taxiWidth4 + 8;
                float taxiLength5 = taxiLength4 - 16;

                float taxiWidth6 = taxiWidth5 + 8;
                float taxiLength6 = taxiLength5 - 16;

	            // Patch 0, vertices 0 to 20, outlines a 40 by 16 rectangle at 4-unit spacing.
	            // Texture coordinates are linear in position across the whole mesh: u = (x -
	            // terminalX) / 4 * 0.035714287 (about 1/28) and v = (z + terminalZ + 16) / 4 *
	            // 0.03125 (1/32). For vertex 0, z = -3792 gives v = 16 / 4 / 32 = 4/32. Over the
	            // full mesh, u runs from 0 to 1 across 112 units of x, and v from 0 to 1 across
	            // 128 units of z.
	            vertices[0] = new VertexPositionNormalTexture( new Vector3( terminalX + 0,  25, -(terminalZ +      0)), new Vector3(0, 1, 0), new Vector2(0*0.035714287f, 4*0.03125f));
	            vertices[1] = new VertexPositionNormalTexture( new Vector3( terminalX + 0,  25, -(terminalZ +      4)), new Vector3(0, 1, 0), new Vector2(0*0.035714287f, 3*0.03125f));
	            vertices[2] = new VertexPositionNormalTexture( new Vector3( terminalX + 0,  25, -(terminalZ +      8)), new Vector3(0, 1, 0), new Vector2(0*0.035714287f, 2*0.03125f));
	            vertices[3] = new VertexPositionNormalTexture( new Vector3( terminalX + 0,  25, -(terminalZ +     12)), new Vector3(0, 1, 0), new Vector2(0*0.035714287f, 1*0.03125f));
	            vertices[4] = new VertexPositionNormalTexture( new Vector3( terminalX + 0,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(0*0.035714287f, 0*0.03125f));
	            vertices[5] = new VertexPositionNormalTexture( new Vector3( terminalX + 4,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(1*0.035714287f, 0*0.03125f));
	            vertices[6] = new VertexPositionNormalTexture( new Vector3( terminalX + 8,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 0*0.03125f));
	            vertices[7] = new VertexPositionNormalTexture( new Vector3( terminalX +12,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(3*0.035714287f, 0*0.03125f));
	            vertices[8] = new VertexPositionNormalTexture( new Vector3( terminalX +16,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 0*0.03125f));
	            vertices[9] = new VertexPositionNormalTexture( new Vector3( terminalX +20,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(5*0.035714287f, 0*0.03125f));
	            vertices[10] = new VertexPositionNormalTexture( new Vector3( terminalX +24,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(6*0.035714287f, 0*0.03125f));
	            vertices[11] = new VertexPositionNormalTexture( new Vector3( terminalX +28,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(7*0.035714287f, 0*0.03125f));
	            vertices[12] = new VertexPositionNormalTexture( new Vector3( terminalX +32,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(8*0.035714287f, 0*0.03125f));
	            vertices[13] = new VertexPositionNormalTexture( new Vector3( terminalX +36,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(9*0.035714287f, 0*0.03125f));
	            vertices[14] = new VertexPositionNormalTexture( new Vector3( terminalX +40,  25, -(terminalZ +     16)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 0*0.03125f));
	            vertices[15] = new VertexPositionNormalTexture( new Vector3( terminalX +40,  25, -(terminalZ +     12)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 1*0.03125f));
	            vertices[16] = new VertexPositionNormalTexture( new Vector3( terminalX +40,  25, -(terminalZ +      8)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 2*0.03125f));
	            vertices[17] = new VertexPositionNormalTexture( new Vector3( terminalX +40,  25, -(terminalZ +      4)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 3*0.03125f));
	            vertices[18] = new VertexPositionNormalTexture( new Vector3( terminalX +40,  25, -(terminalZ +      0)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 4*0.03125f));
	            vertices[19] = new VertexPositionNormalTexture( new Vector3( terminalX + 4,  25, -(terminalZ +      0)), new Vector3(0, 1, 0), new Vector2(1*0.035714287f, 4*0.03125f));
	            vertices[20] = new VertexPositionNormalTexture( new Vector3( terminalX + 8,  25, -(terminalZ +      0)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 4*0.03125f));
                // X and Y here are the values repeated for every patch. Z and W are the lowest u
                // and v among vertices 0 to 20, which are both 0.
                TextureCorrection[0].X  = 11.328125f;
                TextureCorrection[0].Y  = 14.0625f;
                TextureCorrection[0].Z  = 0*0.035714287f;
                TextureCorrection[0].W  = 0*0.03125f;
                // -------------------------------------------------------------
	            vertices[21] = new VertexPositionNormalTexture( new Vector3( taxiX+  8,  25, -(taxiZ+      0)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 8*0.03125f));
	            vertices[22] = new VertexPositionNormalTexture( new Vector3( taxiX+  4,  25, -(taxiZ+      0)), new Vector3(0, 1, 0), new Vector2(3*0.035714287f, 8*0.03125f));
	            vertices[23] = new VertexPositionNormalTexture( new Vector3( taxiX+  0,  25, -(taxiZ+      0)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 8*0.03125f));
	            vertices[24] = new VertexPositionNormalTexture( new Vector3( taxiX+  0,  25, -(taxiZ+      4)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 7*0.03125f));
	            vertices[25] = new VertexPositionNormalTexture( new Vector3( taxiX+  0,  25, -(taxiZ+      8)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 6*0.03125f));
	            vertices[26] = new VertexPositionNormalTexture( new Vector3( taxiX+  0,  25, -(taxiZ+     12)), new Vector3(0, 1, 0), new Vector2(2*0.035714287f, 5*0.03125f));
	            vertices[27] = new VertexPositionNormalTexture( new Vector3( taxiX+ 36,  25, -(taxiZ+     16)), new Vector3(0, 1, 0), new Vector2(11*0.035714287f, 4*0.03125f));
	            vertices[28] = new VertexPositionNormalTexture( new Vector3( taxiX+ 40,  25, -(taxiZ+     16)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 4*0.03125f));
	            vertices[29] = new VertexPositionNormalTexture( new Vector3( taxiX+ 40,  25, -(taxiZ+     12)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 5*0.03125f));
	            vertices[30] = new VertexPositionNormalTexture( new Vector3( taxiX+ 40,  25, -(taxiZ+      8)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 6*0.03125f));
	            vertices[31] = new VertexPositionNormalTexture( new Vector3( taxiX+ 40,  25, -(taxiZ+      4)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 7*0.03125f));
	            vertices[32] = new VertexPositionNormalTexture( new Vector3( taxiX+ 40,  25, -(taxiZ+      0)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 8*0.03125f));
                // Lowest u and v among vertices 21 to 32 are 2/28 and 4/32.
                TextureCorrection[1].X = 11.328125f;
                TextureCorrection[1].Y = 14.0625f;
                TextureCorrection[1].Z = 2*0.035714287f;
                TextureCorrection[1].W = 4*0.03125f;
                // -------------------------------------------------------------
	            vertices[33] = new VertexPositionNormalTexture( new Vector3( taxiWidth+16,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(8*0.035714287f, 12*0.03125f));
	            vertices[34] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 12,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(7*0.035714287f, 12*0.03125f));
	            vertices[35] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  8,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(6*0.035714287f, 12*0.03125f));
	            vertices[36] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  4,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(5*0.035714287f, 12*0.03125f));
	            vertices[37] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  0,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 12*0.03125f));
	            vertices[38] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  0,  25, -(taxiLength+      4)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 11*0.03125f));
	            vertices[39] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  0,  25, -(taxiLength+      8)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 10*0.03125f));
	            vertices[40] = new VertexPositionNormalTexture( new Vector3( taxiWidth+  0,  25, -(taxiLength+     12)), new Vector3(0, 1, 0), new Vector2(4*0.035714287f, 9*0.03125f));
	            vertices[41] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 36,  25, -(taxiLength+     16)), new Vector3(0, 1, 0), new Vector2(13*0.035714287f, 8*0.03125f));
	            vertices[42] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 40,  25, -(taxiLength+     16)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 8*0.03125f));
	            vertices[43] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 40,  25, -(taxiLength+     12)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 9*0.03125f));
	            vertices[44] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 40,  25, -(taxiLength+      8)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 10*0.03125f));
	            vertices[45] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 40,  25, -(taxiLength+      4)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 11*0.03125f));
	            vertices[46] = new VertexPositionNormalTexture( new Vector3( taxiWidth+ 40,  25, -(taxiLength+      0)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 12*0.03125f));
                // Lowest u and v among vertices 33 to 46 are 4/28 and 8/32.
                TextureCorrection[2].X = 11.328125f;
                TextureCorrection[2].Y = 14.0625f;
                TextureCorrection[2].Z = 4*0.035714287f;
                TextureCorrection[2].W = 8*0.03125f;
                // -------------------------------------------------------------
	            vertices[47] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  8,  25, -(taxiLength2+      0)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 16*0.03125f));
	            vertices[48] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  4,  25, -(taxiLength2+      0)), new Vector3(0, 1, 0), new Vector2( 9*0.035714287f, 16*0.03125f));
	            vertices[49] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  0,  25, -(taxiLength2+      0)), new Vector3(0, 1, 0), new Vector2( 8*0.035714287f, 16*0.03125f));
	            vertices[50] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  0,  25, -(taxiLength2+      4)), new Vector3(0, 1, 0), new Vector2( 8*0.035714287f, 15*0.03125f));
	            vertices[51] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  0,  25, -(taxiLength2+      8)), new Vector3(0, 1, 0), new Vector2( 8*0.035714287f, 14*0.03125f));
	            vertices[52] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+  0,  25, -(taxiLength2+     12)), new Vector3(0, 1, 0), new Vector2( 8*0.035714287f, 13*0.03125f));
	            vertices[53] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 28,  25, -(taxiLength2+     16)), new Vector3(0, 1, 0), new Vector2(15*0.035714287f, 12*0.03125f));
	            vertices[54] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 32,  25, -(taxiLength2+     16)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 12*0.03125f));
	            vertices[55] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 36,  25, -(taxiLength2+     16)), new Vector3(0, 1, 0), new Vector2(17*0.035714287f, 12*0.03125f));
	            vertices[56] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 40,  25, -(taxiLength2+     16)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 12*0.03125f));
	            vertices[57] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 40,  25, -(taxiLength2+     12)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 13*0.03125f));
	            vertices[58] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 40,  25, -(taxiLength2+      8)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 14*0.03125f));
	            vertices[59] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 40,  25, -(taxiLength2+      4)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 15*0.03125f));
	            vertices[60] = new VertexPositionNormalTexture( new Vector3( taxiWidth2+ 40,  25, -(taxiLength2+      0)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 16*0.03125f));
                // Lowest u and v among vertices 47 to 60 are 8/28 and 12/32.
                TextureCorrection[3].X = 11.328125f;
                TextureCorrection[3].Y = 14.0625f;
                TextureCorrection[3].Z = 8*0.035714287f;
                TextureCorrection[3].W = 12*0.03125f;
                // -------------------------------------------------------------
	            vertices[61] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+16,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 20*0.03125f));
	            vertices[62] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 12,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(13*0.035714287f, 20*0.03125f));
	            vertices[63] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  8,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(12*0.035714287f, 20*0.03125f));
	            vertices[64] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  4,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(11*0.035714287f, 20*0.03125f));
	            vertices[65] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  0,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 20*0.03125f));
	            vertices[66] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  0,  25, -(taxiLength3+      4)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 19*0.03125f));
	            vertices[67] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  0,  25, -(taxiLength3+      8)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 18*0.03125f));
	            vertices[68] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+  0,  25, -(taxiLength3+     12)), new Vector3(0, 1, 0), new Vector2(10*0.035714287f, 17*0.03125f));
	            vertices[69] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 36,  25, -(taxiLength3+     16)), new Vector3(0, 1, 0), new Vector2(19*0.035714287f, 16*0.03125f));
	            vertices[70] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 40,  25, -(taxiLength3+     16)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 16*0.03125f));
	            vertices[71] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 40,  25, -(taxiLength3+     12)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 17*0.03125f));
	            vertices[72] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 40,  25, -(taxiLength3+      8)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 18*0.03125f));
	            vertices[73] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 40,  25, -(taxiLength3+      4)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 19*0.03125f));
	            vertices[74] = new VertexPositionNormalTexture( new Vector3( taxiWidth3+ 40,  25, -(taxiLength3+      0)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 20*0.03125f));
                // Lowest u and v among vertices 61 to 74 are 10/28 and 16/32.
                TextureCorrection[4].X = 11.328125f;
                TextureCorrection[4].Y = 14.0625f;
                TextureCorrection[4].Z = 10*0.035714287f;
                TextureCorrection[4].W = 16*0.03125f;
                // -------------------------------------------------------------
	            vertices[75] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  8,  25, -(taxiLength4+      0)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 24*0.03125f));
	            vertices[76] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  4,  25, -(taxiLength4+      0)), new Vector3(0, 1, 0), new Vector2(15*0.035714287f, 24*0.03125f));
	            vertices[77] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  0,  25, -(taxiLength4+      0)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 24*0.03125f));
	            vertices[78] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  0,  25, -(taxiLength4+      4)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 23*0.03125f));
	            vertices[79] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  0,  25, -(taxiLength4+      8)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 22*0.03125f));
	            vertices[80] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+  0,  25, -(taxiLength4+     12)), new Vector3(0, 1, 0), new Vector2(14*0.035714287f, 21*0.03125f));
	            vertices[81] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 28,  25, -(taxiLength4+     16)), new Vector3(0, 1, 0), new Vector2(21*0.035714287f, 20*0.03125f));
	            vertices[82] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 32,  25, -(taxiLength4+     16)), new Vector3(0, 1, 0), new Vector2(22*0.035714287f, 20*0.03125f));
	            vertices[83] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 36,  25, -(taxiLength4+     16)), new Vector3(0, 1, 0), new Vector2(23*0.035714287f, 20*0.03125f));
	            vertices[84] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 40,  25, -(taxiLength4+     16)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 20*0.03125f));
	            vertices[85] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 40,  25, -(taxiLength4+     12)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 21*0.03125f));
	            vertices[86] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 40,  25, -(taxiLength4+      8)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 22*0.03125f));
	            vertices[87] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 40,  25, -(taxiLength4+      4)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 23*0.03125f));
	            vertices[88] = new VertexPositionNormalTexture( new Vector3( taxiWidth4+ 40,  25, -(taxiLength4+      0)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 24*0.03125f));
                // Lowest u and v among vertices 75 to 88 are 14/28 and 20/32.
                TextureCorrection[5].X = 11.328125f;
                TextureCorrection[5].Y = 14.0625f;
                TextureCorrection[5].Z = 14*0.035714287f;
                TextureCorrection[5].W = 20*0.03125f;
                // -------------------------------------------------------------
	            vertices[89] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  8,  25, -(taxiLength5+      0)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 28*0.03125f));
	            vertices[90] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  4,  25, -(taxiLength5+      0)), new Vector3(0, 1, 0), new Vector2(17*0.035714287f, 28*0.03125f));
	            vertices[91] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  0,  25, -(taxiLength5+      0)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 28*0.03125f));
	            vertices[92] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  0,  25, -(taxiLength5+      4)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 27*0.03125f));
	            vertices[93] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  0,  25, -(taxiLength5+      8)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 26*0.03125f));
	            vertices[94] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+  0,  25, -(taxiLength5+     12)), new Vector3(0, 1, 0), new Vector2(16*0.035714287f, 25*0.03125f));
	            vertices[95] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 36,  25, -(taxiLength5+     16)), new Vector3(0, 1, 0), new Vector2(25*0.035714287f, 24*0.03125f));
	            vertices[96] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 40,  25, -(taxiLength5+     16)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 24*0.03125f));
	            vertices[97] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 40,  25, -(taxiLength5+     12)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 25*0.03125f));
	            vertices[98] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 40,  25, -(taxiLength5+      8)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 26*0.03125f));
	            vertices[99] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 40,  25, -(taxiLength5+      4)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 27*0.03125f));
	            vertices[100] = new VertexPositionNormalTexture( new Vector3( taxiWidth5+ 40,  25, -(taxiLength5+      0)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 28*0.03125f));
                // Lowest u and v among vertices 89 to 100 are 16/28 and 24/32.
                TextureCorrection[6].X = 11.328125f;
                TextureCorrection[6].Y = 14.0625f;
                TextureCorrection[6].Z = 16*0.035714287f;
                TextureCorrection[6].W = 24*0.03125f;
                // -------------------------------------------------------------
	            vertices[101] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 40,  25, -(taxiLength6+     16)), new Vector3(0, 1, 0), new Vector2(28*0.035714287f, 28*0.03125f));
	            vertices[102] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 40,  25, -(taxiLength6+     12)), new Vector3(0, 1, 0), new Vector2(28*0.035714287f, 29*0.03125f));
	            vertices[103] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 40,  25, -(taxiLength6+      8)), new Vector3(0, 1, 0), new Vector2(28*0.035714287f, 30*0.03125f));
	            vertices[104] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 40,  25, -(taxiLength6+      4)), new Vector3(0, 1, 0), new Vector2(28*0.035714287f, 31*0.03125f));
	            vertices[105] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 40,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(28*0.035714287f, 32*0.03125f));
	            vertices[106] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 36,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(27*0.035714287f, 32*0.03125f));
	            vertices[107] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 32,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(26*0.035714287f, 32*0.03125f));
	            vertices[108] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 28,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(25*0.035714287f, 32*0.03125f));
	            vertices[109] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 24,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(24*0.035714287f, 32*0.03125f));
	            vertices[110] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 20,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(23*0.035714287f, 32*0.03125f));
	            vertices[111] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 16,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(22*0.035714287f, 32*0.03125f));
	            vertices[112] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 12,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(21*0.035714287f, 32*0.03125f));
	            vertices[113] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  8,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(20*0.035714287f, 32*0.03125f));
	            vertices[114] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  4,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(19*0.035714287f, 32*0.03125f));
	            vertices[115] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  0,  25, -(taxiLength6+      0)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 32*0.03125f));
	            vertices[116] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  0,  25, -(taxiLength6+      4)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 31*0.03125f));
	            vertices[117] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  0,  25, -(taxiLength6+      8)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 30*0.03125f));
	            vertices[118] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+  0,  25, -(taxiLength6+     12)), new Vector3(0, 1, 0), new Vector2(18*0.035714287f, 29*0.03125f));
	            vertices[119] = new VertexPositionNormalTexture( new Vector3( taxiWidth6+ 36,  25, -(taxiLength6+     16)), new Vector3(0, 1, 0), new Vector2(27*0.035714287f, 28*0.03125f));
                // Lowest u and v among vertices 101 to 119 are 18/28 and 28/32.
                TextureCorrection[7].X = 11.328125f;
                TextureCorrection[7].Y = 14.0625f;
                TextureCorrection[7].Z = 18*0.035714287f;
                TextureCorrection[7].W = 28*0.03125f;
                // -------------------------------------------------------------
	 
	            indices[0] = 0;
	            indices[1] = 1;
	            indices[2] = 19;
	            indices[3] = 20;
	            indices[4] = 19;
	            indices[5] = 1;

	            indices[6] = 20;
	            indices[7] = 1;
	            indices[8] = 2;

	            indices[9] = 20;
	            indices[10] = 2;
	            indices[11] = 3;

	            indices[12] = 20;
	            indices[13] = 3;
	            indices[14] = 4;

	            indices[15] = 20;
	            indices[16] = 4;
	            indices[17] = 5;

	            indices[18] = 20;
	            indices[19] = 5;
	            indices[20] = 6;

	            indices[21] = 20;
	            indices[22] = 6;
		            indices[23] = 7;

	            indices[24] = 20;
	            indices[25] = 7;
		            indices[26] = 8;

	            indices[27] = 20;
	            indices[28] = 8;
		            indices[29] = 9;

	            indices[30] = 20;
	            indices[31] = 9;
	            indices[32] = 10;

	            indices[33] = 20;
	            indices[34] = 10;
	            indices[35] = 11;

	            indices[36] = 20;
	            indices[37] = 11;
	            indices[38] = 12;

		            indices[39] = 13;
		            indices[40] = 14;
	            indices[41] = 15;

	            indices[42] = 12;
	            indices[43] = 13;
	            indices[44] = 15;

	            indices[45] = 12;
	            indices[46] = 15;
	            indices[47] = 16;

	            indices[48] = 12;
	            indices[49] = 16;
		            indices[50] = 17;

		            indices[51] = 12;
		            indices[52] = 17;
		            indices[53] = 18;

	            // From here the blank lines no longer match triangle boundaries. Indices 54 to 56
	            // form the triangle (20, 12, 18), the last of patch 0, and indices 57 to 59 start
	            // patch 1 with (22, 23, 24).
	            indices[54] = 20;
		            indices[55] = 12;

	            indices[56] = 18;
		            // Patch 1 begins at index 57, the offset Draw holds after patch 0. Its fans
		            // centre on vertices 21 and 18 and reuse vertices 18 and 20 of patch 0, which
		            // closes the seam between the two patches.
		            indices[57] = 22;
		            indices[58] = 23;

		            indices[59] = 24;
		            indices[60] = 21;
		            indices[61] = 22;

		            indices[62] = 24;
		            indices[63] = 21;
		            indices[64] = 24;

		            indices[65] = 25;
		            indices[66] = 21;
		            indices[67] = 25;

		            indices[68] = 26;
		            indices[69] = 21;
		            indices[70] = 26;

		            indices[71] = 20;
		            indices[72] = 21;
		            indices[73] = 20;

		            indices[74] = 18;
		            indices[75] = 21;
		            indices[76] = 18;

		            indices[77] = 32;
		            indices[78] = 27;
		            indices[79] = 28;

		            indices[80] = 29;
		            indices[81] = 18;
		            indices[82] = 27;

		            indices[83] = 29;
		            indices[84] = 18;
		            indices[85] = 29;

		            indices[86] = 30;
		            indices[87] = 18;
		            indices[88] = 30;

		            indices[89] = 31;
		            indices[90] = 18;
		            indices[91] = 31;

		            indices[92] = 32;
		            // Patch 2 begins at index 93 = 57 + 36. Its fans centre on vertices 35 and 32
		            // and reach back to vertex 21 of patch 1.
		            indices[93] = 36;
		            indices[94] = 37;

		            indices[95] = 38;
		            indices[96] = 35;
		            indices[97] = 36;

		            indices[98] = 38;
		            indices[99] = 35;
		            indices[100] = 38;

		            indices[101] = 39;
		            indices[102] = 35;
		            indices[103] = 39;

		            indices[104] = 40;
		            indices[105] = 35;
		            indices[106] = 40;

		            indices[107] = 21;
		            indices[108] = 34;
		            indices[109] = 35;

		            indices[110] = 21;
		            indices[111] = 33;
		            indices[112] = 34;

		            indices[113] = 21;
		            indices[114] = 33;
		            indices[115] = 21;

		            indices[116] = 32;
		            indices[117] = 33;
		            indices[118] = 32;

		            indices[119] = 46;
		            indices[120] = 41;
		            indices[121] = 42;

		            indices[122] = 43;
		            indices[123] = 32;
		            indices[124] = 41;

		            indices[125] = 43;
		            indices[126] = 32;
		            indices[127] = 43;

		            indices[128] = 44;
		            indices[129] = 32;
		            indices[130] = 44;

		            indices[131] = 45;
		            indices[132] = 32;
		            indices[133] = 45;

		            indices[134] = 46;
		            // Patch 3 begins at index 135 = 93 + 42. The triangles (47, 52, 33) and (47,
		            // 33, 46) join it to patch 2, and its fans centre on vertices 47, 60 and 54.
		            indices[135] = 48;
		            indices[136] = 49;

		            indices[137] = 50;
		            indices[138] = 47;
		            indices[139] = 48;

		            indices[140] = 50;
		            indices[141] = 47;
		            indices[142] = 50;

		            indices[143] = 51;
		            indices[144] = 47;
		            indices[145] = 51;

		            indices[146] = 52;
		            indices[147] = 47;
		            indices[148] = 52;

		            indices[149] = 33;
		            indices[150] = 47;
		            indices[151] = 33;

		            indices[152] = 46;
		            indices[153] = 47;
		            indices[154] = 46;

		            indices[155] = 60;
		            indices[156] = 60;
		            indices[157] = 46;

		            indices[158] = 53;
		            indices[159] = 60;
		            indices[160] = 53;

		            indices[161] = 54;
		            indices[162] = 54;
		            indices[163] = 59;

		            indices[164] = 60;
		            indices[165] = 54;
		            indices[166] = 58;

		            indices[167] = 59;
		            indices[168] = 54;
		            indices[169] = 57;

		            indices[170] = 58;
		            indices[171] = 54;
		            indices[172] = 55;

		            indices[173] = 57;
		            indices[174] = 55;
		            indices[175] = 56;

		            indices[176] = 57;
		            // Patch 4 begins at index 177 = 135 + 42 and links to patch 3 through vertices
		            // 47 and 60.
		            indices[177] = 64;
		            indices[178] = 65;

		            indices[179] = 66;
		            indices[180] = 63;
		            indices[181] = 64;

		            indices[182] = 66;
		            indices[183] = 63;
		            indices[184] = 66;

		            indices[185] = 67;
		            indices[186] = 63;
		            indices[187] = 67;

		            indices[188] = 68;
		            indices[189] = 63;
		            indices[190] = 68;

		            indices[191] = 47;
		            indices[192] = 62;
		            indices[193] = 63;

		            indices[194] = 47;
		            indices[195] = 61;
		            indices[196] = 62;

		            indices[197] = 47;
		            indices[198] = 61;
		            indices[199] = 47;

		            indices[200] = 60;
		            indices[201] = 61;
		            indices[202] = 60;

		            indices[203] = 74;
		            indices[204] = 69;
		            indices[205] = 70;

		            indices[206] = 71;
		            indices[207] = 60;
		            indices[208] = 69;

		            indices[209] = 71;
		            indices[210] = 60;
		            indices[211] = 71;

		            indices[212] = 72;
		            indices[213] = 60;
		            indices[214] = 72;

		            indices[215] = 73;
		            indices[216] = 60;
		            indices[217] = 73;

		            indices[218] = 74;
		            // Patch 5 begins at index 219 = 177 + 42 and links to patch 4 through vertices
		            // 61 and 74.
		            indices[219] = 76;
		            indices[220] = 77;

		            indices[221] = 78;
		            indices[222] = 75;
		            indices[223] = 76;

		            indices[224] = 78;
		            indices[225] = 75;
		            indices[226] = 78;

		            indices[227] = 79;
		            indices[228] = 75;
		            indices[229] = 79;

		            indices[230] = 80;
		            indices[231] = 75;
		            indices[232] = 80;

		            indices[233] = 61;
		            indices[234] = 75;
		            indices[235] = 61;

		            indices[236] = 74;
		            indices[237] = 75;
		            indices[238] = 74;

		            indices[239] = 88;
		            indices[240] = 88;
		            indices[241] = 74;

		            indices[242] = 81;
		            indices[243] = 88;
		            indices[244] = 81;

		            indices[245] = 82;
		            indices[246] = 82;
		            indices[247] = 87;

		            indices[248] = 88;
		            indices[249] = 82;
		            indices[250] = 86;

		            indices[251] = 87;
		            indices[252] = 82;
		            indices[253] = 85;

		            indices[254] = 86;
		            indices[255] = 82;
		            indices[256] = 83;

		            indices[257] = 85;
		            indices[258] = 83;
		            indices[259] = 84;

		            indices[260] = 85;
		            // Patch 6 begins at index 261 = 219 + 42. Its 12 triangles link to patch 5
		            // through vertices 75 and 88.
		            indices[261] = 90;
		            indices[262] = 91;

		            indices[263] = 92;
		            indices[264] = 89;
		            indices[265] = 90;

		            indices[266] = 92;
		            indices[267] = 89;
		            indices[268] = 92;

		            indices[269] = 93;
		            indices[270] = 89;
		            indices[271] = 93;

		            indices[272] = 94;
		            indices[273] = 89;
		            indices[274] = 94;

		            indices[275] = 75;
		            indices[276] = 89;
		            indices[277] = 75;

		            indices[278] = 88;
		            indices[279] = 89;
		            indices[280] = 88;

		            indices[281] = 100;
		            indices[282] = 95;
		            indices[283] = 96;

		            indices[284] = 97;
		            indices[285] = 88;
		            indices[286] = 95;

		            indices[287] = 97;
		            indices[288] = 88;
		            indices[289] = 97;

		            indices[290] = 98;
		            indices[291] = 88;
		            indices[292] = 98;

		            indices[293] = 99;
		            indices[294] = 88;
		            indices[295] = 99;

		            indices[296] = 100;
		            // Patch 7 begins at index 297 = 261 + 36 with (101, 102, 119). Vertex 100 of
		            // patch 6 then centres a fan over vertices 119 and 102 to 113.
		            indices[297] = 101;
		            indices[298] = 102;

		            indices[299] = 119;
		            indices[300] = 100;
		            indices[301] = 119;

		            indices[302] = 102;
		            indices[303] = 100;
		            indices[304] = 102;

		            indices[305] = 103;
		            indices[306] = 100;
		            indices[307] = 103;

		            indices[308] = 104;
		            indices[309] = 100;
		            indices[310] = 104;

		            indices[311] = 105;
		            indices[312] = 100;
		            indices[313] = 105;

		            indices[314] = 106;
		            indices[315] = 100;
		            indices[316] = 106;

		            indices[317] = 107;
		            indices[318] = 100;
		            indices[319] = 107;

		            indices[320] = 108;
		            indices[321] = 100;
		            indices[322] = 108;

		            indices[323] = 109;
		            indices[324] = 100;
		            indices[325] = 109;

		            indices[326] = 110;
		            indices[327] = 100;
		            indices[328] = 110;

		            indices[329] = 111;
		            indices[330] = 100;
		            indices[331] = 111;

		            indices[332] = 112;
		            indices[333] = 100;
		            indices[334] = 112;

		            indices[335] = 113;
		            indices[336] = 114;
		            indices[337] = 115;

		            indices[338] = 116;
		            indices[339] = 113;
		            indices[340] = 114;

		            indices[341] = 116;
		            indices[342] = 113;
		            indices[343] = 116;

		            indices[344] = 117;
		            indices[345] = 113;
		            indices[346] = 117;

		            indices[347] = 118;
		            // The last two triangles, (113, 118, 89) and (100, 113, 89), tie patch 7 to
		            // vertex 89 of patch 6. Index 353 is the final entry, matching NumberIndices -
		            // 1.
		            indices[348] = 113;
		            indices[349] = 118;

		            indices[350] = 89;
		            indices[351] = 100;
		            indices[352] = 113;

		            indices[353] = 89;

                    // Uploads the vertex array. The local vertex and index arrays are not kept
                    // after Init returns, so the buffers hold the only copy of the geometry.
                    vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
                    vertexbuffer.SetData(vertices);

                    // Element type int makes each index 32 bits, matching the int[] passed to
                    // SetData.
                    indexBuffer = new IndexBuffer(device, typeof(int), NumberIndices, BufferUsage.WriteOnly);
                    indexBuffer.SetData(indices);
        }

        /// <summary>
        /// Draws the mesh once using the camera's view and projection and the sun position. It
        /// needs Init, APeffect and at least eight textures. The effect is begun and ended once per
        /// patch, so the technique's passes run eight times per call.
        /// </summary>
        public void Draw(CameraObject camera, Vector3 sunPosition)
        {
            // Row-vector order: rotation first, then scale, then translation, so the mesh turns
            // about its own origin before being moved. With zero rotation and scale = 2, a vertex
            // at x = 5352 ends at 10704 + position.X.
            Matrix world = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
            // Model carries the world matrix alone, and ModelViewProj multiplies it by the
            // camera's view and projection, so both the world and clip-space transforms reach the
            // effect.
            APeffect.Parameters["Model"].SetValue(world);
            APeffect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            // Only the camera position's xyz are copied, with W set to 0.
            APeffect.Parameters["CamPosition"].SetValue(new Vector4(camera.cameraPosition.X, camera.cameraPosition.Y, camera.cameraPosition.Z, 0.0f));
            // sunPosition is forwarded as given in xyz with W = 0; this method does not normalise
            // it.
            APeffect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0.0f));

            // Start index of the current patch in the index buffer. It advances after each patch,
            // so patch k starts at the sum of the counts before it.
            int offset = 0;

            // The bound 8 must match the lengths of textures, TextureCorrection and numberIndices.
            for (int texCount = 0; texCount < 8; texCount++)
            {
                // Set before Begin, so the new texture and correction vector are in effect for
                // every pass of this patch without a CommitChanges call.
                APeffect.Parameters["SurfaceTexture"].SetValue(textures[texCount]);
                APeffect.Parameters["TexCorrection"].SetValue(TextureCorrection[texCount]);

                APeffect.Begin();

                foreach (EffectPass pass in APeffect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    // Vertex layout, vertex source and indices are rebound inside every pass, so
                    // each draw uses this mesh's buffers regardless of prior device state.
                    device.VertexDeclaration = vertexDeclaration;
                    device.Vertices[0].SetSource(vertexbuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                    device.Indices = indexBuffer;

                    // Base vertex 0 and the full 0 to NumberVertices range let a patch index
                    // vertices stored with its neighbours. The primitive count is the patch's
                    // index count divided by three. Worked for patch 2: start index 93 and 42 / 3
                    // = 14 triangles, covering indices 93 to 134.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, NumberVertices, offset, numberIndices[texCount]/3);

                    pass.End();
                }

                // Ends the effect for this patch before the next iteration sets another texture
                // and correction vector.
                APeffect.End();

                // After patch 7 the offset reaches 354, equal to NumberIndices.
                offset += numberIndices[texCount];
            }
        }
    }
}
