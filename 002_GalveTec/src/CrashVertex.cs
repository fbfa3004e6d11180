/*
 * Vertex layout for crash particles: a position at byte 0 and a normal at byte 12, 24 bytes in
 * all. Crash stores each particle's random scaled direction in the normal.
 */
#region USING Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GalveTec
{
    struct CrashVertex
    {
        public Vector3 Position;                   
        public Vector3 Normal;

        public static readonly VertexElement[] VertexElements =
        {
          new VertexElement(0, 0, VertexElementFormat.Vector3,
			VertexElementMethod.Default, VertexElementUsage.Position, 0),
	        new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3,
			VertexElementMethod.Default, VertexElementUsage.Normal, 0),
        };
        public const int SizeInBytes = sizeof(float) * (3 + 3);
     
    }
}
