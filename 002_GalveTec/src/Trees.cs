/*
 * Builds, stores and streams per-tree data for a terrain and draws the trees as point sprites.
 * CreateCompressedData, LoadTreeData_File and LoadTreeData each fill one TreeInfo slot with 160000
 * packed 32-bit entries. Those entries cover a 2x2 block of 200x200 world quads, and the slot is
 * registered in the TreeInfoIndex triple table that GetDataQuadIndex searches. Each Update call
 * keeps a priority queue of nearby world quads that the 4x4 ring of TreeQuad slots does not yet
 * hold, advances the head entry by one loading state (decoding a quarter of its entries into a
 * vertex buffer), checks the aircraft against its nearest tree, and marks which ready slots around
 * the camera are visible. Draw then renders each marked slot's buffer, and Init must run, with
 * effect already assigned, before the data and drawing methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace GalveTec
{
    class Trees
    {
        public Model model;
        /// <summary>
        /// Translation used as the world matrix in Draw; it stays zero unless the caller sets it.
        /// </summary>
        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 1f;
        public Matrix world;
        GraphicsDevice device;
        /// <summary>
        /// Must be assigned before Init, which selects its PointSprite technique; Draw sets its
        /// parameters by name.
        /// </summary>
        public Effect effect;
        /// <summary>
        /// Bound to the MeshTexture parameter in Draw.
        /// </summary>
        public Texture2D texture;
        public Texture2D texSpritePositions;
        VertexDeclaration vertexDecl;
        /// <summary>
        /// One buffer of 40000 vertices with a 32-byte stride per ring slot, indexed x + y *
        /// QuadCountArray to match GetTreeQuadIndex and showTreePositions.
        /// </summary>
        VertexBuffer[] vertexbuffer;
        /// <summary>
        /// Staging array of 40000 vertices shared by all ring slots; DecodeQuad fills one
        /// 10000-entry range and uploads that same range in the same call, so each upload only
        /// carries values written in that call.
        /// </summary>
        TreeVertex[] newTreePositions;
        /// <summary>
        /// Global quad coordinates waiting to be loaded; only the entry at index 0 is worked on,
        /// one state step per Update.
        /// </summary>
        List<Point> treeQuadPrioQueue = new List<Point>();

        /// <summary>
        /// Per ring slot draw flag, cleared and rebuilt by SetVisibleQuadsAround on each Update and
        /// read by Draw.
        /// </summary>
        public bool[] showTreePositions;
        public int visibleQuadCount;
 
        /// <summary>
        /// One array of 160000 packed entries per data slot: four consecutive 40000-entry blocks,
        /// one per world quad of a 2x2 data quad, in the order (0,0), (1,0), (0,1), (1,1).
        /// </summary>
        public uint[][] TreeInfo;
        /// <summary>
        /// Flat list of triples (data quad x, data quad y, TreeInfo slot); unused triples hold 999
        /// in all three fields, and 999 is also the not-found result of GetDataQuadIndex.
        /// </summary>
        public int[] TreeInfoIndex;
        public TreeQuad[][] treeQuads;

        /// <summary>
        /// Next free position in TreeInfoIndex; advances by 3 per registered data quad, so at most
        /// DataQuadCount registrations fit before Init resets it.
        /// </summary>
        public int CurrentTreeInfoIndexPointer;
        /// <summary>
        /// Next free TreeInfo slot; advances by one per registered data quad.
        /// </summary>
        public int CurrentTreeInfoPointer;
        /// <summary>
        /// Number of TreeInfo slots, each 640000 bytes, so Init allocates 51200000 bytes of
        /// entries.
        /// </summary>
        public int DataQuadCount = 80;
        /// <summary>
        /// Entries per side of one world quad in the packed data; 200 * 1.28 gives
        /// QuadWidthDisplay.
        /// </summary>
        public int QuadWidth = 200;
        /// <summary>
        /// World units per side of a displayed quad, used to turn camera and aircraft positions
        /// into global quad coordinates.
        /// </summary>
        public int QuadWidthDisplay = 256;
        /// <summary>
        /// Global quad coordinates outside 0 to QuadCountGlobal - 1 map to DummyQuad in
        /// GetTreeQuad.
        /// </summary>
        public int QuadCountGlobal = 32;
        /// <summary>
        /// Side of the ring of TreeQuad slots; global coordinates map to a slot by modulo, so quads
        /// four apart share a slot.
        /// </summary>
        public int QuadCountArray = 4;
        /// <summary>
        /// Returned for out-of-range coordinates so callers test its dummy flag instead of null;
        /// queue entries that resolve to it are dropped.
        /// </summary>
        private TreeQuad DummyQuad;
        // variables for 1 array of 16x16 Quads
        public int xQuadGlobal;
        public int yQuadGlobal;
        /// <summary>
        /// Aircraft quad, computed in Update with the same mapping as the camera quad.
        /// </summary>
        public int planeXQuadGlobal;
        public int planeYQuadGlobal;
        /// <summary>
        /// Keeps repeated Init calls from allocating the buffers and TreeInfo again; later calls
        /// only reset the index table and slot readiness.
        /// </summary>
        private bool memoryAllocated;
        /// <summary>
        /// Result of the last aircraft check in Update; it stays false on calls where the camera
        /// quad is not ready, because the check only runs in that branch.
        /// </summary>
        public bool TreeCollision;

        /// <summary>
        /// Count of entries packed with a nonzero size by CreateCompressedData; it is only ever
        /// incremented.
        /// </summary>
        public int TreeCount;

        public Trees()
        {
        }
        /// <summary>
        /// Selects the point sprite technique, allocates the ring, its 16 vertex buffers and the
        /// TreeInfo slots once, then clears the data quad registry and marks every ring slot not
        /// ready. Old TreeInfo contents stay in memory but are unreachable until new data is
        /// registered into those slots.
        /// </summary>
        public void Init(GraphicsDevice Device)
        {
            // effect must already be assigned here, since the technique is looked up on it.
            effect.CurrentTechnique = effect.Techniques["PointSprite"];
            device = Device;

            if (!memoryAllocated)
            {
                vertexDecl = new VertexDeclaration(device, TreeVertex.VertexElements);
                treeQuads = new TreeQuad[QuadCountArray][];
                // 40000 = QuadWidth * QuadWidth entries, one world quad; each buffer below holds
                // that many 32-byte vertices, 1280000 bytes.
                newTreePositions = new TreeVertex[40000];
                vertexbuffer = new VertexBuffer[QuadCountArray * QuadCountArray];      
                showTreePositions = new bool[QuadCountArray * QuadCountArray];

                for (int b = 0; b < QuadCountArray; b++)
                {
                    treeQuads[b] = new TreeQuad[QuadCountArray];
                    
                    for (int a = 0; a < QuadCountArray; a++)
                    {
                        treeQuads[b][a] = new TreeQuad();
                        vertexbuffer[a + b * QuadCountArray] = new VertexBuffer(device, 40000 * 32, BufferUsage.WriteOnly);
                        showTreePositions[a + b * QuadCountArray] = false;
                    }
                }
                DummyQuad = new TreeQuad();
                DummyQuad.dummy = true;

                // allocate space for the tree info
                TreeInfo = new uint[DataQuadCount][];
                for (int d = 0; d < DataQuadCount; d++)
                {
                    TreeInfo[d] = new uint[160000];
                }
                memoryAllocated = true;
            }

            // Every field starts at 999 so unused triples read as empty in GetDataQuadIndex.
            TreeInfoIndex = new int[DataQuadCount * 3];
            for (int c = 0; c < DataQuadCount * 3; c++)
            {
                TreeInfoIndex[c] = 999;
            }
            CurrentTreeInfoIndexPointer = 0;
            CurrentTreeInfoPointer = 0;

            // Ring slots forget which world quad they held, so Update loads everything again.
            ResetTreeQuadReadiness();
        }
        /// <summary>
        /// Zeroes the staging array and uploads it to every ring buffer, then hides all slots; it
        /// relies on Init having allocated both.
        /// </summary>
        public void ResetTreeVertexBuffers()
        {
            // ensure that the vertex data is all 0
            for (int a = 0; a < 40000; a++)
            {
                newTreePositions[a] = new TreeVertex();
            }

            for (int y = 0; y < QuadCountArray; y++)
            {
                for (int x = 0; x < QuadCountArray; x++)
                {
                    vertexbuffer[x + y * QuadCountArray].SetData(newTreePositions);
                    showTreePositions[x + y * QuadCountArray] = false;
                }
            }
        }
        /// <summary>
        /// Calls Reset on each ring TreeQuad and hides its slot; Init calls it after clearing the
        /// index table.
        /// </summary>
        private void ResetTreeQuadReadiness()
        {
            for (int y = 0; y < QuadCountArray; y++)
            {
                for (int x = 0; x < QuadCountArray; x++)
                {
                    treeQuads[y][x].Reset();
                    showTreePositions[x + y * QuadCountArray] = false;
                }
            }
        }
        /// <summary>
        /// Linear search over the triples that stops at the first match, so a data quad registered
        /// twice resolves to its earlier slot. Returns the TreeInfo slot or 999; DecodeQuad and
        /// CheckForTreeCollision test for 999 before indexing TreeInfo.
        /// </summary>
        private int GetDataQuadIndex(int x, int y)
        {
            int result = 999;
            for (int a = 0; a < TreeInfoIndex.Length && result == 999; a += 3)
            {
                if (TreeInfoIndex[a] == x && TreeInfoIndex[a + 1] == y)
                {
                    result = TreeInfoIndex[a + 2];
                }
            }
            return result;
        }
        /// <summary>
        /// Maps global quad coordinates to their ring slot by modulo; for example (5, 30) gives
        /// treeQuads[2][1], and coordinates outside 0 to 31 give DummyQuad. Several global quads
        /// share one slot, so callers ask the slot whether it holds the wanted position.
        /// </summary>
        private TreeQuad GetTreeQuad(int globalX, int globalY)
        {
            if (globalX < 0 || globalX > QuadCountGlobal - 1)
            {
                return DummyQuad;
            }
            if (globalY < 0 || globalY > QuadCountGlobal - 1)
            {
                return DummyQuad;
            }
            int xA = globalX % QuadCountArray;
            int yA = globalY % QuadCountArray;
            return treeQuads[yA][xA];
        }
        /// <summary>
        /// Flat slot index matching vertexbuffer and showTreePositions; for example (5, 30) gives 1
        /// + 2 * 4 = 9. It has no range check, so it is only called with coordinates that
        /// GetTreeQuad did not turn into DummyQuad.
        /// </summary>
        private int GetTreeQuadIndex(int globalX, int globalY)
        {
            int xA = globalX % QuadCountArray;
            int yA = globalY % QuadCountArray;
            return xA + (yA * QuadCountArray);
        }
        /// <summary>
        /// Builds one data quad from a source image and the terrain. For each of the 2x2 world
        /// quads it reads a 200x200 image block, samples terrain height and normal at each texel's
        /// jittered ground position, and packs them with a size class into one uint. The image must
        /// be at least 400x400 texels, and the data goes into the next free slot.
        /// </summary>
        public void CreateCompressedData(ref Texture2D image, int DataQuadX, int DataQuadY, ref Terrain terrain)
        {
            // Seeded from the clock, so jitter offsets differ between calls and runs.
            Random rn = new Random();

            int p = 0;

            // Registers the triple before filling; the slot it names is CurrentTreeInfoPointer,
            // claimed at the end.
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = DataQuadX;
            CurrentTreeInfoIndexPointer++;
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = DataQuadY;
            CurrentTreeInfoIndexPointer++;
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = CurrentTreeInfoPointer;
            CurrentTreeInfoIndexPointer++;

            // p keeps counting across blocks, so block (x, y) starts at (x + y * 2) * 40000, the
            // offset DecodeQuad and CheckForTreeCollision read from.
            for (int y = 0; y < 2; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    // use an offset to take care of the x and y component of the globalpos
                    int offset_y = y * (QuadWidth);
                    int offset_x = x * (QuadWidth);

                    // x and y in global units
                    int globalX = ((DataQuadX * 2) + x) * 200;
                    // The 200 here equals QuadWidth, so world quad wqX starts at entry wqX * 200
                    // in the global entry grid.
                    int globalY = ((DataQuadY * 2) + y) * 200;

                    // get the color information from the source image
                    Color[] source = new Color[QuadWidth * QuadWidth];
                    // Copies the block's texels row by row, so texel (rX, rY) sits at rX + rY *
                    // QuadWidth, the same position that p reaches within the block.
                    image.GetData(0, new Rectangle(offset_x, offset_y, QuadWidth, QuadWidth), source, 0, QuadWidth * QuadWidth);

                    int[] normalStats = new int[20];

                    for (int rY = 0; rY < QuadWidth; rY++)
                    {
                        for (int rX = 0; rX < QuadWidth; rX++)
                        {
                            // calc the source index from rX and rY
                            int sourceIndex = rX + (rY * QuadWidth);

                            // normalize the grid posX and posZ
                            float gridX = globalX + rX;
                            // Entries become world units at 1.28 each; for example world quad 2
                            // with rX = 10 gives 410 * 1.28 = 524.8.
                            gridX *= 1.28f;
                            float gridY = globalY + rY;
                            gridY *= 1.28f;
                            // 8192 is 32 * 256, matching the (wqY - 32) offset in DecodeQuad; for
                            // example wqY = 30 with rY = 0 gives 6000 * 1.28 - 8192 = -512.
                            gridY -= 8192f;

                            // Jitter classes are 0 to 15 after rounding, so each fits 4 bits; the
                            // same classes are added, times 0.06, to both sample coordinates below
                            // and packed so DecodeQuad can add them again.
                            uint randomValZ = Convert.ToUInt32(Convert.ToSingle(rn.NextDouble() * 15));
                            uint randomValW = Convert.ToUInt32(Convert.ToSingle(rn.NextDouble() * 15));

                            // Height is kept in twentieths and must round to a non-negative value,
                            // since Convert.ToUInt32 throws OverflowException on negatives. Only
                            // its low 12 bits are kept below, so heights from 0 to 204.75 survive
                            // the round trip.
                            float Height = terrain.GetHeight(gridX + (Convert.ToSingle(randomValZ) * 0.06f), gridY + (Convert.ToSingle(randomValW) * 0.06f)) * 20f;
                            Vector3 Normal = terrain.GetNormal(gridX + (Convert.ToSingle(randomValZ) * 0.06f), gridY + (Convert.ToSingle(randomValW) * 0.06f));

                            // X and Z are clamped to [-0.8, 0.7] so that N * 10 + 8 lands in 0 to
                            // 15: -0.8 gives 0 and 0.7 gives 15.
                            if (Normal.X > 0.7f)
                            {
                                Normal.X = 0.7f;
                            }
                            if (Normal.X < -0.8f)
                            {
                                Normal.X = -0.8f;
                            }
                            if (Normal.Z > 0.7f)
                            {
                                Normal.Z = 0.7f;
                            }
                            if (Normal.Z < -0.8f)
                            {
                                Normal.Z = -0.8f;
                            }
                            // create the new value with:
                            //  * Z:    offset, 4 bits = (0 - 15)
                            //  * W:    offset, 4 bits = (0 - 15)
                            //  * size: selector, 4 bits = (0 - 15)
                            //  * NX:   normal * 10 + 8, 4 bits = (0 - 15)
                            //  * NZ:   normal * 10 + 8, 4 bits = (0 - 15)
                            //  * H:    Height * 20, 12 bits = (0 - 4095)
                            uint newValue = 0;
                            // The shifts leave Z in bits 28-31, W in 24-27, size in 20-23, NX in
                            // 16-19, NZ in 12-15 and height in 0-11; DecodeQuad and
                            // CheckForTreeCollision extract the fields with the matching shifts.
                            newValue |= randomValZ;
                            newValue <<= 4;
                            newValue |= randomValW;
                            newValue <<= 4;

                            // tree size
                            uint size = 0;
                            // Each later test overwrites the earlier one, so the highest threshold
                            // passed wins: G = 130 passes 50, 100 and 120 and yields 13, while G
                            // <= 50 yields 0, an entry with no tree.
                            if (source[sourceIndex].G > 50)
                            {
                                size = 8;
                            }
                            if (source[sourceIndex].G > 100)
                            {
                                size = 11;
                            }
                            if (source[sourceIndex].G > 120)
                            {
                                size = 13;
                            }
                            if (source[sourceIndex].G > 150)
                            {
                                size = 15;
                            }
                            newValue |= size;
                            if (size > 0)
                            {
                                TreeCount++;
                            }
                            newValue <<= 4;

                            
                            // Convert.ToUInt32 rounds to nearest, so X = 0.34 gives 11.4 and is
                            // stored as 11; normalStats counts each class shifted by 2.
                            uint nX = Convert.ToUInt32((Normal.X * 10f) + 8f);
                            normalStats[nX + 2]++;
                            newValue |= nX;
                            newValue <<= 4;

                            uint nZ = Convert.ToUInt32((Normal.Z * 10f) + 8f);
                            newValue |= nZ;
                            newValue <<= 12;

                            // Example: a height of 12.37 becomes 247.4 after the * 20, is stored
                            // as 247 and decodes as 12.35.
                            uint tmpHeight = Convert.ToUInt32(Height);
                            tmpHeight &= 4095;
                            newValue |= tmpHeight;

                            // p ends at 160000, the full length of the slot.
                            TreeInfo[CurrentTreeInfoPointer][p] = newValue;
                            p++;
                        }
                    }
                }
            }
            // Claims the slot after filling it, matching the triple registered at the start.
            CurrentTreeInfoPointer++;
        }
        /// <summary>
        /// Decodes the packed entry at TreeIndex within world quad (wqX, wqY) the same way
        /// DecodeQuad does, and reports a hit when camPosition lies close to that tree. Entries
        /// with size 0, unregistered data quads and TreeIndex above 39999 give false.
        /// </summary>
        public bool CheckForTreeCollision(Vector3 camPosition, int wqX, int wqY, int TreeIndex)
        {
            bool result = false;
            // Data quad holding this world quad; the block inside it is chosen by the remainders
            // below.
            int globalQuadX = (wqX / 2);
            int globalQuadY = (wqY / 2);
            int indexInDataQuad = GetDataQuadIndex(globalQuadX, globalQuadY);
            if (TreeIndex <= (QuadWidth * QuadWidth) - 1 && indexInDataQuad != 999)
            {
                int tmp1 = wqX % 2;
                int tmp2 = wqY % 2;
                int newIndex = (tmp1 + (tmp2 * 2)) * (QuadWidth * QuadWidth);
                int offsetX = wqX * QuadWidth;
                // Same entry-grid offsets as DecodeQuad, before the 1.28 scale; Y is shifted by 32
                // quads.
                int offsetY = (wqY - 32) * QuadWidth;
                uint tmp = 0;
                uint newValue = 0;

                int tmpX, tmpY;
                float normZ, normW;

                // Block start plus TreeIndex; for example wqX = 5, wqY = 30 gives remainders (1,
                // 0) and a block starting at 40000.
                newValue = TreeInfo[indexInDataQuad][newIndex + TreeIndex];
                tmp = newValue;
                tmp >>= 20;
                tmp &= 15;
                float size = (float)tmp;
                // Size 0 marks an empty entry, so no tree can be hit there.
                if (size > 0)
                {
                    size /= 15;
                    Vector3 Pos;
                    Pos = new Vector3();
                    tmp = newValue;
                    tmp >>= 28;
                    tmp &= 15;
                    tmpX = offsetX + (TreeIndex % QuadWidth);
                    Pos.X = tmpX;
                    normZ = (float)tmp;
                    normZ *= 0.06f;
                    Pos.X += normZ;
                    Pos.X *= 1.28f;

                    tmp = newValue;
                    tmp >>= 24;
                    tmp &= 15;
                    tmpY = offsetY + (TreeIndex / QuadWidth);
                    Pos.Z = tmpY;
                    normW = (float)tmp;
                    normW *= 0.06f;
                    Pos.Z += normW;
                    Pos.Z *= 1.28f;

                    tmp = newValue;
                    tmp &= 4095;
                    Pos.Y = (float)tmp;
                    Pos.Y /= 20f;
                    // Pos2 keeps the ground position, while Pos is then raised by the same 0.7 *
                    // size that DecodeQuad adds to drawn vertices.
                    Vector3 Pos2 = Pos;
                    Pos.Y += 0.7f * size;
                    Vector3 distance = Pos - camPosition;

                    // Two spheres are tested: radius 0.5 around the raised point and 0.7 around
                    // the ground point, and either one sets the result.
                    if (distance.Length() > -0.5f && distance.Length() < 0.5f)
                    {
                        result = true;
                    }
                    distance = Pos2 - camPosition;
                    if (distance.Length() > -0.7f && distance.Length() < 0.7f)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs once per frame. It finds the camera's global quad, keeps the priority queue filled
        /// with unready quads near it, advances the queue head by one loading state, checks the
        /// aircraft for a tree hit and recomputes which slots are drawn. Only one DecodeQuad call
        /// of 10000 entries happens per call, so a quad needs one call to start and four more to
        /// load.
        /// </summary>
        public void Update(ref CameraObject cam, Vector3 aircraftPosition)
        {
            TreeCollision = false;

            //////////////////////////////////
            // calc the quad index for the camera position: 
            //////////////////////////////////
            xQuadGlobal = Convert.ToInt32(cam.cameraPosition.X) / QuadWidthDisplay;
            // Quad = X / 256, and Y adds 31 to Z / 256, with integer division toward zero. For
            // example a camera at X = 600, Z = -300 gives quad (2, 30), whose decoded trees span X
            // 512 to 768 and Z -512 to -256.
            yQuadGlobal = 31 + Convert.ToInt32(cam.cameraPosition.Z) / QuadWidthDisplay;
            bool quadAtCameraIsReady = GetTreeQuad(xQuadGlobal, yQuadGlobal).IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal);

            //////////////////////////////////
            // store all non ready quads in a prio list if the cam position changes:
            //////////////////////////////////
            if(!quadAtCameraIsReady)
            {
                // check whether we have already created a prio entry at this position:
                bool camQuadInPrioList = false;
                // The queue is rebuilt only when its head is not already the camera quad, so a
                // load already running for it is not restarted every frame.
                if (treeQuadPrioQueue.Count > 0)
                {
                    // first entry is the quad where the camera is at the moment!!
                    if (treeQuadPrioQueue[0].X == xQuadGlobal && treeQuadPrioQueue[0].Y == yQuadGlobal)
                    {
                        camQuadInPrioList = true;
                    }
                }

                if (!camQuadInPrioList)
                {
                    // Discards all earlier entries; the camera quad goes first, then each unready
                    // neighbour of the 3x3 block, starting at the right and going round.
                    treeQuadPrioQueue = new List<Point>();
                    //////////////////////////////////
                    // put the quad at the camera position in the prio queue: 
                    //////////////////////////////////
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal));

                    //////////////////////////////////
                    // put the quads around the camera position in the prioqueue:
                    //////////////////////////////////
                    if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal));
                    }
                    if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal + 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal + 1));
                    }
                    if (!GetTreeQuad(xQuadGlobal, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal + 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal + 1));
                    }
                    if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal + 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal + 1));
                    }
                    if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal));
                    }
                    if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal - 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal - 1));
                    }
                    if (!GetTreeQuad(xQuadGlobal, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal - 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal - 1));
                    }
                    if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal - 1))
                    {
                        treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal - 1));
                    }
                }
            }
            // Neighbours are appended here only while the camera quad is ready, and the
            // IsInPrioList tests keep each global position in the queue at most once.
            if(quadAtCameraIsReady) // otherwise this lags badly because when asking for other quads, the prio is changed
            {
                ////////////////////////////////////////////////////////////////
                // decide if the terrain quads around the quad whose index has just been changed are ready. if not then add them to the prio_list.
                ////////////////////////////////////////////////////////////////
                if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal) && !IsInPrioList(xQuadGlobal + 1, yQuadGlobal))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal));
                }
                if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal + 1) && !IsInPrioList(xQuadGlobal + 1, yQuadGlobal + 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal + 1));
                }
                if (!GetTreeQuad(xQuadGlobal, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal + 1) && !IsInPrioList(xQuadGlobal, yQuadGlobal + 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal + 1));
                }
                if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal + 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal + 1) && !IsInPrioList(xQuadGlobal - 1, yQuadGlobal + 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal + 1));
                }
                if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal) && !IsInPrioList(xQuadGlobal - 1, yQuadGlobal))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal));
                }
                if (!GetTreeQuad(xQuadGlobal - 1, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal - 1) && !IsInPrioList(xQuadGlobal - 1, yQuadGlobal - 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal - 1));
                }
                if (!GetTreeQuad(xQuadGlobal, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal - 1) && !IsInPrioList(xQuadGlobal, yQuadGlobal - 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal - 1));
                }
                if (!GetTreeQuad(xQuadGlobal + 1, yQuadGlobal - 1).IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal - 1) && !IsInPrioList(xQuadGlobal + 1, yQuadGlobal - 1))
                {
                    treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal - 1));
                }

                ////////////////////////////////////////////////////////////////
                // decide if the terrain quads outside the quad whose index has just been changed are ready. if not then add them to the prio queue
                ////////////////////////////////////////////////////////////////

                // neighbouring quads ready?
                TreeQuad fromquad = GetTreeQuad(xQuadGlobal, yQuadGlobal);
                // fromquad is the ready camera slot; SetPosition gives it the camera position, and
                // its right, left, down and up flags then choose which row or column two quads
                // away is queued.
                TreeQuad toQuad = null;
                fromquad.SetPosition(cam.cameraPosition.X, cam.cameraPosition.Z);

                // Same quad mapping as for the camera, applied to the aircraft position.
                planeXQuadGlobal = Convert.ToInt32(aircraftPosition.X) / QuadWidthDisplay;
                planeYQuadGlobal = 31 + Convert.ToInt32(aircraftPosition.Z) / QuadWidthDisplay;
                TreeQuad planeQuad = GetTreeQuad(planeXQuadGlobal, planeYQuadGlobal);
                planeQuad.SetPosition(aircraftPosition.X, aircraftPosition.Z);
                // CheckForTreeCollision reads TreeInfo directly rather than the vertex buffers.
                TreeCollision = CheckForTreeCollision(aircraftPosition, planeXQuadGlobal, planeYQuadGlobal, planeQuad.GetClosestTreeIndex(aircraftPosition.X, aircraftPosition.Z, planeXQuadGlobal, planeYQuadGlobal));
                // For the right flag, the three quads in column x + 2 (rows y - 1 to y + 1) are
                // queued unless already queued, dummy, ready there or loading there. Each queued
                // slot is set to notReady so that it is hidden and the queue head starts it from
                // the beginning.
                if (fromquad.right)
                {
                    if (!IsInPrioList(xQuadGlobal + 2, yQuadGlobal))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal + 2, yQuadGlobal);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal + 2, yQuadGlobal) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal + 2, yQuadGlobal))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal + 2, yQuadGlobal));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal + 2, yQuadGlobal - 1))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal + 2, yQuadGlobal - 1);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal + 2, yQuadGlobal - 1) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal + 2, yQuadGlobal - 1))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal + 2, yQuadGlobal - 1));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal + 2, yQuadGlobal + 1))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal + 2, yQuadGlobal + 1);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal + 2, yQuadGlobal + 1) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal + 2, yQuadGlobal + 1))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal + 2, yQuadGlobal + 1));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                }
                // Mirror of the right case for column x - 2, which maps to the same ring column as
                // x + 2.
                if (fromquad.left)
                {
                    if (!IsInPrioList(xQuadGlobal - 2, yQuadGlobal))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal - 2, yQuadGlobal);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal - 2, yQuadGlobal) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal - 2, yQuadGlobal))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal - 2, yQuadGlobal));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal - 2, yQuadGlobal - 1))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal - 2, yQuadGlobal - 1);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal - 2, yQuadGlobal - 1) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal - 2, yQuadGlobal - 1))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal - 2, yQuadGlobal - 1));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal - 2, yQuadGlobal + 1))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal - 2, yQuadGlobal + 1);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal - 2, yQuadGlobal + 1) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal - 2, yQuadGlobal + 1))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal - 2, yQuadGlobal + 1));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }

                }
                // Row y + 2, columns x - 1 to x + 1.
                if (fromquad.down)
                {
                    if (!IsInPrioList(xQuadGlobal, yQuadGlobal + 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal, yQuadGlobal + 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal + 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal, yQuadGlobal + 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal + 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal - 1, yQuadGlobal + 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal - 1, yQuadGlobal + 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal + 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal - 1, yQuadGlobal + 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal + 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal + 1, yQuadGlobal + 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal + 1, yQuadGlobal + 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal + 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal + 1, yQuadGlobal + 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal + 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }

                }
                // Row y - 2, columns x - 1 to x + 1.
                if (fromquad.up)
                {
                    if (!IsInPrioList(xQuadGlobal, yQuadGlobal - 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal, yQuadGlobal - 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal, yQuadGlobal - 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal, yQuadGlobal - 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal, yQuadGlobal - 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal - 1, yQuadGlobal - 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal - 1, yQuadGlobal - 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal - 1, yQuadGlobal - 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal - 1, yQuadGlobal - 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal - 1, yQuadGlobal - 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                    if (!IsInPrioList(xQuadGlobal + 1, yQuadGlobal - 2))
                    {
                        toQuad = GetTreeQuad(xQuadGlobal + 1, yQuadGlobal - 2);
                        if (!toQuad.dummy && !toQuad.IsQuadReadyAtWorldQuadPos(xQuadGlobal + 1, yQuadGlobal - 2) && !toQuad.IsQuadAtThisPositionLoading(xQuadGlobal + 1, yQuadGlobal - 2))
                        {
                            treeQuadPrioQueue.Add(new Point(xQuadGlobal + 1, yQuadGlobal - 2));
                            toQuad.status = TreeQuadStatus.notReady;
                        }
                    }
                }
            }

            ////////////////////////////////////////////////////////////////
            // work the prio-queue down:
            ////////////////////////////////////////////////////////////////
            if (treeQuadPrioQueue.Count > 0)
            {
                // get the quad with the highest prio:
                TreeQuad terrqu = GetTreeQuad(treeQuadPrioQueue[0].X, treeQuadPrioQueue[0].Y);

                // check if this quad is a dummy: if it is, remove this one from the list:
                if (terrqu.dummy)
                {
                    // Dummy entries, from positions off the 32x32 grid, are dropped together with
                    // any run of dummies right behind them; no loading happens in this call.
                    treeQuadPrioQueue.RemoveAt(0);

                    // continue__________
                    bool continue_ = true;
                    while (continue_)
                    {
                        if (treeQuadPrioQueue.Count > 0)
                        {
                            if (GetTreeQuad(treeQuadPrioQueue[0].X, treeQuadPrioQueue[0].Y).dummy)
                            {
                                treeQuadPrioQueue.RemoveAt(0);
                            }
                            else
                            {
                                continue_ = false;
                            }
                        }
                        else
                        {
                            continue_ = false;
                        }
                    }
                    //___________________
                }
                else
                {
                    // decide from status of this terrain whether to work on it:
                    switch (terrqu.status)
                    {
                        // ready: acts only when the slot now stands for a different global
                        // position, retargeting it and restarting at loadingT0.
                        case TreeQuadStatus.ready:  // ..............................................................ready
                            if (terrqu.WorldQuadX != treeQuadPrioQueue[0].X || terrqu.WorldQuadY != treeQuadPrioQueue[0].Y)
                            {
                                // this quad has to be loaded fully nonetheless, because it has changed its position:
                                terrqu.status = TreeQuadStatus.loadingT0;
                                terrqu.WorldQuadX = treeQuadPrioQueue[0].X;
                                terrqu.WorldQuadY = treeQuadPrioQueue[0].Y;
                                // calc the center position of the quad:
                                terrqu.CalcQuadCenter();
                            }
                            break;
                        // notReady: binds the slot to the head position and computes its center
                        // before the first decode step.
                        case TreeQuadStatus.notReady: // ..............................................................notready
                            terrqu.status = TreeQuadStatus.loadingT0;
                            terrqu.WorldQuadX = treeQuadPrioQueue[0].X;
                            terrqu.WorldQuadY = treeQuadPrioQueue[0].Y;
                            // calc the center position of the quad:
                            terrqu.CalcQuadCenter();
                            break;
                        // loadingP0 goes straight to the first tree step.
                        case TreeQuadStatus.loadingP0: // ..............................................................loadingP0
                            terrqu.status = TreeQuadStatus.loadingT0;
                            break;
                        // Each loadingT step decodes and uploads one quarter, entries step * 10000
                        // to step * 10000 + 9999, and then moves to the next state.
                        case TreeQuadStatus.loadingT0: // ..............................................................loadingT0
                            DecodeQuad(terrqu.WorldQuadX, terrqu.WorldQuadY, 0);
                            terrqu.status = TreeQuadStatus.loadingT1;
                            break;
                        case TreeQuadStatus.loadingT1:
                            DecodeQuad(terrqu.WorldQuadX, terrqu.WorldQuadY, 1);
                            terrqu.status = TreeQuadStatus.loadingT2;
                            break;
                        case TreeQuadStatus.loadingT2:
                            DecodeQuad(terrqu.WorldQuadX, terrqu.WorldQuadY, 2);
                            terrqu.status = TreeQuadStatus.loadingT3;
                            break;
                        // The last quarter completes the quad, which then leaves the queue; the
                        // next entry starts on the following call.
                        case TreeQuadStatus.loadingT3:
                            DecodeQuad(terrqu.WorldQuadX, terrqu.WorldQuadY, 3);
                            // remove from the prioqueue:
                            terrqu.status = TreeQuadStatus.ready;
                            treeQuadPrioQueue.RemoveAt(0);
                            break;
                        // fadeIn is switched to ready without leaving the queue.
                        case TreeQuadStatus.fadeIn:
                            terrqu.status = TreeQuadStatus.ready;
                            break;
                    }
                }
            }
            // Runs on every call, including those that only dropped dummy entries, so a slot that
            // became ready is shown at once.
            SetVisibleQuadsAround(xQuadGlobal, yQuadGlobal, ref cam);
        }
        /// <summary>
        /// Linear search of the queue for a global position; it stops at the first match.
        /// </summary>
        public bool IsInPrioList(int xQuadGlobal, int yQuadGlobal)
        {
            bool result = false;
            for (int a = 0; a < treeQuadPrioQueue.Count && result == false; a++)
            {
                if (treeQuadPrioQueue[a].X == xQuadGlobal && treeQuadPrioQueue[a].Y == yQuadGlobal)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Clears all 16 draw flags, then flags each slot of the 3x3 block around (wqX, wqY) that
        /// is not dummy, is ready and passes the slot's camera visibility test, counting them in
        /// visibleQuadCount. Three consecutive coordinates per axis map to three different ring
        /// slots out of four, so the nine positions never share a flag.
        /// </summary>
        public void SetVisibleQuadsAround(int wqX, int wqY, ref CameraObject cam)
        {
            // set all values to false
            visibleQuadCount = 0;
            for (int a = 0; a < 16; a++)
            {
                showTreePositions[a] = false;
            }

            // offset to the origin 
            TreeQuad tr = GetTreeQuad(wqX, wqY);
            // Dummy is tested first, so GetTreeQuadIndex only sees coordinates within 0 to 31.
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX, wqY)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX + 1, wqY);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX + 1, wqY)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX + 1, wqY + 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX + 1, wqY + 1)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX, wqY + 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX, wqY + 1)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX - 1, wqY + 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX - 1, wqY + 1)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX - 1, wqY);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX - 1, wqY)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX - 1, wqY - 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX - 1, wqY - 1)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX, wqY - 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX, wqY - 1)] = true;
                visibleQuadCount++;
            }

            tr = GetTreeQuad(wqX + 1, wqY - 1);
            if (!tr.dummy && tr.status == TreeQuadStatus.ready && tr.IsQuadVisible(ref cam))
            {
                showTreePositions[GetTreeQuadIndex(wqX + 1, wqY - 1)] = true;
                visibleQuadCount++;
            }
        }
        /// <summary>
        /// Decodes quarter step (0 to 3) of world quad (wqX, wqY) from its data quad into the
        /// shared staging array and uploads that quarter to the quad's ring buffer. If the data
        /// quad is not registered, nothing is written or uploaded and the buffer keeps its earlier
        /// content.
        /// </summary>
        public void DecodeQuad(int wqX, int wqY, int step)
        {
            // WorldQuadPosition of a compressed quad:
            int globalQuadX = (wqX / 2);
            // Data quad coordinates; for example wqX = 5, wqY = 30 gives data quad (2, 15) and the
            // block at remainders (1, 0).
            int globalQuadY = (wqY / 2);

            // which part of the compressed quad to decode:
            int tmp1 = wqX % 2;
            int tmp2 = wqY % 2;

            int indexInDataQuad = GetDataQuadIndex(globalQuadX, globalQuadY);

            if (indexInDataQuad != 999)
            {
                // calculate the index for the WorldQuad in the Array
                int tmp3 = wqX % QuadCountArray;
                int tmp4 = wqY % QuadCountArray;
                // Ring slot index, the same as GetTreeQuadIndex.
                int QuadIndex = tmp3 + (tmp4 * QuadCountArray);

                // coordinate offset
                int offsetX = wqX * QuadWidth;
                // World offset in entries, before the 1.28 scale; the Y offset is shifted by 32
                // quads to match the 8192 subtraction in CreateCompressedData. newIndex is the
                // block start inside the slot, (tmp1 + tmp2 * 2) * 40000.
                int offsetY = (wqY - 32) * QuadWidth;

                // array index offset
                int newIndex = ((tmp1 + (tmp2 * 2)) * (QuadWidth * QuadWidth));
                uint tmp = 0;
                uint newValue = 0;

                int tmpX, tmpY;
                float normZ, normW;

                // Entry a runs over this quarter; for example step 2 covers entries 20000 to
                // 29999, rows 100 to 149 of the block.
                for (int a = (step * 10000); a < ((step + 1) * 10000); a++)
                {
                    newValue = TreeInfo[indexInDataQuad][newIndex + a];

                    // Normal classes are stored as the raw 0 to 15 values, not converted back to
                    // -0.8 to 0.7, and Y is fixed at 7.
                    tmp = newValue;
                    tmp >>= 12;
                    tmp &= 15;
                    newTreePositions[a].Normal.Z = (float)tmp;
                    tmp = newValue;
                    tmp >>= 16;
                    tmp &= 15;
                    newTreePositions[a].Normal.X = (float)tmp;
                    newTreePositions[a].Normal.Y = 7f; // always use 7

                    tmp = newValue;
                    tmp >>= 20;
                    tmp &= 15;
                    // Size class 0 to 15 becomes 0 to 1; for example 13 gives about 0.867.
                    newTreePositions[a].size = (float)tmp;
                    newTreePositions[a].size /= 15f; // normalize to 15

                    tmp = newValue;
                    tmp >>= 28;
                    tmp &= 15;
                    // Example: wqX = 2, a = 10 and a jitter class of 5 give (400 + 10 + 0.3) *
                    // 1.28 = 525.184.
                    tmpX = offsetX + (a % QuadWidth);
                    newTreePositions[a].Position.X = tmpX;
                    normZ = (float)tmp; // [0 - 15]
                    normZ *= 0.06f; // [0 - 0.9]
                    newTreePositions[a].Position.X += normZ; // [X - X+0.9]
                    newTreePositions[a].Position.X *= 1.28f;

                    tmp = newValue;
                    tmp >>= 24;
                    tmp &= 15;
                    // Row a / 200 gives Z; for example wqY = 30, a = 201 and jitter 0 give (-400 +
                    // 1) * 1.28 = -510.72.
                    tmpY = offsetY + (a / QuadWidth);
                    newTreePositions[a].Position.Z = tmpY;
                    normW = (float)tmp; // [0 - 15]
                    normW *= 0.06f; // [0 - 0.9]
                    newTreePositions[a].Position.Z += normW; // [Z - Z+0.9]
                    newTreePositions[a].Position.Z *= 1.28f;

                    // Height is turned back into units from twentieths and then raised by 0.7 *
                    // size, so a size 15 tree stored at 247 sits at 12.35 + 0.7 = 13.05.
                    tmp = newValue;
                    tmp &= 4095;
                    newTreePositions[a].Position.Y = (float)tmp;
                    newTreePositions[a].Position.Y /= 20f;
                    newTreePositions[a].Position.Y += 0.7f * newTreePositions[a].size;
                }
                // Uploads only this quarter: byte offset step * 10000 * 32 in the buffer, 10000
                // vertices from the same start index of the staging array, with the 32-byte stride
                // Draw also uses.
                vertexbuffer[QuadIndex].SetData(step * 10000 * 32, newTreePositions, step * 10000, 10000, 32);
            }
        }
        public void InitializeTrees(int MapX, int MapY, int index)
        {
        }
        public void ConvertImage(ref Texture2D image, ref Texture2D data)
        {
        }
        public void SaveTreeData()
        {
        }

        /// <summary>
        /// Writes the given data quads to filename + ".IHD" as a count, then for each quad its x,
        /// its y and its 160000 entries, using BinaryWriter's little-endian order. dataQuads holds
        /// dataQuadCount x, y pairs, and each pair must be registered, since GetDataQuadIndex
        /// otherwise returns 999 and TreeInfo[999] throws IndexOutOfRangeException.
        /// </summary>
        public void SaveTreeData_File(string filename, int dataQuadCount, int[] dataQuads)
        {
            System.IO.FileStream fs = null;
            System.IO.BinaryWriter bw = null;
            fs = System.IO.File.Create(filename + ".IHD");
            bw = new System.IO.BinaryWriter(fs);

            // Layout read back by LoadTreeData_File: a 4-byte count, then 640008 bytes per quad.
            bw.Write(dataQuadCount);

            for (int a = 0; a < dataQuadCount; a++)
            {
                // write the quad index:
                int x = dataQuads[a * 2];
                int y = dataQuads[(a * 2) + 1];
                bw.Write(x);
                bw.Write(y);

                int index = GetDataQuadIndex(x, y);

                // write the data as bytes:
                for (int b = 0; b < 160000; b++)
                {
                    bw.Write(TreeInfo[index][b]);
                }
            }
            fs.Close();
        }
        /// <summary>
        /// Reads a file in the SaveTreeData_File layout from the TerrainData folder under the title
        /// location and registers each quad in the next free slot, as CreateCompressedData does.
        /// buffer is replaced by each quad's 640000 bytes, so afterwards the caller holds the last
        /// quad's bytes; bufferT must hold at least 4 bytes and serves as scratch per entry. More
        /// than DataQuadCount registrations since Init throw IndexOutOfRangeException.
        /// </summary>
        public void LoadTreeData_File(string filename, ref byte[] buffer, ref byte[] bufferT)
        {
            string name = System.IO.Path.Combine(StorageContainer.TitleLocation, "TerrainData", filename);

            System.IO.FileStream fsLand = System.IO.File.Open(name, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader brLand = new System.IO.BinaryReader(fsLand);
            int counter;

            int quadCount = brLand.ReadInt32();

            for (int a = 0; a < quadCount; a++)
            {
                int x = brLand.ReadInt32();
                int y = brLand.ReadInt32();

                counter = 0;
                buffer = brLand.ReadBytes(160000 * 4);
                TreeInfoIndex[CurrentTreeInfoIndexPointer] = x;
                CurrentTreeInfoIndexPointer++;
                TreeInfoIndex[CurrentTreeInfoIndexPointer] = y;
                CurrentTreeInfoIndexPointer++;
                TreeInfoIndex[CurrentTreeInfoIndexPointer] = CurrentTreeInfoPointer;
                CurrentTreeInfoIndexPointer++;

                for (int c = 0; c < 160000; c++)
                {
                    // Each entry is rebuilt from the 4 bytes at counter, which then advances by 4.
                    ConvertBytes(ref buffer, counter, ref bufferT);
                    TreeInfo[CurrentTreeInfoPointer][c] = BitConverter.ToUInt32(bufferT, 0);
                    counter += 4;
                }

                CurrentTreeInfoPointer++;
            }

            fsLand.Close();
        }
        /// <summary>
        /// Copies four bytes into target so that BitConverter.ToUInt32 reads the little-endian
        /// value the file holds: unchanged on a little-endian machine, reversed on a big-endian
        /// one. For example file bytes 01 02 03 04 give 0x04030201 either way.
        /// </summary>
        private void ConvertBytes(ref byte[] source, int startIndex, ref byte[] target)
        {
            if (BitConverter.IsLittleEndian)
            {
                target[0] = source[startIndex + 0];
                target[1] = source[startIndex + 1];
                target[2] = source[startIndex + 2];
                target[3] = source[startIndex + 3];
            }
            else
            {
                target[3] = source[startIndex + 0];
                target[2] = source[startIndex + 1];
                target[1] = source[startIndex + 2];
                target[0] = source[startIndex + 3];
            }
        }
        /// <summary>
        /// Copies 160000 uints from a texture into the next free slot and registers it under a
        /// fixed data quad; the texture must hold 160000 texels of a 32-bit format for GetData to
        /// fill the array.
        /// </summary>
        public void LoadTreeData(ref Texture2D data)
        {
            // Data quad (10, 8) covers world quads x 20 to 21 and y 16 to 17.
            int x = 10;
            int y = 8;

            uint[] source = new uint[40000 * 4];
            data.GetData(source);
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = x;
            CurrentTreeInfoIndexPointer++;
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = y;
            CurrentTreeInfoIndexPointer++;
            TreeInfoIndex[CurrentTreeInfoIndexPointer] = CurrentTreeInfoPointer;
            CurrentTreeInfoIndexPointer++;

            source.CopyTo(TreeInfo[CurrentTreeInfoPointer], 0);

            CurrentTreeInfoPointer++;
        }

        /// <summary>
        /// Sets the shared effect parameters once, then for each flagged ring slot binds its vertex
        /// buffer and draws all 40000 points as sprites, one pass at a time. Entries without a tree
        /// are still submitted and carry size 0.
        /// </summary>
        public void Draw(CameraObject camera, Vector3 sunPosition, bool ShadowOnly)
        {
            Vector3 camPos = camera.cameraPosition;
            
            // do the camera position shader
            double d = 0;

            // Only from inside the aircraft is the sprite rotation nonzero; it is the tilt of the
            // camera's right vector from the horizontal. For example a level right vector gives
            // acos(0) - pi / 2 = 0, and dot = 0.5 gives pi / 3 - pi / 2, about -0.524 rad.
            if (camera.insideAircraft)
            {
                //result = the cosinus angle = the angle between the right vector of the camera and the UnitY vector
                double result = Vector3.Dot(camera.cameraRight, Vector3.UnitY);

                result = Math.Acos(result);
                result -= (Math.PI / 2f);
                // With the camera upside down the angle is mirrored to pi - result, so a level
                // right vector gives pi.
                if (camera.cameraUp.Y < 0f)
                {
                    result = Math.PI - result;
                }
                d = result;
            }

            effect.CurrentTechnique = effect.Techniques["PointSprite"];

            effect.Parameters["CamPosition"].SetValue(new Vector4(camPos.X, camPos.Y, camPos.Z, 0f));
            effect.Parameters["DirectionalLight"].SetValue(new Vector4(sunPosition.X, sunPosition.Y, sunPosition.Z, 0f));
            effect.Parameters["MeshTexture"].SetValue(texture as Texture);
            // The world matrix is only a translation by position; the product with view and
            // projection goes to the shader.
            world = Matrix.CreateTranslation(position);
            effect.Parameters["ModelViewProj"].SetValue(world * camera.cameraViewMatrix * camera.cameraProjectionMatrix);
            effect.Parameters["Proj"].SetValue(camera.cameraProjectionMatrix);
            effect.Parameters["ViewportHeight"].SetValue(device.Viewport.Height);
            effect.Parameters["ViewportWidth"].SetValue(device.Viewport.Width);
            effect.Parameters["rotation"].SetValue(Convert.ToSingle(d));

            // for each visible tree quad:
            for (int i = 0; i < 16; i++)
            {
                if (showTreePositions[i])
                {

                    device.VertexDeclaration = vertexDecl;
                    // Stride 32 must match the vertex size used when uploading in DecodeQuad.
                    device.Vertices[0].SetSource(vertexbuffer[i], 0, 32);
                    

                    // Point sprite state is set for each drawn slot and turned off once after the
                    // loop, even when no slot was drawn.
                    device.RenderState.PointSpriteEnable = true;
                    device.RenderState.PointSizeMax = 1024;
                    effect.Begin();
                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        device.DrawPrimitives(PrimitiveType.PointList, 0, 40000);
                        pass.End();
                    }
                    effect.End();
                }
            }
            device.RenderState.PointSpriteEnable = false;

        }
        /// <summary>
        /// Assigns the given effect to every part of every mesh of model; it is static and uses no
        /// Trees state.
        /// </summary>
        public static void RemapModel(Model model, Effect effect)
        {
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
            }
        }
    }
}
