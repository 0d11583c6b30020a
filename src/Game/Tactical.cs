/*
 * Data holder that groups units under one action, with a target city or unit, a construction city,
 * and target and current power values.
 */
using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
	public class Tactical
	{
		public List<Unit> units = new List<Unit>();

		public City targetCity;
		public Unit targetUnit;

		public UnitActionEnum action;
		public City constructionInProgress;

		public int targetPower;
		public int currentPower;
	}
}
