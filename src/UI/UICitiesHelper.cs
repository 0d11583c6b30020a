using UnityEngine;
using DalreLor.Shared.UI;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// UI cities helper.
    /// </summary>
    public class UICitiesHelper : MonoBehaviour
    {
        // City info
        public GameObject cityInfoObject;
        public GameObject gridCities;

		/// <summary>
		/// Add city.
		/// </summary>
		/// <param name="city">City.</param>
		public void AddCityHelper(City city)
		{
			// Created unparented; it is attached to gridCities last with worldPositionStays false,
			// so its local transform values are kept.
			GameObject obj   		= Instantiate(cityInfoObject);
			// The prefab must carry UICityInfoHelper, or helper is null and the next line throws.
			UICityInfoHelper helper = obj.GetComponent<UICityInfoHelper>();
	        helper.city  			= city;
	        helper.UpdateInfo();

			// City info helper
			city.cityInfoHelper = helper;

			// Event
			helper.btnSelectCity.onClick.AddListener(() => {

				// Hide list of cities
				HexWorld.instance.HideUICities();

				// Hide list of troops
				HexWorld.instance.HideUITroops();

			});

			// Set parent
			obj.transform.SetParent(gridCities.transform, false);
		}
    }
}
