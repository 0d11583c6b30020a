/*
 * Data holder for a chosen unit action with an int point value, a destination hex and an optional
 * target city or unit.
 */
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.Game
{
	public class UnitActionDecision
	{
		public UnitActionEnum action;
		public int point;

		public HexPoint destination;
		public City targetCity;
		public Unit targetUnit;

	}
}
