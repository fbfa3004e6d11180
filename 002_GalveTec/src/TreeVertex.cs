/*
 * Describes one tree vertex as eight packed floats and gives the vertex declaration that maps each
 * field to a shader input, so vertex data and declaration must change together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalveTec
{
	// instanced tree quad vertex
	internal struct TreeVertex
	{
		/// <summary>
		/// Eight 4-byte floats (3 + 1 + 3 + 1) give 32 bytes per vertex.
		/// </summary>
		public const int SizeInBytes = 4 * 8;

		public Vector3 Position;
		public float size;
		public Vector3 Normal;
		public float type;

		/// <summary>
		/// Offsets 0, 12, 16 and 28 follow the field order; size and type share the PointSize usage
		/// and differ only by usage index 0 and 1.
		/// </summary>
		public static readonly VertexElement[] VertexElements = new VertexElement[]
		{
			new VertexElement( 0, 0, VertexElementFormat.Vector3,  VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
			new VertexElement( 0, 4 * 3, VertexElementFormat.Single,  VertexElementMethod.Default, VertexElementUsage.PointSize, 0 ),
			new VertexElement( 0, 4 * 4, VertexElementFormat.Vector3,  VertexElementMethod.Default, VertexElementUsage.Normal, 0 ),
			new VertexElement( 0, 4 * 7, VertexElementFormat.Single,  VertexElementMethod.Default, VertexElementUsage.PointSize, 1 ),
		};
	}
}
