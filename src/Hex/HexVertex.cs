using UnityEngine;

namespace DalreLor.Shared.Hex
{
	/// <summary>
	/// One vertex of a hex in its island's terrain mesh, and the hex it belongs to.
	/// </summary>
	public class HexVertex
	{
		public Vector3 position;
		public HexData hex;

		public HexVertex(Vector3 position, HexData hex)
		{
			this.position = position;
			this.hex = hex;
		}
	}
}
