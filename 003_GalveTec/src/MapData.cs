/*
 * Converts terrain-style map patches to and from a flat byte buffer. Each patch is laid out as a
 * 28-byte header, then a length-prefixed vertex array (32 bytes per vertex), a length-prefixed int
 * index array, one start/count pair per level, and four blocks of levels × levels start/count
 * pairs. To write, a caller sizes the buffer with GetNumberOfBytes and then calls GetBytes.
 * SetBytes reads the same layout back and reports how many bytes it consumed. Values use
 * BitConverter's native byte order, so the writer and the reader must share endianness.
 */
using System;
namespace GalveTec
{
	public class MapGridLine
	{
        public int line;
        public int levels; // number of detail/LOD levels, the finest detail is level 0
		public int numberOfCellsX; // number of cells in the X direction
		public int numberOfCellsY; // number of cells in the Y direction
		public int cellWidth; // a side of cell
        public int quadDistance;
		public MapData[] mapCells; // numberOfCellsX * numberOfCellsY Cells
	}

	public class MapData
	{
        public int levels; // number of LOD levels
		public int X; // grid noedees of patch
		public int Y; // grid noedees of patch
		public float cellCenterX;
		public float cellCenterY;
		public float cellCenterZ;
		public float cellRadius;
		// a single array of all  map data (float 4 bytes)
		public VertexData[] vertices;
		// a single array of indicess
		public int[] indices;

		// indicess for BASE patch, one entry per level
		public int[] indicesSTART_BASE;
		public int[] indicesCOUNT_BASE;

		// indicess for BORDER patch: border_N_S_E_W[level][index][index]
		public int[][][] indicesSTART_BORDER;
		public int[][][] indicesCOUNT_BORDER;

		/// <summary>
		/// Adds up the serialized size part by part, following GetBytes. For example, levels=2 with
		/// 10 vertices and 30 indices gives 28 + 324 + 124 + 8 + 8 + 64 + 64 = 620 bytes.
		/// </summary>
		public int GetNumberOfBytes()
		{
			// The header holds three ints and four floats, which is 28 bytes. It is written here
			// as two ints plus five floats, which gives the same total.
			int nBytes = sizeof(Int32) + sizeof(Int32) + sizeof(float) * 5;

			// data
			nBytes += vertices.Length * 8 * sizeof(float) + sizeof(Int32);
			// indices
			nBytes += indices.Length * sizeof(Int32) + sizeof(Int32);

			// indicesSTART_BASE
			nBytes += levels * sizeof(Int32); 
			// indicesCOUNT_BASE
			nBytes += levels * sizeof(Int32); 

			// indicesSTART_BORDER 
			nBytes += 4 *levels * levels  * sizeof(Int32);
            
			// indicesCOUNT_BORDER
			nBytes += 4 * levels * levels * sizeof(Int32);

			return nBytes;
		}
		/// <summary>
		/// The buffer must already hold at least GetNumberOfBytes() bytes from index. Each border
		/// array must have four entries, each levels by levels, or indexing throws. The method
		/// returns the computed size rather than i; the two agree only while both methods keep the
		/// same layout.
		/// </summary>
		public int GetBytes(ref byte[] b, int index)
		{
            BitConverter.GetBytes(levels).CopyTo(b, index);
			BitConverter.GetBytes(X).CopyTo(b,index + 4);
			BitConverter.GetBytes(Y).CopyTo(b,index  + 8);
			BitConverter.GetBytes(cellCenterX).CopyTo(b,index + 12);
			BitConverter.GetBytes(cellCenterY).CopyTo(b,index + 16);
			BitConverter.GetBytes(cellCenterZ).CopyTo(b,index + 20);
			BitConverter.GetBytes(cellRadius).CopyTo(b,index + 24);

            int i = 28;
            BitConverter.GetBytes(vertices.Length).CopyTo(b, index + i);
            i += 4;
            for (int n = 0; n < vertices.Length; n++)
			{
                vertices[n].GetBytes(ref b, index + i);
				i += 32;
			}
            BitConverter.GetBytes(indices.Length).CopyTo(b, index + i);
            i += 4;
            for (int n = 0; n < indices.Length; n++)
			{
                BitConverter.GetBytes(indices[n]).CopyTo(b, index + i);
                i += 4;
			}
			// Start and count are interleaved per level rather than stored as two separate blocks,
			// and SetBytes reads them in this same order.
			for (int n = 0; n < levels; n++)
			{
                BitConverter.GetBytes(indicesSTART_BASE[n]).CopyTo(b, index + i);
                i += 4;
                BitConverter.GetBytes(indicesCOUNT_BASE[n]).CopyTo(b, index + i);
                i += 4;
			}
			// Each (n, j, k) triple takes 8 bytes: the start value followed by the count value.
			for (int n = 0; n < 4; n++)
			{
				for (int j = 0; j < levels; j++)
				{
					for (int k = 0; k < levels; k++)
					{
                        BitConverter.GetBytes(indicesSTART_BORDER[n][j][k]).CopyTo(b, index + i);
                        i += 4;
                        BitConverter.GetBytes(indicesCOUNT_BORDER[n][j][k]).CopyTo(b, index + i);
                        i += 4;
					}
				}
			}

			return GetNumberOfBytes();
		}

