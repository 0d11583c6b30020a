/*
 * Holds diplomacy types and the offers two players trade. DiplomacyProposition keeps a point score
 * beside its offered gold, technologies, units and cities. Each Add or Remove method changes the
 * item and shifts point by a weight. Technology weights read costs from HexWorld.instance, which
 * must be set up first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.Game {
	[Serializable]
	public class DiplomacyType {

		public string name;

		public DiplomacyTypeEnum type;
	}
	
	/// <summary>
	/// Holds one proposition for each side of a two-player negotiation.
	/// </summary>
	public class PlayersDiplomacyProposition {

		public DiplomacyProposition player1;
		public DiplomacyProposition player2;
	}
	

	public class DiplomacyProposition {
		public Player player;

		public int gold;
		public DiplomacyTypeEnum? treaty;
		public List<TechnologyTypeEnum> technologies = new List<TechnologyTypeEnum>();
		public List<City> cities = new List<City>();
		public List<Unit> units = new List<Unit>();
		public List<ResourceTypeEnum> resources = new List<ResourceTypeEnum>();

		/// <summary>
		/// Starts at 1, the same base ClearProposition restores.
		/// </summary>
		public int point = 1;

		/// <summary>
		/// Only gold above zero or a non-empty technology, unit or city list counts as an offer.
		/// </summary>
		public bool IsOfferingSomething () {
			if (gold > 0) return true;
			if (technologies.Count > 0) return true;
			if (units.Count > 0) return true;
			if (cities.Count > 0) return true;
			return false;
		}

		public void ClearProposition() {
			gold = 0;
			technologies.Clear();
			units.Clear();
			cities.Clear();
			treaty = null;
			point = 1;
		}

		/// <summary>
		/// Replaces the gold rather than adding to it, e.g. gold 50 and point 51, then
		/// AddGoldProposition(80) gives point 81.
		/// </summary>
		public void AddGoldProposition(int amount) {

			if (gold == 0) {
				gold = amount;
				point += amount;
			}else {
				point -= gold;
				point += amount;
				gold = amount;
			}

		}

		/// <summary>
		/// Weight is cost divided by search points per turn with integer division, e.g. 120 at 25
		/// adds 4.
		/// </summary>
		public bool AddTechnology(TechnologyTypeEnum tech) {
			if (!technologies.Contains(tech)) {
				TechnologyType technology = HexWorld.instance.GetTechnologyType(tech);
				int cost = technology.cost;
				if (player.searchPointPerTurn > 0) {
					cost = technology.cost / player.searchPointPerTurn;
				}
				technologies.Add(tech);
				point += cost;
				return true;
			}
			return false;
		}

		public bool AddUnit(Unit unit) {
			if (!units.Contains(unit)) {
				units.Add(unit);
				// Units count double their unit points.
				point += unit.GetUnitPoints() * 2;
				return true;
			}
			return false;
		}

		public bool AddCity(City city) {
			if (!cities.Contains(city)) {
				cities.Add(city);
				// Cities count four times their city points.
				point += city.GetCityPoints() * 4;
				return true;
			}
			return false;
		}

		public void RemoveGoldProposition() {
			point -= gold;
			gold = 0;
		}

		/// <summary>
		/// Does nothing unless the technology is listed.
		/// </summary>
		public void RemoveTechnology(TechnologyTypeEnum tech) {
			if (technologies.Contains(tech)) {
				TechnologyType technology = HexWorld.instance.GetTechnologyType(tech);
				int cost = technology.cost;
				if (player.searchPointPerTurn > 0) {
					cost = technology.cost / player.searchPointPerTurn;
				}
				technologies.Remove(tech);
				point -= cost;
			}
		}

		public void RemoveUnit(Unit unit) {

			if (units.Contains(unit)) {
				point -= unit.GetUnitPoints() * 2;
				units.Remove(unit);
			}

		}

		public void RemoveCity(City city) {
			if (cities.Contains(city)) {
				point -= city.GetCityPoints() * 4;
				cities.Remove(city);
			}
		}


	}
}
