/*
 * Holds one square terrain patch: its GPU vertex and index buffers, the index ranges for each
 * level of detail, and a height lookup structure. SetData builds the buffers from a MapData,
 * negating Z, and can also stream the same data to a BinaryWriter. LoadData reads that exact
 * layout back, decoding floats and ints from bulk byte reads through ConvertBytes.
 * CalcVisibilityLevel refreshes the range and sight flags and returns a level, while SwitchLevel
 * and SetNeighbourLevel store the own and neighbour levels that Draw uses to pick which base and
 * border ranges to render. GetHeight and GetNormal descend a quadtree packed into heightMapBuffer,
 * and SetData or LoadData must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;
using ObroNex;

namespace GalveTec

{
    /// <summary>
    /// Represents a single (currently square) Terrain Cell, which is used to build the island(s)
    /// </summary>
    public class TerrainCell

    {
        public Vector3 position = Vector3.Zero;
        public Vector3 rotation = Vector3.Zero;
        public float scale = 1f;
        /// <summary>
        /// Radius of the cell's bounding sphere around cellCenter; CalcVisibilityLevel subtracts it
        /// for the range test and passes it to the frustum test.
        /// </summary>
        public float cellRadius;
        /// <summary>
        /// Number of detail levels; CalcVisibilityLevel returns a value in 0..levels-1 for levels
        /// of one or more, and Draw indexes the base and border tables with such a level.
        /// </summary>
        public int levels;
        public int cellX;
        public int cellY;
        /// <summary>
        /// Center of the bounding sphere, with Z already negated relative to MapData, so LoadData
        /// reads the saved value back without negating it again.
        /// </summary>
        public Vector3 cellCenter = Vector3.Zero;
        /// <summary>
        /// Own detail level: the index into indicesSTART_BASE/COUNT_BASE and the second index into
        /// the border tables. SwitchLevel sets it with no range check, so it must stay within the
        /// table bounds for Draw to work.
        /// </summary>
        public int currentLevel;
        /// <summary>
        /// Level of the neighbour on each side; Draw uses each one as the third index into the
        /// border table of the matching side (0 up, 1 right, 2 down, 3 left).
        /// </summary>
        public int currentNeighbourLevelUP;
        public int currentNeighbourLevelRIGHT;
        public int currentNeighbourLevelDOWN;
        public int currentNeighbourLevelLEFT;
        /// <summary>
        /// Both flags start true, so a cell draws before CalcVisibilityLevel first runs; Draw
        /// checks only cellInSight.
        /// </summary>
        public bool cellInRange = true;
        public bool cellInSight = true;
        
        public VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Set by SetData or LoadData and bound by Draw; numberVertices gives the vertex range of
        /// every draw call.
        /// </summary>
        private VertexBuffer vertexbuffer;
        private IndexBuffer indexBuffer;
        private int numberVertices;
        /// <summary>
        /// Per level, the first index and the number of indices of the interior triangles inside
        /// the single shared index buffer.
        /// </summary>
        public int[] indicesSTART_BASE;
        public int[] indicesCOUNT_BASE;
        /// <summary>
        /// Border tables indexed [side][own level][neighbour level], giving the start and index
        /// count of each edge strip so an edge can be drawn to match a neighbour at another level.
        /// </summary>
        public int[][][] indicesSTART_BORDER;
        public int[][][] indicesCOUNT_BORDER;
        /// <summary>
        /// Flat float quadtree read by CalcHeight and CalcNormal from offset 0; neither SetData nor
        /// LoadData fills it, so it must be assigned before GetHeight or GetNormal is called.
        /// </summary>
        public float[] heightMapBuffer;
        public TerrainCell()
        {
        }

        public void Init()
        {
        }

        /// <summary>
        /// Loads the MapData into the TerrainCell
        /// </summary>
        /// <param name="device">Current Graphics device</param>
        /// <param name="mapData">MapData that should be loaded</param>
        /// <param name="saveData">If true be will store the MapData into a savefile</param>
        /// <param name="writer">The BinaryWriter for accessing the savefile</param>
        public void SetData(GraphicsDevice device, ref MapData mapData, bool saveData, ref System.IO.BinaryWriter writer)
        {
            // The header fields are copied first; the same values, in this order, open the save
            // record that LoadData reads.
            levels = mapData.levels;
            cellX = mapData.X;
            cellY = mapData.Y;
            // Z is negated here and for every vertex position and normal below, so every saved
            // value is already in this flipped frame.
            cellCenter = new Vector3(mapData.cellCenterX, mapData.cellCenterY, -mapData.cellCenterZ);
            cellRadius = mapData.cellRadius;
            // Write order is levels, cellX, cellY, center X, Y, Z, then radius: three Int32 values
            // followed by four floats, matching LoadData's reads one for one.
            if (saveData)
            {
                // Items in Savefile
                //levels
                writer.Write(levels);

                //cellX
                writer.Write(cellX);

                //cellY
                writer.Write(cellY);

                //cellCenter.X;
                writer.Write(cellCenter.X);

                //cellCenter.Y;
                writer.Write(cellCenter.Y);

                //cellCenter.Z;
                writer.Write(cellCenter.Z);

                //cellRadius
                writer.Write(cellRadius);

            }
  

            //--- Vertex Declaration
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);


            VertexPositionNormalTexture[] vertices;
            vertices = new VertexPositionNormalTexture[mapData.vertices.Length];
            // The vertex count precedes the vertex data so LoadData can size its single bulk read
            // of the vertices.
            if (saveData)
            {
                //Items in savefile
                //vertices.Length
                writer.Write(mapData.vertices.Length);
            }
            float vx;
            float vy;
            float vz;
            float nx;
            float ny;
            float nz;
            float tu;
            float tv;
            // Each MapData vertex becomes one VertexPositionNormalTexture; when saving, its eight
            // floats are written right after it is built, so each vertex takes 32 bytes in the
            // file.
            for (int x = 0; x < mapData.vertices.Length; x++)
            {
                vx = mapData.vertices[x].x;
                vy = mapData.vertices[x].y;
                vz = mapData.vertices[x].z;
                nx = mapData.vertices[x].Nx;
                ny = mapData.vertices[x].Ny;
                nz = mapData.vertices[x].Nz;
                tu = mapData.vertices[x].Tu;
                tv = mapData.vertices[x].Tv;
                // Position Z and normal Z are flipped together, so the normal still matches the
                // mirrored surface; texture coordinates pass through unchanged.
                vertices[x] = new VertexPositionNormalTexture(new Vector3(vx, vy, -vz), new Vector3(nx, ny, -nz), new Vector2(tu,tv));
                if (saveData)
                {
                    //Items in Savefile
                    //vertices[x].Position.X
                    //vertices[x].Position.Y
                    //vertices[x].Position.Z
                    //vertices[x].Normal.X
                    //vertices[x].Normal.Y
                    //vertices[x].Normal.Z
                    //vertices[x].Texture.X
                    //vertices[x].Texture.Y

                    writer.Write(vertices[x].Position.X);
                    writer.Write(vertices[x].Position.Y);
                    writer.Write(vertices[x].Position.Z);
                    writer.Write(vertices[x].Normal.X);
                    writer.Write(vertices[x].Normal.Y);
                    writer.Write(vertices[x].Normal.Z);
                    writer.Write(vertices[x].TextureCoordinate.X);
                    writer.Write(vertices[x].TextureCoordinate.Y);
                }
            }
            // The buffer size in bytes is the vertex stride times the vertex count.
            vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
            vertexbuffer.SetData<VertexPositionNormalTexture>(vertices, 0, vertices.Length);
            numberVertices = vertices.Length;

           
            int[] indices;
            // indices is MapData's own array, not a copy; it is uploaded once as 32-bit indices,
            // and every base and border range points into this one buffer.
            indices = mapData.indices;
            indexBuffer = new IndexBuffer(device, typeof(int), indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);

            // The range tables are shared references to MapData's arrays too, so later changes to
            // those arrays show up in Draw.
            indicesSTART_BASE = mapData.indicesSTART_BASE;
            indicesCOUNT_BASE = mapData.indicesCOUNT_BASE;
            indicesSTART_BORDER = mapData.indicesSTART_BORDER;
            indicesCOUNT_BORDER = mapData.indicesCOUNT_BORDER;
            
            // sizePrediction counts the Int32 values written after it, one for each length prefix
            // and one for each entry, so LoadData can fetch the whole index block with a single
            // ReadBytes of sizePrediction*4 bytes. Example: 6 indices and two 2-entry base tables
            // give 7 + 3 + 3 = 13 before the border tables are counted.
            if (saveData)
            {
                //Size prediction
                int sizePrediction;
               
                //indices.Length;
                sizePrediction = 1 + indices.Length;
                //indicesSTART_BASE.Length
                sizePrediction += 1 + indicesSTART_BASE.Length;
                //indicesCOUNT_BASE.Length
                sizePrediction += 1 + indicesCOUNT_BASE.Length;




                // One count for the outer length, one per side row, one per level column, and one
                // per entry; a 4 by 2 by 2 table gives 1 + 4*(1 + 2*(1 + 2)) = 29.
                int start_border_prediction = 0;
                start_border_prediction++;
                for (int r = 0; r < indicesSTART_BORDER.Length; r++)
                {
                    //one row
                    start_border_prediction++;

                    for (int s = 0; s < indicesSTART_BORDER[r].Length; s++)
                    {
                        //one column in row
                        start_border_prediction++;

                        for (int t = 0; t < indicesSTART_BORDER[r][s].Length; t++)
                        {
                            //one piece in column
                            start_border_prediction++;

                        }
                    }
                }
               
                // The count table is counted separately because it carries its own length
                // prefixes, even when its shape equals the start table's.
                int count_border_prediction = 0;
                
                count_border_prediction++;

                for (int r = 0; r < indicesCOUNT_BORDER.Length; r++)
                {
                    //one row
                    count_border_prediction++;

                    for (int s = 0; s < indicesCOUNT_BORDER[r].Length; s++)
                    {
                        //one column in row
                        count_border_prediction++;

                        for (int t = 0; t < indicesCOUNT_BORDER[r][s].Length; t++)
                        {
                            //one piece in column
                            count_border_prediction++;

                        }
                    }
                }


                //MapData.indicesSTART_BORDER;
                //    size = one row (->) two rows (->) four rows (->) three rows
                //MapData.indicesCOUNT_BORDER;
                //    size = one row (->) two rows (->) four rows (->) three rows

                sizePrediction = sizePrediction+start_border_prediction+count_border_prediction;

                //Save the predicted size!
                writer.Write(sizePrediction);


                // Items in Savefile
                //indices.Length
                writer.Write(indices.Length);
                // Each array is written as its length followed by its entries, in the order
                // indices, START_BASE, COUNT_BASE, START_BORDER, COUNT_BORDER, which is the order
                // LoadData decodes them.
                for (int y = 0; y < indices.Length; y++)
                {
                    //indices[y]
                    writer.Write(indices[y]);
                }


                //indicesSTART_BASE.Length
                writer.Write(indicesSTART_BASE.Length);
                for (int y = 0; y < indicesSTART_BASE.Length; y++)
                {
                    //indicesSTART_BASE[y]
                    writer.Write(indicesSTART_BASE[y]);
                }

                //indicesCOUNT_BASE.Length
                writer.Write(indicesCOUNT_BASE.Length);
                for (int y = 0; y < indicesCOUNT_BASE.Length; y++)
                {
                    //indicesCOUNT_BASE[y]
                    writer.Write(indicesCOUNT_BASE[y]);
                }
                
               
                //indicesSTART_BORDER
                writer.Write(indicesSTART_BORDER.Length);
                // The jagged table is written depth first: the outer length, then each side's
                // length, then each level's length followed by its entries, exactly the values the
                // prediction loops counted.
                for (int y = 0; y < indicesSTART_BORDER.Length; y++)
                {
                    writer.Write(indicesSTART_BORDER[y].Length);

                    for (int r = 0; r < indicesSTART_BORDER[y].Length; r++)
                    {
                        writer.Write(indicesSTART_BORDER[y][r].Length);

                        for (int s = 0; s < indicesSTART_BORDER[y][r].Length; s++)
                        {
                                 
                            //indicesSTART_BORDER[y][r][s]
                            writer.Write(indicesSTART_BORDER[y][r][s]);
                        }

                    }

                }


                //indicesCOUNT_BORDER
                writer.Write(indicesCOUNT_BORDER.Length);
                // The count table uses the same depth-first layout, right after the start table.
                for (int y = 0; y < indicesCOUNT_BORDER.Length; y++)
                {
                    writer.Write(indicesCOUNT_BORDER[y].Length);

                    for (int r = 0; r < indicesCOUNT_BORDER[y].Length; r++)
                    {
                        writer.Write(indicesCOUNT_BORDER[y][r].Length);

                        for (int s = 0; s < indicesCOUNT_BORDER[y][r].Length; s++)
                        {
                                 
                            //indicesCOUNT_BORDER[y][r][s]
                            writer.Write(indicesCOUNT_BORDER[y][r][s]);
                        }

                    }

                }



            }


        }



        /// <summary>
        /// Loads the MapData from savefile into the TerrainCell
        /// </summary>
        /// <param name="device">Current Graphics device</param>
        /// <param name="reader">The BinaryReader for accessing the savefile</param>
        /// <param name="readBuffer">Buffer for reading the savefile</param>
        /// <param name="readBufferFloat">Buffer for reading floats in the savefile</param>
        public void LoadData(GraphicsDevice device, ref System.IO.BinaryReader reader, ref VertexPositionNormalTexture[] readBuffer, ref byte[] readBufferFloat)
        {
            // Four-byte scratch array reused by every ConvertBytes call below to decode one value
            // at a time.
            byte[] readBuf = new byte[4];

            // The header is read back in the order SetData wrote it.
            levels = reader.ReadInt32();
            
            cellX = reader.ReadInt32();

            cellY = reader.ReadInt32();

            cellCenter = new Vector3(0f, 0f, 0f);
            // The saved Z is already negated, so it is stored as read.
            cellCenter.X = reader.ReadSingle();
            cellCenter.Y = reader.ReadSingle();
            cellCenter.Z = reader.ReadSingle();

            cellRadius = reader.ReadSingle();


            //--- Vertex Declaration
            vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);


            // Items in Savefile
            //vertices.Length
            int length = reader.ReadInt32();

            float vx =0f;
            float vy=0f;
            float vz=0f;
            float nx=0f;
            float ny=0f;
            float nz=0f;
            float tu=0f;
            float tv=0f;
            int pos_read=0;
            // One read fetches all vertex data at 8 floats of 4 bytes each, so 100 vertices take
            // 3200 bytes. If the stream ends early, ReadBytes returns fewer bytes and the decoding
            // below throws IndexOutOfRangeException.
            readBufferFloat = reader.ReadBytes(length*4*8);
            // pos_read advances by 4 after each float, 32 per vertex, following the field order
            // SetData wrote: position, normal, texture coordinate.
            for (int x = 0; x < length; x++)
            {
                //vertices[x].Position.X
                ConvertBytes(ref readBufferFloat,pos_read,ref readBuf);                
                vx = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Position.Y
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                vy = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Position.Z
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                vz = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Normal.X
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                nx = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Normal.Y
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                ny = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Normal.Z
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                nz = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Texture.X
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                tu = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;
                //vertices[x].Texture.Y
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                tv = BitConverter.ToSingle(readBuf, 0);
                pos_read = pos_read + 4;

                // readBuffer comes from the caller and must hold at least length entries; it is
                // filled from index 0, and only the first length entries are uploaded below.
                readBuffer[x] = new VertexPositionNormalTexture(new Vector3(vx, vy, vz), new Vector3(nx, ny, nz), new Vector2(tu,tv));

            }

            // The vertex buffer is recreated at exactly the number of vertices read.
            vertexbuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * length, BufferUsage.WriteOnly);
            vertexbuffer.SetData<VertexPositionNormalTexture>(readBuffer, 0, length);
            numberVertices = length;


            //---
            //predicted size of the index data
            int sizePrediction = reader.ReadInt32();
            // pos_read restarts at 0 because readBufferFloat now holds the index block instead of
            // the vertex data.
            pos_read = 0;
            // The block size is the prediction SetData wrote, so every later length and entry is
            // decoded from this byte array rather than from the reader.
            readBufferFloat = reader.ReadBytes(sizePrediction * 4);
            //indices.Length
            ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
            // The first Int32 of the block is the index count, followed by that many indices.
            length = BitConverter.ToInt32(readBuf, 0);
            pos_read = pos_read + 4;
            int[] indices2 = new int[length];
            for (int y = 0; y < length; y++)
            {
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                indices2[y] = BitConverter.ToInt32(readBuf, 0);
                pos_read = pos_read + 4;
            }
            // The index buffer uses 32-bit indices, the same as in SetData.
            indexBuffer = new IndexBuffer(device, typeof(int), length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices2);
            
            //indicesSTART_BASE.Length
            ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
            length = BitConverter.ToInt32(readBuf, 0);
            pos_read = pos_read + 4;
            // Each base table is rebuilt from its own length prefix, so its level count need not
            // equal levels.
            indicesSTART_BASE = new int[length];
            for (int y = 0; y < length; y++)
            {
                //indicesSTART_BASE[y]
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                indicesSTART_BASE[y] = BitConverter.ToInt32(readBuf, 0);
                pos_read = pos_read + 4;
            }
            

            //indicesCOUNT_BASE.Length
            ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
            length = BitConverter.ToInt32(readBuf, 0);
            pos_read = pos_read + 4;
            indicesCOUNT_BASE = new int[length];
            for (int y = 0; y < length; y++)
            {
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                indicesCOUNT_BASE[y] = BitConverter.ToInt32(readBuf, 0);
                pos_read = pos_read + 4;
            }


            //indicesSTART_BORDER
            ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
            length = BitConverter.ToInt32(readBuf, 0);
            pos_read = pos_read + 4;
            // The border tables are rebuilt depth first, each array allocated from the length read
            // just before its contents.
            indicesSTART_BORDER = new int[length][][];
            int length2;
            int length3;
            for (int y = 0; y < length; y++)
            {
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                length2 = BitConverter.ToInt32(readBuf, 0);
                pos_read = pos_read + 4;
                indicesSTART_BORDER[y] = new int[length2][];

                for (int r = 0; r < length2; r++)
                {
                    ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                    length3 = BitConverter.ToInt32(readBuf, 0);
                    pos_read = pos_read + 4;
                    indicesSTART_BORDER[y][r] = new int[length3];

                    for (int s = 0; s < length3; s++)
                    {
                        ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                        indicesSTART_BORDER[y][r][s] = BitConverter.ToInt32(readBuf, 0);
                        pos_read = pos_read + 4;              
                    }

                }

            }


            //indicesCOUNT_BORDER
            ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
            length = BitConverter.ToInt32(readBuf, 0);
            pos_read = pos_read + 4;
            // The count table follows the start table directly in the block, mirroring the write
            // order.
            indicesCOUNT_BORDER = new int[length][][];
            for (int y = 0; y < length; y++)
            {
                ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                length2 = BitConverter.ToInt32(readBuf, 0);
                pos_read = pos_read + 4;
                indicesCOUNT_BORDER[y] = new int[length2][];

                for (int r = 0; r < length2; r++)
                {
                    ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);

                    length3 = BitConverter.ToInt32(readBuf, 0);
                   pos_read = pos_read + 4;
                    indicesCOUNT_BORDER[y][r] = new int[length3];

                    for (int s = 0; s < length3; s++)
                    {
                        ConvertBytes(ref readBufferFloat, pos_read, ref readBuf);
                       
                        indicesCOUNT_BORDER[y][r][s] = System.BitConverter.ToInt32(readBuf, 0);
                        pos_read = pos_read + 4;
                    }

                }

            }




        }

        /// <summary>
        /// Converts a 4 byte array to the desired target array
        /// </summary>
        /// <param name="source">Source byte array</param>
        /// <param name="startIndex">First index of source byte array in buffer</param>
        /// <param name="target">Target byte array</param>
        private void ConvertBytes(ref byte[] source, int startIndex, ref byte[] target)
        {
            // BinaryWriter stores values little-endian, while BitConverter.ToSingle and ToInt32
            // decode in machine order. Copying the bytes straight on little-endian machines and
            // reversing them on big-endian ones makes target decode to the written value. source
            // must hold 4 bytes from startIndex, and target at least 4.
            if (BitConverter.IsLittleEndian)
            {
                target[0] = source[startIndex];
                target[1] = source[startIndex + 1];
                target[2] = source[startIndex + 2];
                target[3] = source[startIndex + 3];
            }
            else
            {
              
                target[3] = source[startIndex];
                target[2] = source[startIndex + 1];
                target[1] = source[startIndex + 2];
                target[0] = source[startIndex + 3];
            }

        }


        /// <summary>
        /// Sets the OWN level for the TerrainCell
        /// </summary>
        /// <param name="newLevel">New level</param>
        public void SwitchLevel(int newLevel)
        {
            
                // The level is not checked here, and Draw indexes the base and border tables with
                // it.
                currentLevel = newLevel;
        }

        /// <summary>
        /// Sets the NEIGBOUR level for the TerrainCDell
        /// </summary>
        /// <param name="side">TOP(0), RIGHT(1), DOWN(2), LEFT(3)</param>
        /// <param name="newLevel">New level</param>
        public void SetNeighbourLevel(int side, int newLevel)
        {
                // Side numbers match the first index of the border tables in Draw; any other value
                // is ignored and changes nothing.
                switch (side)
                {
                    case 0: currentNeighbourLevelUP = newLevel;
                        break;
                    case 1: currentNeighbourLevelRIGHT = newLevel;
                        break;
                    case 2: currentNeighbourLevelDOWN = newLevel;
                        break;
                    case 3: currentNeighbourLevelLEFT = newLevel;
                        break;
                    default: break;
                }
        }

        /// <summary>
        /// Calculates the visibility for the TerrainCell
        /// </summary>
        /// <param name="cam">Current camera</param>
        /// <returns>Visible level</returns>
        public int CalcVisibilityLevel(ref CameraObject cam)
        {
            // Straight-line distance from the camera to the cell center.
            float distance = (cellCenter - cam.cameraPosition).Length();
            // The cell is in range when the nearest point of its bounding sphere lies within 3000
            // units; a center 3100 away with radius 200 gives 2900 and counts as in range.
            cellInRange = ((distance - cellRadius) < 3000f);
            // The frustum test uses the same bounding sphere, and Draw renders only when it
            // passes.
            cellInSight = cam.IsInViewingFrustrum(cellCenter, cellRadius);
            // The distance is scaled so that one level step of 0.7 equals 980 units.
            float normDist = distance / 1400f;
            // The level starts at levels-1 and drops by one for each threshold levels*0.7 - 0.7k
            // (k = 1..levels-1) that normDist lies below. With 4 levels the thresholds are 2.1,
            // 1.4 and 0.7 (2940, 1960 and 980 units): a distance of 1000 gives normDist 0.714,
            // below two thresholds, so the level is 1; under 980 gives 0, beyond 2940 gives 3. The
            // level is only returned, while the two flags are stored.
            int result = this.levels - 1;
            float draw = 0.7f;
            float draw_tmp = this.levels*draw;
            for (int r = 0; r < this.levels - 1; r++)
            {
                draw_tmp = draw_tmp - draw; 
                if (normDist < draw_tmp)
                {
                    result--;
                }

            } 
            return result;
        }

        /// <summary>
        /// Gets you the terrain height for the certain position on the terrain
        /// </summary>
        /// <param name="x">relative X position on terrain</param>
        /// <param name="y">relative Y position on terrain</param>
        /// <returns></returns>
        public float GetHeight(float x, float y)
        {
            // Lookup starts at the tree root, offset 0, with width 512, and x, y are relative to
            // the cell. The result is divided by 4, so stored heights are four times the returned
            // ones.
            return CalcHeight(ref heightMapBuffer, 0, x, y, 512f)/4f;
        }

        /// <summary>
        /// Gets you the terrain normal for the certain position on the terrain
        /// </summary>
        /// <param name="x">relative X position on terrain</param>
        /// <param name="y">relative Y position on terrain</param>
        /// <returns></returns>
        public Vector3 GetNormal(float x, float y)
        {
            // Uses the same root and width as GetHeight; CalcNormal applies the factor that
            // matches GetHeight's division by 4.
            return CalcNormal(ref heightMapBuffer, 0, x, y, 512f);
        }

        /// <summary>
        /// Returns height for certain position
        /// </summary>
        /// <param name="heightMap">The array holding the heightmap</param>
        /// <param name="index">The index in the heightmap array</param>
        /// <param name="x">The x position</param>
        /// <param name="y">The y position</param>
        /// <param name="currentwidth">currentwidth of the terrainGrid (for recursion)</param>
        /// <returns></returns>
        public float CalcHeight(ref float[] heightMap, int index, float x, float y, float currentwidth)
        {
            // A 1 at index marks an inner node. Its next four entries hold child offsets relative
            // to index: +1 for low x and low y, +2 for high x, +3 for high y, +4 for both high.
            // The offsets are stored as floats and rounded by Convert.ToInt32.
            if (heightMap[index] == 1f)
            {
                // A coordinate exactly at half the width goes to the lower child because the tests
                // are strict. The chosen child gets coordinates shifted into its own quarter and
                // half the width; at width 512, (300, 100) goes to +2 as (44, 100) at width 256.
                if (x > currentwidth / 2f)
                {
                    if (y > currentwidth / 2f)
                    {
                          return CalcHeight(ref heightMap, index + Convert.ToInt32(heightMap[index + 4]), x - currentwidth / 2f, y - currentwidth / 2f, currentwidth / 2f);
                    }
                    return CalcHeight(ref heightMap, index + Convert.ToInt32(heightMap[index + 2]), x - currentwidth / 2f, y, currentwidth / 2f);
                }
                if (y > currentwidth / 2f)
                {
                    return CalcHeight(ref heightMap, index + Convert.ToInt32(heightMap[index + 3]), x, y - currentwidth / 2f, currentwidth / 2f);
                }
                return CalcHeight(ref heightMap, index + Convert.ToInt32(heightMap[index + 1]), x, y, currentwidth / 2f);
            }

            //Height;
            float height = 0;
            
            //reflect y-axis
            y = currentwidth - y;

            // At a leaf, index+1 chooses the diagonal and index+2..+5 are corner heights. With y'
            // = width - y after the reflection, +4 sits at (0,0), +5 at (width,0), +2 at (0,width)
            // and +3 at (width,width) in (x, y').
            if (heightMap[index + 1] == 0)
            {
                // A 0 flag splits the square along x + y' = width, and each half interpolates
                // linearly from its own corner. Example: width 4, heights +4=0, +2=4, +5=8, and
                // the point x=1, y=3 (y'=1) gives 0 + 1/4*4 + 1/4*8 = 3.
                if (x + y < currentwidth)
                {
                    height = heightMap[index + 4];
                    height = height + (y / currentwidth) * (heightMap[index + 2] - heightMap[index + 4]);
                    height = height + (x / currentwidth) * (heightMap[index + 5] - heightMap[index + 4]);
                }
                else
                {
                    height = heightMap[index + 3];
                    height = height + (1 - y / currentwidth) * (heightMap[index + 5] - heightMap[index + 3]);
                    height = height + (1 - x / currentwidth) * (heightMap[index + 2] - heightMap[index + 3]);
                }
            }
            else
            {
                // Otherwise the square splits along y' = x: points with y' < x use the triangle
                // based at +5, and the rest use the one based at +2.
                if (currentwidth - x + y < currentwidth)
                {
                    height = heightMap[index + 5];
                    height = height + (y / currentwidth) * (heightMap[index + 3] - heightMap[index + 5]);
                    height = height + (1 - x / currentwidth) * (heightMap[index + 4] - heightMap[index + 5]);
                }
                else
                {

                    height = heightMap[index + 2];
                    height = height + (1 - y / currentwidth) * (heightMap[index + 4] - heightMap[index + 2]);
                    height = height + (x / currentwidth) * (heightMap[index + 3] - heightMap[index + 2]);
                }
            }

            return height;
        }

        /// <summary>
        /// Gets you the terrain normal for the certain position on the terrain
        /// </summary>
        /// <param name="heightMap">The array holding the heightmap</param>
        /// <param name="index">the index in the heightmap array</param>
        /// <param name="x">The x position</param>
        /// <param name="y">The y position</param>
        /// <param name="currentwidth">currentwidth of the terrainGrid (for recursion)</param>
        /// <returns></returns>
        public Microsoft.Xna.Framework.Vector3 CalcNormal(ref float[] heightMap, int index, float x, float y, float currentwidth)
        {

            // The descent matches CalcHeight step for step, so a point reaches the same leaf and
            // triangle in both methods.
            if (heightMap[index] == 1f)
            {
                if (x > currentwidth / 2f)
                {
                    if (y > currentwidth / 2f)
                    {
                        return CalcNormal(ref heightMap, index + Convert.ToInt32(heightMap[index + 4]), x - currentwidth / 2f, y - currentwidth / 2f, currentwidth / 2f);        
                    }
                    return CalcNormal(ref heightMap, index + Convert.ToInt32(heightMap[index + 2]), x - currentwidth / 2f, y, currentwidth / 2f);
                }
                if (y > currentwidth / 2f)
                {
                    return CalcNormal(ref heightMap, index + Convert.ToInt32(heightMap[index + 3]), x, y - currentwidth / 2f, currentwidth / 2);
                }
                return CalcNormal(ref heightMap, index + Convert.ToInt32(heightMap[index + 1]), x, y, currentwidth / 2);
            }

            Vector3 tnormal = new Vector3();

            //reflect y-axis
            y = currentwidth - y;

            // Each branch crosses two edges of the chosen triangle, one spanning width in x and
            // one in z, with height differences in y. In every branch the operand order makes the
            // Y component width squared, so the normal always points up.
            if (heightMap[index + 1] == 0)
            {
                if (x + y < currentwidth)
                {
                    Vector3 a = new Vector3(currentwidth, heightMap[index + 5] - heightMap[index + 4], 0f);
                    Vector3 b = new Vector3(0, heightMap[index + 2] - heightMap[index + 4], -currentwidth);
                    tnormal = Vector3.Cross(a, b);
                }
                else
                {
                    Vector3 a = new Vector3(-currentwidth, heightMap[index + 2] - heightMap[index + 3], 0f);
                    Vector3 b = new Vector3(0, heightMap[index + 5] - heightMap[index + 3], currentwidth);
                    tnormal = Vector3.Cross(a, b);
                }
            }
            else
            {

                if (currentwidth - x + y < currentwidth)
                {
                    Vector3 a = new Vector3(-currentwidth, heightMap[index + 4] - heightMap[index + 5], 0f);
                    Vector3 b = new Vector3(0, heightMap[index + 3] - heightMap[index + 5], -currentwidth);
                    tnormal = Vector3.Cross(b, a);
                }
                else
                {
                    Vector3 a = new Vector3(currentwidth, heightMap[index + 3] - heightMap[index + 2], 0f);
                    Vector3 b = new Vector3(0, heightMap[index + 4] - heightMap[index + 2], currentwidth);
                    tnormal = Vector3.Cross(b, a);
                }
            }

            // X and Z are linear in the stored height differences while Y is width squared, so
            // multiplying Y by 4 gives the same direction as using heights divided by 4, matching
            // GetHeight.
            tnormal.Y = tnormal.Y * 4f;

            return Vector3.Normalize(tnormal);
        }

        /// <summary>
        /// Renders the TerrainCell
        /// </summary>
        /// <param name="device">Current graphics device</param>
        public void Draw(GraphicsDevice device)
        {
            // Only render TerrainCell if it is in view frustrum
            if (this.cellInSight)
            {
                // The vertex declaration, stream 0 with the vertex stride, and the shared index
                // buffer are bound once for the base draw and all four border draws.
                device.VertexDeclaration = this.vertexDeclaration;
                device.Vertices[0].SetSource(this.vertexbuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                device.Indices = this.indexBuffer;
            
                #region main_render
                    //BASE
                    if(indicesCOUNT_BASE[currentLevel] > 0)
                    {
                        // The count tables hold index counts, so dividing by 3 gives the triangle
                        // count of a TriangleList; empty ranges are skipped. The base range
                        // depends only on currentLevel.
                        device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, numberVertices, indicesSTART_BASE[currentLevel], indicesCOUNT_BASE[currentLevel]/3);
                    }

                    //UP
                    if(indicesCOUNT_BORDER[0][currentLevel][currentNeighbourLevelUP] > 0)
                    {
                        // Each border reads its table at [side][currentLevel][neighbour level on
                        // that side], so the edge is drawn with the strip built for that pair of
                        // levels.
                        device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, numberVertices, indicesSTART_BORDER[0][currentLevel][currentNeighbourLevelUP], indicesCOUNT_BORDER[0][currentLevel][currentNeighbourLevelUP]/3);
                    }
            
                    //RIGHT
                    if(indicesCOUNT_BORDER[1][currentLevel][currentNeighbourLevelRIGHT] > 0)
                    {
                        device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, numberVertices, indicesSTART_BORDER[1][currentLevel][currentNeighbourLevelRIGHT], indicesCOUNT_BORDER[1][currentLevel][currentNeighbourLevelRIGHT]/3);
                    }
            
                    //DOWN
                    if(indicesCOUNT_BORDER[2][currentLevel][currentNeighbourLevelDOWN] > 0)
                    {
                        device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, numberVertices, indicesSTART_BORDER[2][currentLevel][currentNeighbourLevelDOWN], indicesCOUNT_BORDER[2][currentLevel][currentNeighbourLevelDOWN]/3);
                    }
            
                    //LEFT
                    if(indicesCOUNT_BORDER[3][currentLevel][currentNeighbourLevelLEFT] > 0)
                    {
                        device.DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, numberVertices, indicesSTART_BORDER[3][currentLevel][currentNeighbourLevelLEFT], indicesCOUNT_BORDER[3][currentLevel][currentNeighbourLevelLEFT]/3);
                    }
                #endregion
            }

        }

    }
}
