/*
 * Plain data for an exchange involving a unit over a number of turns, with a UI helper and, per
 * side, a city plus gold, production, food, search and resources.
 */
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.UI;

namespace DalreLor.Shared.Game {
	public class CommercialExchange {

		public Unit withUnit;
		public int nbTurns;
		public UICommInfoHelper infoHelper;

		public CommercialExchangeSide fromCity;
		public CommercialExchangeSide toCity;

	}

	public class CommercialExchangeSide {

		public City city;

		public int gold;
		public int production;
		public int food;
		public int search;

		/// <summary>
		/// Starts as an empty list, so resources can be added without creating it first.
		/// </summary>
		public List<ResourceTypeEnum> resources = new List<ResourceTypeEnum>();
	}


}
