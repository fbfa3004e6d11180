using System;
using Microsoft.Xna.Framework;

namespace GalveTec
{
	// class representing a 256 x 256 quad of terrain
	public class TreeQuad
	{
		public Vector3 WorldQuadCenter = new Vector3();

        public int WorldQuadX;
		public int WorldQuadY;

		public TreeQuadStatus status;
		public bool up;
		public bool down;
		public bool left;
		public bool right;
		public bool dummy;

		private const float quadDataLength = 200.0f;
		private const float quadLength = 256.0f;
		private const float quadLengthHalf = quadLength/2.0f;
		/// <summary>
		/// Slightly above half the diagonal, 128 * 1.414 = 181.02, so the circle covers the whole
		/// square.
		/// </summary>
		private const float quadRadius = 181.5f;

		private const float quadLengthOneThird = quadLength/3.0f;
		private const float quadLengthTwoThird = quadLength*2.0f/3.0f;

		// constructor
		public TreeQuad()
		{
			// starts with status
			status = TreeQuadStatus.notReady;

			// and all playerHints set to false
			up = false;
			down = false;
			right = false;
			left = false;
			dummy = false;
		}

		// resets quad to empty status
		public void Reset()
		{
			status = TreeQuadStatus.notReady;

			up = false;
			down = false;
			right = false;
			left = false;
			dummy = false;
		}

		// calculates quad center point based on its position and size
		public void CalcQuadCenter()
		{
			WorldQuadCenter.X = WorldQuadX*quadLength+quadLengthHalf;
			// The -8192 shift must match the +8192 added back in GetClosestTreeIndex and
			// SetPosition; e.g. WorldQuadY 0 gives Z = -8064.
			WorldQuadCenter.Z = WorldQuadY*quadLength + quadLengthHalf - 8192.0f;
		}
		
		// returns true if quad is inside viewing frustum of the camera
		public bool IsQuadVisible(ref CameraObject cam)
		{
			// Using the camera's own height makes the test depend only on horizontal distance to
			// the square.
			return cam.IsInViewingFrustrum(new Vector3(WorldQuadCenter.X, cam.cameraPosition.Y, WorldQuadCenter.Z), quadRadius);  
		}

		// returns true if this is the quad at the given position, and is ready
		public bool IsQuadReadyAtWorldQuadPos(int wqX, int wqY)
		{
			bool retValue = false;

			if ( wqX == WorldQuadX && wqY == WorldQuadY)
			{
				if ( status == TreeQuadStatus.ready || status == TreeQuadStatus.fadeIn)
				{
					retValue = true;
				}
			}
			
			return retValue;
		}


		// returns true if this is the quad at the given position, and is loading
		public bool IsQuadAtThisPositionLoading(int wqX, int wqY)
		{
			bool retValue = false;

			if ( wqX == WorldQuadX && wqY == WorldQuadY)
			{
				if ( status == TreeQuadStatus.loadingP0 || status == TreeQuadStatus.loadingT0)
				{
					retValue = true;
				}
			}
			
			return retValue;
		}

		// calculates index the tree at given position has in the height data
		public int GetClosestTreeIndex(float x, float y, int wqX, int wqY)
		{
			int retIndex = 0;
			// substract the offset we have generated in the terrain generator
			y += 8192.0f;

			// substract terrain quad position
			x -= wqX*quadLength;
			y -= wqY*quadLength;

			// divide coordinates by the size of a data point
			x /= (quadLength/quadDataLength);
			// One data point spans 256 / 200 = 1.28 units, so local x 128 becomes column 100; the
			// index is row * 200 + column, each rounded to nearest and kept at 199 or below.
			y /= (quadLength/quadDataLength);

			// convert back to index
            retIndex = System.Convert.ToInt32(System.Math.Min(System.Convert.ToInt32(y), quadDataLength - 1) * quadDataLength + System.Math.Min(System.Convert.ToInt32(x), quadDataLength - 1));
            
            // check for borders and clamp the index
			if ( retIndex < 0) 
			{
				retIndex = 0;
			}
            
            return retIndex;
		}

		// sets player hints, the location of the player in the quad
		public void SetPosition(float x, float y)
		{
			// reset all playerHints to false
			up = false;
			down = false;
			left = false;
			right = false;

			// substract the offset we have generated in the terrain generator
			y += 8192.0f;

			// substract terrain quad position
            x -= WorldQuadX*quadLength;
            y -= WorldQuadY*quadLength;

			// Borders at 85.33 and 170.67: a position in the middle third sets no hint on that
			// axis, and a corner sets two.
			if (x < quadLengthOneThird)
			{
				left = true;	
			}

			if (x > quadLengthTwoThird)
			{
				right = true;
			}

			if (y < quadLengthOneThird)
			{
				up = true;
			}

			if (y > quadLengthTwoThird)
			{
				down = true;
			}

		}
	}
}
