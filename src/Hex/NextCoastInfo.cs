/*
 * Pairs a Center with an integer coast value.
 */
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
	public struct NextCoastInfo
	{
		public Center center;
		public int coast;

		public NextCoastInfo(Center c, int i)
		{
			center = c;
			coast = i;
		}
	}
}
