/*
 * Builds one troop-list row per unit: clones the row prefab, links row and unit both ways, fills
 * it, and makes its select button hide the troops panel.
 */
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UITroopsHelper : MonoBehaviour
    {
		public GameObject troopInfoObject;
		public GameObject gridTroops;
		public void AddUnitHelper(Unit unit)
		{
			GameObject go = (GameObject)Instantiate (troopInfoObject);
			UITroopInfoHelper ut = go.GetComponent<UITroopInfoHelper> ();
			ut.unit = unit;
			ut.txtName.text = unit.type.name;
			ut.UpdateInfo ();
			unit.troopInfoHelper = ut;
			ut.buttonSelectUnit.onClick.AddListener (delegate 
				{
					HexWorld.instance.HideUITroops();
				});
			// Passing false keeps the prefab's local layout instead of its world position.
			go.transform.SetParent (gridTroops.transform, false);
		}
    }
}
