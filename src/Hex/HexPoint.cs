using System;
using UnityEngine;

namespace DalreLor.Shared.Hex
{
	public struct HexPoint
	{
		/*
		 * Make use of the cube coordinate system which makes
		 * distance, paths, and obstacles much more simple.
		 * Offset/doubled coordinates get too complex to use for anything advanced.
		 * http://mathworld.wolfram.com/HexagonalGrid.html
		 */
		public struct iVector3
		{
			public int x, y, z;

			public iVector3(int x, int y, int z)
			{
				this.x = x;
				this.y = y;
				this.z = z;
			}
		}

		public iVector3 cube; // Cube coordinates

		// X/Y are odd-r, like on the main model
		public int x, y;

		public HexPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
			int newX, newY, newZ;

			// Point store as type (q, r, s), offset to odd-r
			newX =  x - (y - (y & 1)) / 2;
			newY = y;
			newZ = -newX - newY;

			// Stored as (q, s, r). CubeDistance sums all three components, so the order does not
			// affect distance.
			cube = new iVector3(newX, newZ, newY);
		}

		// Used for click interaction
		public void RecalculateVector3()
		{
			int newX, newY, newZ;

			newX = x - (y - (y & 1)) / 2;
			newY = y;
			newZ = -newX - newY;

			this.cube.x = newX;
			this.cube.y = newZ;
			this.cube.z = newY;
		}

		/// <summary>
		/// Compares only x and y, never cube, and the == and != operators do the same.
		/// </summary>
		public bool IsEqualTo(HexPoint pt)
		{
			if(pt.x != x || pt.y != y)
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			return "X: " + x + " / Y: " + y;
		}

		public override bool Equals(object obj)
		{
			if(obj is HexPoint)
			{
				return (HexPoint)obj == this;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return x >> 16 >> y;
		}

		// Cube distance algorithm
		private int CubeDistance(iVector3 a, iVector3 b)
		{
			// For example, (0,0) to (3,5): cube (0,0,0) and (1,-6,5) differ by 1 + 6 + 5 = 12, so
			// the distance is 6.
			return (Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) + Math.Abs(a.z - b.z)) / 2;
		}

		public int DistanceTo(HexPoint pt)
		{
			return CubeDistance(this.cube, pt.cube);
		}

		// Easier to cast as Vector3 since that's only thing used for now.
		public static explicit operator Vector3(HexPoint pt)
		{
			// Drops the cube coordinates and sets z to 0.
			return new Vector3((float)pt.x, (float)pt.y, 0);
		}

		public static bool operator ==(HexPoint pt1, HexPoint pt2)
		{
			if(pt1.x != pt2.x || pt1.y != pt2.y)
			{
				return false;
			}
			return true;
		}

		public static bool operator !=(HexPoint pt1, HexPoint pt2)
		{
			if(pt1.x != pt2.x || pt1.y != pt2.y)
			{
				return true;
			}
			return false;
		}
	}
}