		/// <summary>
		/// Overwrites every field and replaces every array. It returns i, the number of bytes
		/// consumed after index, so a caller can move on to the next record in the same buffer.
		/// </summary>
		public int SetBytes(ref byte[] b, int index)
		{
			levels          = BitConverter.ToInt32(b, index);
			X               = BitConverter.ToInt32(b, index + 4);
			Y               = BitConverter.ToInt32(b, index + 8);
			cellCenterX     = BitConverter.ToSingle(b, index + 12);
			cellCenterY     = BitConverter.ToSingle(b, index + 16);
			cellCenterZ     = BitConverter.ToSingle(b, index + 20);
			cellRadius      = BitConverter.ToSingle(b, index + 24);

			// i = offset from index in the buffer
			int i = 28;

			// vertices
			int vertices_length = BitConverter.ToInt32(b, index + i);
			i += 4;
			// The check runs before the allocation, so a corrupt or negative length throws
			// ArgumentOutOfRangeException instead of allocating a huge array or reading past the
			// end.
			EnsureAvailable(b, index + i, vertices_length, 32);
			vertices = new VertexData[vertices_length];

			for (int j = 0; j < vertices_length; j++)
			{
				VertexData vertex = new VertexData();
				vertex.SetBytes(ref b, index + i);
				vertices[j] = vertex; 
				i += 32;
			}
            
			// indices
			int indices_length = BitConverter.ToInt32(b, index + i);
			i += 4;
			EnsureAvailable(b, index + i, indices_length, 4);
			indices = new int[indices_length];

			for (int j = 0; j < indices_length; j++)
			{
				indices[j] = BitConverter.ToInt32(b, index + i);
				i += 4;
			}



			// indicess for BASE patch, one entry per level
			EnsureAvailable(b, index + i, levels, 8);
			indicesSTART_BASE = new int[levels];
			indicesCOUNT_BASE = new int[levels];


			for (int j = 0; j < levels; j++)
			{
				indicesSTART_BASE[j] = BitConverter.ToInt32(b, index + i);
				i += 4;
				indicesCOUNT_BASE[j] = BitConverter.ToInt32(b, index + i);
				i += 4;
			}

			// indicess for BORDER patch: border_N_S_E_W[level][index][index];
			EnsureAvailable(b, index + i, (long)levels * levels, 32);
			indicesSTART_BORDER = new int[4][][];
			indicesCOUNT_BORDER = new int[4][][];

			for (int n = 0; n < 4; n++)
			{
				indicesSTART_BORDER[n] = new int[levels][];
				indicesCOUNT_BORDER[n] = new int[levels][];
				for (int j = 0; j < levels; j++)
				{
					indicesSTART_BORDER[n][j] = new int[levels];
					indicesCOUNT_BORDER[n][j] = new int[levels];
					for (int k = 0; k < levels; k++)
					{
						indicesSTART_BORDER[n][j][k] = BitConverter.ToInt32(b, index + i);
						i += 4;
						indicesCOUNT_BORDER[n][j][k] = BitConverter.ToInt32(b, index + i);
						i += 4;
					}
				}
			}
			return i;
		}

		/// <summary>
		/// Throws when the count is negative, when the offset lies outside the buffer, or when
		/// count items of itemSize bytes do not fit in the rest of the buffer. The product is
		/// computed as a long, so large counts cannot wrap around.
		/// </summary>
		private static void EnsureAvailable(byte[] b, int offset, long count, int itemSize)
		{
			if (count < 0 || offset < 0 || offset > b.Length || count * itemSize > b.Length - offset)
				throw new ArgumentOutOfRangeException("b");
		}
	}
        

	/// <summary>
	/// Holds eight floats, serialized in field order into exactly 32 bytes, which is the stride
	/// MapData uses.
	/// </summary>
	public class VertexData
	{
		public float x;
		public float y;
		public float z;
		public float Nx;
		public float Ny;
		public float Nz;
		public float Tu;
		public float Tv;

		/// <summary>
		/// The fixed return value of 32 matches the step MapData adds per vertex when writing and
		/// reading.
		/// </summary>
		public int GetBytes(ref byte[] b, int index)
		{
			BitConverter.GetBytes(x).CopyTo(b,index);
			BitConverter.GetBytes(y).CopyTo(b,index  + 4);
			BitConverter.GetBytes(z).CopyTo(b,index  + 8);
			BitConverter.GetBytes(Nx).CopyTo(b,index + 12);
			BitConverter.GetBytes(Ny).CopyTo(b,index + 16);
			BitConverter.GetBytes(Nz).CopyTo(b,index + 20);
			BitConverter.GetBytes(Tu).CopyTo(b,index + 24);
			BitConverter.GetBytes(Tv).CopyTo(b,index + 28);
			return 32;
		}

		public void SetBytes(ref byte[] b, int index)
		{
			x         = BitConverter.ToSingle(b, index);
			y         = BitConverter.ToSingle(b, index + 4);
			z         = BitConverter.ToSingle(b, index + 8);
			Nx        = BitConverter.ToSingle(b, index + 12);
			Ny        = BitConverter.ToSingle(b, index + 16);
			Nz        = BitConverter.ToSingle(b, index + 20);
			Tu        = BitConverter.ToSingle(b, index + 24);
			Tv        = BitConverter.ToSingle(b, index + 28);
		}
	}
}
