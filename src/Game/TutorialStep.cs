using System;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// One step of the tutorial: the message shown, where, and the action that ends the step.
	/// </summary>
	[Serializable]
	public class TutorialStep
	{
		public TutorialActionEnum action;
		public string message;
		public TutorialMessageDirectionEnum messageDirection;
		/// <summary>
		/// The UI element the message points at; none centres the message.
		/// </summary>
		public RectTransform position2D;
		public bool canMoveCamera;
		/// <summary>
		/// Seconds before the step ends by itself; 0 waits for its action.
		/// </summary>
		public float timeToWait;
		public int fromUnitId;
		public int fromCityId;
		public Unit fromUnit;
		public Unit targetUnit;
		public City fromCity;
		public UnitActionEnum unitAction;
		public UnitTypeEnum unitToConstruct;
		public BuildingTypeEnum buildingToConstruct;
	}
}
