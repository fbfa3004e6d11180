using System;
using System.IO;
using GalveTec;

namespace MakeData
{
    /// <summary>
    /// The two islands in TerrainData: a 16 x 16 grid of 512-unit cells, one flat quad per cell
    /// whose corners take the heights of a 17 x 17 corner grid, and one quadtree leaf per cell
    /// with the same corners. The airport cell (10, 8) lies level at 25, the sea at -2.
    /// </summary>
    public static class IslandData
    {
        const float Sea = -2f;
        const float Airport = 25f;
        const float Valley = 15f;
        const float Hills = 80f;

        public static void Write(string folder)
        {
            float[,] small = Corners(false);
            WriteTerrain(folder, "MiniTAS129_Tex25_", small, 1);
            WriteHeights(folder, "MiniTASH_", small, 1);
            WriteTrees(Path.Combine(folder, "Trees_Mini_Island3"), true);

            float[,] large = Corners(true);
            WriteTerrain(folder, "TAS129_Tex25_", large, 5);
            WriteHeights(folder, "TASH_", large, 3);
            for (int i = 0; i < 8; i++)
            {
                WriteTrees(Path.Combine(folder, "Trees_" + i), i == 0);
            }
        }

        /// <summary>
        /// Corner heights [y, x]. The small island is the airport cell with the eight cells round
        /// it sloping to the sea. The large island spans corners 4..13 by 4..15 and holds a valley
        /// (floor 15, hills 80 either side) running north to south under the valley start positions.
        /// </summary>
        static float[,] Corners(bool large)
        {
            float[,] h = new float[17, 17];
            for (int j = 0; j <= 16; j++)
            {
                for (int i = 0; i <= 16; i++)
                {
                    h[j, i] = Sea;
                    if (large ? (i >= 4 && i <= 13 && j >= 4 && j <= 15) : (i >= 10 && i <= 11 && j >= 8 && j <= 9))
                    {
                        h[j, i] = Airport;
                    }
                    if (large && i >= 5 && i <= 9 && j >= 10 && j <= 15)
                    {
                        h[j, i] = (i == 5 || i == 9) ? Hills : Valley;
                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Writes the 256 cells in row order over count files, as Game1.BackgroundLoaderSetTerrainData
        /// does: cell count, configure flag (with the grid in the first file), then X, Y and the
        /// cell through TerrainCell.SetData.
        /// </summary>
        static void WriteTerrain(string folder, string name, float[,] h, int count)
        {
            for (int f = 0; f < count; f++)
            {
                FileStream fileStream = File.Create(Path.Combine(folder, name + f + ".IHD"));
                BinaryWriter fileWriter = new BinaryWriter(fileStream);
                fileWriter.Write((f + 1) * 256 / count - f * 256 / count);
                fileWriter.Write(f == 0);
                if (f == 0)
                {
                    fileWriter.Write(1);   // levels
                    fileWriter.Write(16);  // numberOfCellsX
                    fileWriter.Write(16);  // numberOfCellsY
                    fileWriter.Write(512); // cellWidth
                    fileWriter.Write(512); // quadDistance
                }
                for (int n = f * 256 / count; n < (f + 1) * 256 / count; n++)
                {
                    MapData mapData = Cell(h, n % 16, n / 16);
                    fileWriter.Write(mapData.X);
                    fileWriter.Write(mapData.Y);
                    new TerrainCell().SetData(null, ref mapData, true, ref fileWriter);
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// One quad over cell (x, y). MapData holds z as minus world z; the cell spans world z
        /// y * 512 - 8192 to 512 more. Both triangles share the (0,0)-(512,512) diagonal, as the
        /// height leaf does.
        /// </summary>
        static MapData Cell(float[,] h, int x, int y)
        {
            MapData mapData = new MapData();
            mapData.levels = 1;
            mapData.X = x;
            mapData.Y = y;
            mapData.vertices = new VertexData[4];
            float low = float.MaxValue;
            float high = float.MinValue;
            for (int v = 0; v < 4; v++)
            {
                VertexData vertex = new VertexData();
                vertex.x = (x + v % 2) * 512;
                vertex.y = h[y + v / 2, x + v % 2];
                vertex.z = 8192 - (y + v / 2) * 512;
                vertex.Ny = 1f;
                vertex.Tu = v % 2;
                vertex.Tv = v / 2;
                mapData.vertices[v] = vertex;
                low = Math.Min(low, vertex.y);
                high = Math.Max(high, vertex.y);
            }
            mapData.cellCenterX = x * 512 + 256;
            mapData.cellCenterY = (low + high) / 2;
            mapData.cellCenterZ = 8192 - y * 512 - 256;
            mapData.cellRadius = (float)Math.Sqrt(2 * 256 * 256 + (high - low) * (high - low) / 4);
            mapData.indices = new int[] { 0, 1, 3, 0, 3, 2 };
            mapData.indicesSTART_BASE = new int[] { 0 };
            mapData.indicesCOUNT_BASE = new int[] { 6 };
            mapData.indicesSTART_BORDER = new int[][][] { new int[][] { new int[1] }, new int[][] { new int[1] }, new int[][] { new int[1] }, new int[][] { new int[1] } };
            mapData.indicesCOUNT_BORDER = new int[][][] { new int[][] { new int[1] }, new int[][] { new int[1] }, new int[][] { new int[1] }, new int[][] { new int[1] } };
            return mapData;
        }

        /// <summary>
        /// Height files in the layout BackgroundLoaderSetHeightData_File reads: cell count, then per
        /// cell (row order) 6 floats, a leaf [0, 0, h(0,0), h(512,0), h(0,512), h(512,512)] with
        /// heights x4.
        /// </summary>
        static void WriteHeights(string folder, string name, float[,] h, int count)
        {
            for (int f = 0; f < count; f++)
            {
                FileStream fileStream = File.Create(Path.Combine(folder, name + f + ".IHD"));
                BinaryWriter fileWriter = new BinaryWriter(fileStream);
                fileWriter.Write((f + 1) * 256 / count - f * 256 / count);
                for (int n = f * 256 / count; n < (f + 1) * 256 / count; n++)
                {
                    int x = n % 16;
                    int y = n / 16;
                    fileWriter.Write(6);
                    fileWriter.Write(0f);
                    fileWriter.Write(0f);
                    fileWriter.Write(h[y, x] * 4);
                    fileWriter.Write(h[y, x + 1] * 4);
                    fileWriter.Write(h[y + 1, x] * 4);
                    fileWriter.Write(h[y + 1, x + 1] * 4);
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// Trees through Trees.SaveTreeData_File: data quad (10, 8), the airport cell, with a row of
        /// six trees 8 units off the runway centre line on the side away from the tower, or no
        /// data quad at all.
        /// </summary>
        static void WriteTrees(string name, bool airportTrees)
        {
            Trees trees = new Trees();
            if (!airportTrees)
            {
                trees.SaveTreeData_File(name, 0, new int[0]);
                return;
            }
            uint[] data = new uint[160000];
            for (int t = 0; t < 6; t++)
            {
                // From the rw15 start along the runway toward the rw33 start (Game1.PositionAircraft).
                float along = 10 + t * 20;
                int gridX = (int)Math.Round((5369.48 + 0.5948 * along - 8 * 0.8039) / 1.28);
                int gridZ = (int)Math.Round((-3788.90 + 0.8039 * along + 8 * 0.5948 + 8192) / 1.28);
                int subQuad = (gridX / 200) % 2 + ((gridZ / 200) % 2) * 2;
                // No jitter, size 13 or 15, flat normal (8, 8), height x20.
                uint size = (uint)(t % 2 == 0 ? 15 : 13);
                data[subQuad * 40000 + (gridZ % 200) * 200 + gridX % 200] = size << 20 | 8 << 16 | 8 << 12 | (uint)(Airport * 20);
            }
            trees.TreeInfo = new uint[][] { data };
            trees.TreeInfoIndex = new int[] { 10, 8, 0 };
            trees.SaveTreeData_File(name, 1, new int[] { 10, 8 });
        }
    }
}
