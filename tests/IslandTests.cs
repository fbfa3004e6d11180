/*
 * Checks the terrain cell record, the small island's heights and trees, and the shipped example
 * replay, reading each through the game's own loaders. The MapData test fills a cell, writes it
 * with GetBytes and reads it back with SetBytes. The other tests build a Game1, load island or
 * replay files by name and then query the loaded Terrain, Trees or Replay at known spots around
 * the runway. As members of the Console collection, these tests run one at a time with the other
 * classes in that collection.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace GalveTec.Tests
{
    /// <summary>
    /// The terrain record and the shipped island and replay data, read by the game's own loaders.
    /// </summary>
    [Collection("Console")]
    public class IslandTests
    {
        [Fact]
        public void MapDataReadsBackWhatGetBytesWrote()
        {
            MapData cell = new MapData();
            cell.levels = 3;
            cell.X = 10;
            cell.Y = 8;
            cell.cellCenterX = 5376f;
            cell.cellRadius = 362f;
            cell.vertices = new VertexData[10];
            for (int n = 0; n < 10; n++)
            {
                cell.vertices[n] = new VertexData();
                cell.vertices[n].x = n;
                cell.vertices[n].Tv = -n;
            }
            cell.indices = new int[24];
            cell.indices[23] = 9;
            cell.indicesSTART_BASE = new int[] { 0, 12, 18 };
            cell.indicesCOUNT_BASE = new int[] { 12, 6, 6 };
            cell.indicesSTART_BORDER = new int[4][][];
            cell.indicesCOUNT_BORDER = new int[4][][];
            for (int side = 0; side < 4; side++)
            {
                cell.indicesSTART_BORDER[side] = new int[][] { new int[3], new int[3], new int[] { 0, 0, side } };
                cell.indicesCOUNT_BORDER[side] = new int[][] { new int[] { side, 0, 0 }, new int[3], new int[3] };
            }

            // The size the comment gives for levels 3, 10 vertices and 24 indices.
            Assert.Equal(764, cell.GetNumberOfBytes());
            // The record starts 4 bytes into the array, and the array ends exactly where the
            // record ends. Both GetBytes and SetBytes must therefore honour a nonzero start and
            // stay within 764 bytes, and each returns the count it handled.
            byte[] bytes = new byte[4 + 764];
            Assert.Equal(764, cell.GetBytes(ref bytes, 4));

            MapData read = new MapData();
            Assert.Equal(764, read.SetBytes(ref bytes, 4));
            Assert.Equal(10, read.X);
            Assert.Equal(8, read.Y);
            Assert.Equal(5376f, read.cellCenterX);
            Assert.Equal(362f, read.cellRadius);
            Assert.Equal(9f, read.vertices[9].x);
            Assert.Equal(-9f, read.vertices[9].Tv);
            Assert.Equal(cell.indices, read.indices);
            Assert.Equal(cell.indicesCOUNT_BASE, read.indicesCOUNT_BASE);
            // The border arrays are jagged, so a value placed at the last side, last level and
            // last entry shows that every dimension came back in its place.
            Assert.Equal(3, read.indicesSTART_BORDER[3][2][2]);
            Assert.Equal(3, read.indicesCOUNT_BORDER[3][0][0]);
        }

        [Fact]
        public void SmallIslandHasTheAirportAtItsHeightAndSeaAround()
        {
            Terrain terrain = LoadSmallIsland();

            // rw33 start, on the airport at 25; 1.34 is where Game1 counts ground as water.
            Assert.Equal(25f, terrain.GetHeight(5443.122f, -3689.708f));
            // This point lies 943 units lower in X than the rw33 start and must read as water.
            Assert.True(terrain.GetHeight(4500f, -3700f) < 1.34f);
        }

        [Fact]
        public void TreeBesideTheRunwayIsHitAndTheRunwayIsClear()
        {
            Trees trees = LoadSmallIslandTrees();
            CameraObject camera = new CameraObject();

            // A tree stands 10 units down the runway from the rw15 start, 8 off the centre line.
            Vector3 atTree = new Vector3(5369.6f, 25.3f, -3776f);
            camera.cameraPosition = atTree;
            for (int frame = 0; frame < 8; frame++)
            {
                trees.Update(ref camera, atTree);
            }
            Assert.True(trees.TreeCollision);

            Vector3 onRunway = new Vector3(5375.43f, 25.3f, -3780.86f);
            // A single update at the runway point clears the flag, so TreeCollision follows the
            // latest update and does not latch.
            trees.Update(ref camera, onRunway);
            Assert.False(trees.TreeCollision);

            // The last 0.64 units of a quad round to data point 200: kept in the last column
            // and the last row of the 200 x 200 points.
            TreeQuad quad = new TreeQuad();
            Assert.Equal(199, quad.GetClosestTreeIndex(255.5f, -8192f, 0, 0));
            // Points are 1.28 units apart, so x 128 is 128 / 1.28 = point 100. y 255.5 above the
            // quad's -8192 origin falls in the last row, which gives the index row * 200 + column.
            Assert.Equal(199 * 200 + 100, quad.GetClosestTreeIndex(128f, 255.5f - 8192f, 0, 0));
        }

        [Fact]
        public void ExampleReplayIsATakeOffFromRunway15()
        {
            Replay replay = new Replay();
            replay.Init();
            // The file the load path opens for the example slot (slot maxFiles).
            FileStream stream = File.Open(Path.Combine(StorageContainer.TitleLocation, "Content", "PatternReplay.WHD"), FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(stream);
            Assert.True(replay.ReadReplayRegion(ref reader));
            stream.Close();

            AircraftObject plane = new AircraftObject();
            replay.SetPlaneForFrame(ref plane, 0);
            // Frame 0 is the rw15 ground start, the same scene position that PhysicsTests scales
            // by 10 into physics units.
            Assert.Equal(new Vector3(5369.48f, 25.136f, -3788.90f), plane.position);
            Assert.True(plane.groundContactFront);
            replay.SetPlaneForFrame(ref plane, replay.lastFrame);
            Assert.False(plane.groundContactLeft);
            Assert.True(plane.position.Y > 27f);
            // Forward is -X, so a positive Y after turning -X by the final orientation means the
            // nose points up.
            Assert.True(Vector3.Transform(-Vector3.UnitX, plane.orientation).Y > 0f);
        }

        static Terrain LoadSmallIsland()
        {
            Game1 game = new Game1();
            Terrain terrain = new Terrain();
            // The terrain file is read before the height file. The cell coordinates start at 0 and
            // are passed by ref into the height loader.
            game.BackgroundLoaderSetTerrainData_File(null, ref terrain, "MiniTAS129_Tex25_0.IHD");
            int cellX = 0;
            int cellY = 0;
            game.BackgroundLoaderSetHeightData_File(ref terrain, ref cellX, ref cellY, "MiniTASH_0.IHD");
            return terrain;
        }

        static Trees LoadSmallIslandTrees()
        {
            Game1 game = new Game1();
            Trees trees = new Trees();
            // The effect is assigned before Init, and the vertex buffers are reset before the tree
            // data is read using the two caller-owned byte buffers.
            trees.effect = game.Content.Load<Effect>("AircraftShader");
            trees.Init(null);
            trees.ResetTreeVertexBuffers();
            byte[] buffer = new byte[5 * 8 * 4 * 1000];
            byte[] bufferT = new byte[4];
            trees.LoadTreeData_File("Trees_Mini_Island3.IHD", ref buffer, ref bufferT);
            return trees;
        }
    }
}
