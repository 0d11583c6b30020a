using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The building card of the city screen, the sibling of UIUnitBoardInfo.
    /// </summary>
    public class UIBuildingBoardInfo : MonoBehaviour
    {
        public BuildingType buildingType;

        public Text txtName;
        public Text txtNameShadow;
        public Text txtConstructionCost;
        public Text txtMaintenanceCost;
        public Text txtFood;
        public Text txtProduction;
        public Text txtGold;
        public Text txtSearch;
        public Text txtHappy;
        public Text txtCulture;
        public Text txtDefense;
        public Text txtHitPoints;
        public Text txtResourceRequired;
        public Text txtBuildingRequired;
        public Text txtSpecial;
        public Image imgIcon;

        /// <summary>
        /// Overwrites every field, so a hidden card can be reused for another building type.
        /// </summary>
        public void InitFromBuilding(BuildingType bt)
        {
            buildingType = bt;
            txtNameShadow.text = txtName.text = bt.name;
            txtConstructionCost.text = bt.constructionCost.ToString();
            txtMaintenanceCost.text = bt.maintenanceCost.ToString();
            txtFood.text = Value(bt.food, bt.foodIsPercent);
            txtProduction.text = Value(bt.production, bt.productionIsPercent);
            txtGold.text = Value(bt.gold, bt.goldIsPercent);
            txtSearch.text = Value(bt.search, bt.searchIsPercent);
            txtHappy.text = Value(bt.happy, bt.happyIsPercent);
            txtCulture.text = Value(bt.culture, bt.cultureIsPercent);
            txtDefense.text = Value(bt.defense, bt.defenseIsPercent);
            txtHitPoints.text = Value(bt.hp, bt.hpIsPercent);

            // Required resources are joined with a trailing space, as the unit card does.
            txtResourceRequired.text = string.Empty;
            if (bt.resourcesRequired != null)
            {
                for (int i = 0; i < bt.resourcesRequired.Count; i++)
                {
                    txtResourceRequired.text += HexWorld.instance.GetResourceFromResourceType(bt.resourcesRequired[i]).name + " ";
                }
            }
            if (bt.buildingRequired != BuildingTypeEnum.None)
            {
                txtBuildingRequired.text = HexWorld.instance.GetBuildingType(bt.buildingRequired).name;
            }
            else
            {
                txtBuildingRequired.text = string.Empty;
            }
            txtSpecial.text = bt.special;
            imgIcon.sprite = bt.icon;
        }

        /// <summary>
        /// A percent bonus is shown with a "%" sign, as in the city screen's building panel.
        /// </summary>
        private string Value(int value, bool isPercent)
        {
            return isPercent ? value + "%" : value.ToString();
        }

        /// <summary>
        /// Only hides the card; it is not destroyed.
        /// </summary>
        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
