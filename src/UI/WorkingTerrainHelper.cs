using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The marker over one tile of the city on the city screen: the tile's food, production and
    /// gold, whether the city works it, and (in Custom management) a button to work it or not.
    /// </summary>
    public class WorkingTerrainHelper : MonoBehaviour
    {
        public HexData terrain;
        public City city;
        public Text txtFood;
        public Text txtProduction;
        public Text txtGold;
        /// <summary>Shown while the city works this tile.</summary>
        public GameObject workedObject;
        public Button btnWork;

        void Awake()
        {
            btnWork.onClick.AddListener(ToggleWork);
        }

        public void Init(HexData terrain, City city)
        {
            this.terrain = terrain;
            this.city = city;
            int food, production, gold, search;
            terrain.GetFoodProductionGold(out food, out production, out gold, out search);
            txtFood.text = food.ToString();
            txtProduction.text = production.ToString();
            txtGold.text = gold.ToString();
            workedObject.SetActive(city.workingTerrains.Contains(terrain));
        }

        /// <summary>
        /// Works the tile or stops working it. The city's own hex is always worked, and besides it
        /// the city works at most one tile per point of size.
        /// </summary>
        public void ToggleWork()
        {
            if (terrain == city.cityHexData)
            {
                return;
            }
            if (city.workingTerrains.Contains(terrain))
            {
                city.workingTerrains.Remove(terrain);
            }
            else if (city.workingTerrains.Count - 1 < city.size)
            {
                city.workingTerrains.Add(terrain);
            }
            else
            {
                return;
            }
            HexWorld.instance._inCityUIHelper.RefreshWorkingTerrains();
        }
    }
}
