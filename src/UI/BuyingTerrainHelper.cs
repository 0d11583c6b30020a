using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The marker over an unclaimed tile next to the selected city, with its price; buying it adds
    /// the tile to the city's territory.
    /// </summary>
    public class BuyingTerrainHelper : MonoBehaviour
    {
        public HexData terrain;
        public int cost;
        public Text txtCost;
        public Button btnBuy;

        void Awake()
        {
            btnBuy.onClick.AddListener(Buy);
        }

        /// <summary>
        /// The button is usable only while the owner has the gold.
        /// </summary>
        public void Init(int cost, HexData terrain)
        {
            this.cost = cost;
            this.terrain = terrain;
            txtCost.text = cost + " $";
            btnBuy.interactable = HexWorld.instance._inCityUIHelper.citySelected.owner.gold >= cost;
        }

        public void Buy()
        {
            HexWorld hexWorld = HexWorld.instance;
            City city = hexWorld._inCityUIHelper.citySelected;
            if (city.owner.gold < cost || terrain.territory != null)
            {
                return;
            }
            city.owner.gold -= cost;
            city.AddTerrain(terrain);
            // An automatic manage mode re-picks the worked tiles with the new one, as when a tile
            // gets an improvement.
            if (city.manage != CityManageEnum.Custom)
            {
                city.SetManage(city.manage);
            }
            hexWorld.UpdateResources();
            hexWorld._inCityUIHelper.RefreshWorkingTerrains();
        }
    }
}
