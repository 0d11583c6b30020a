/*
 * Fills the city screen's detail panel for one building or unit the player can construct, and
 * records that choice on the shared InCityUIHelper reached through HexWorld.instance.
 * UpdateConstructInfo reads whichever of buildingType or unitType matches constructType, so that
 * field must be set first; any other constructType leaves the panel unchanged. Each branch writes
 * stats, computes the buy price, and decides whether the buy and construct buttons can be used.
 */
using DalreLor.Shared.Game;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    public class InCityConstructHelper : MonoBehaviour
    {
        public UnitType unitType;
        public BuildingType buildingType;
        public ConstructTypeEnum constructType;

        public void UpdateConstructInfo()
        {
            var hexWorld = DalreLor.Shared.Hex.HexWorld.instance;
            var inCityUIHelper = hexWorld._inCityUIHelper;

            switch (this.constructType)
            {
                case ConstructTypeEnum.Building:
                    // Stats flagged as percentages get a trailing "%": culture 15 with
                    // cultureIsPercent shows "15%", otherwise "15". Maintenance cost has no such
                    // flag and is always plain.
                    inCityUIHelper.txtBuildingCulture.text = this.buildingType.cultureIsPercent ? System.Convert.ToString(this.buildingType.culture) + "%" : System.Convert.ToString(this.buildingType.culture);
                    inCityUIHelper.txtBuildingFood.text = this.buildingType.foodIsPercent ? System.Convert.ToString(this.buildingType.food) + "%" : System.Convert.ToString(this.buildingType.food);
                    inCityUIHelper.txtBuildingGold.text = this.buildingType.goldIsPercent ? System.Convert.ToString(this.buildingType.gold) + "%" : System.Convert.ToString(this.buildingType.gold);
                    inCityUIHelper.txtBuildingHappy.text = this.buildingType.happyIsPercent ? System.Convert.ToString(this.buildingType.happy) + "%" : System.Convert.ToString(this.buildingType.happy);
                    inCityUIHelper.txtBuildingProd.text = this.buildingType.productionIsPercent ? System.Convert.ToString(this.buildingType.production) + "%" : System.Convert.ToString(this.buildingType.production);
                    inCityUIHelper.txtBuildingSearch.text = this.buildingType.searchIsPercent ? System.Convert.ToString(this.buildingType.search) + "%" : System.Convert.ToString(this.buildingType.search);
                    inCityUIHelper.txtBuildingMaintenanceCost.text = System.Convert.ToString(this.buildingType.maintenanceCost);
                    inCityUIHelper.txtBuildingDefense.text = this.buildingType.defenseIsPercent ? System.Convert.ToString(this.buildingType.defense) + "%" : System.Convert.ToString(this.buildingType.defense);
                    inCityUIHelper.txtBuildingInfo.text = this.buildingType.name;
                    // Only the building selection is written; unitConstructSelected keeps its old
                    // value, and constructionTypeSelected tells which one is current.
                    inCityUIHelper.constructionTypeSelected = ConstructTypeEnum.Building;
                    inCityUIHelper.buildingConstructSelected = this.buildingType;

                    int construiteTypeCost = 0;
                    // If the city is already building this same type, the price comes from the
                    // city's GetPriceToBuyBuilding; otherwise it is constructionCost times
                    // MyCiv.Global.constructionCostRatio, so a cost of 60 with ratio 2 gives 120.
                    if (inCityUIHelper.citySelected.constructType == ConstructTypeEnum.Building && inCityUIHelper.citySelected.buildingInConstruction == this.buildingType)
                    {
                        construiteTypeCost = inCityUIHelper.citySelected.GetPriceToBuyBuilding(this.buildingType);
                    }
                    else
                    {
                        construiteTypeCost = this.buildingType.constructionCost * MyCiv.Global.constructionCostRatio;
                    }

                    // The label is the translated prefix followed by the integer price and " $",
                    // for example prefix + "120 $".
                    inCityUIHelper.txtBuy.text = inCityUIHelper.strBuyTranslated + construiteTypeCost + " $";

                    // Science and Wealth buildings can never be bought, whatever the gold.
                    // Otherwise buying needs the owner's gold to be at least the price (gold 120
                    // against price 120 passes), alreadyBought clear, and the type available for
                    // the city.
                    if (this.buildingType.type == Game.BuildingTypeEnum.Science || this.buildingType.type == Game.BuildingTypeEnum.Wealth)
                    {
                        inCityUIHelper.btnBuy.interactable = false;
                    }
                    else if (inCityUIHelper.citySelected.owner.gold >= construiteTypeCost && !inCityUIHelper.citySelected.alreadyBought && this.buildingType.isAvailableForCity)
                    {
                        inCityUIHelper.btnBuy.interactable = true;
                    }
                    else
                    {
                        inCityUIHelper.btnBuy.interactable = false;
                    }

                    // The construct button shows for any type available to the city, regardless of
                    // gold or alreadyBought.
                    if (this.buildingType.isAvailableForCity)
                    {
                        inCityUIHelper.btnConstructObject.SetActive(true);
                    }
                    else
                    {
                        inCityUIHelper.btnConstructObject.SetActive(false);
                    }
                    break;
                case ConstructTypeEnum.Unit:
                    // Unit stats are plain numbers with no percent handling; rangedAttackDistance
                    // fills txtUnitAttackDistance and rangedAttack fills txtUnitBombarde.
                    inCityUIHelper.txtUnitAttack.text = System.Convert.ToString(this.unitType.attack);
                    inCityUIHelper.txtUnitAttackDistance.text = System.Convert.ToString(this.unitType.rangedAttackDistance);
                    inCityUIHelper.txtUnitBombarde.text = System.Convert.ToString(this.unitType.rangedAttack);
                    inCityUIHelper.txtUnitMovement.text = System.Convert.ToString(this.unitType.mp);
                    inCityUIHelper.txtUnitVisibility.text = System.Convert.ToString(this.unitType.distanceVisibility);
                    inCityUIHelper.txtUnitDefense.text = System.Convert.ToString(this.unitType.defense);
                    inCityUIHelper.txtUnitInfo.text = this.unitType.name;
                    inCityUIHelper.constructionTypeSelected = ConstructTypeEnum.Unit;
                    inCityUIHelper.unitConstructSelected = this.unitType;

                    int constructUnitCost = 0;
                    // Same pricing rule as buildings: GetPriceToBuyUnit when this unit is already
                    // in construction, else unitType.cost times the same global ratio.
                    if (inCityUIHelper.citySelected.constructType == ConstructTypeEnum.Unit && inCityUIHelper.citySelected.unitInConstruction == this.unitType)
                    {
                        constructUnitCost = inCityUIHelper.citySelected.GetPriceToBuyUnit(this.unitType);
                    }
                    else
                    {
                        constructUnitCost = this.unitType.cost * MyCiv.Global.constructionCostRatio;
                    }
                    inCityUIHelper.txtBuy.text = inCityUIHelper.strBuyTranslated + constructUnitCost + " $";
                    // No unit type is excluded from buying; the gold, alreadyBought and
                    // availability checks match the building case.
                    if (inCityUIHelper.citySelected.owner.gold >= constructUnitCost && !inCityUIHelper.citySelected.alreadyBought && this.unitType.isAvailableForCity)
                    {
                        inCityUIHelper.btnBuy.interactable = true;
                    }
                    else
                    {
                        inCityUIHelper.btnBuy.interactable = false;
                    }

                    // As for buildings, availability alone decides whether the construct button
                    // shows.
                    if (this.unitType.isAvailableForCity)
                    {
                        inCityUIHelper.btnConstructObject.SetActive(true);
                    }
                    else
                    {
                        inCityUIHelper.btnConstructObject.SetActive(false);
                    }
                    break;
            }
        }
    }
}
