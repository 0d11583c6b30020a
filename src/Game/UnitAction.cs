/*
 * Serializable description of a unit action: icon, names, action enum, linked object, function
 * name and move cost.
 */
using UnityEngine;

namespace DalreLor.Shared.Game
{
	[System.Serializable]
	public class UnitAction
	{
		public string name;
		public Sprite icon;
		public string displayName;
		public UnitActionEnum action;
		public GameObject actionObject;
		public string functionName;
		public int moveCost;
	}
}
