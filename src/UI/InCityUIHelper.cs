/*
 * Drives the city screen for one City held in citySelected, which every method reads, so
 * InitFromCity must run first. InitFromCity fills the header, then, for the user's own city or in
 * debug mode, builds the construction and building lists, places terrain markers and syncs the
 * expansion toggles. UpdateNumbers recomputes the city and refreshes yields, growth timers and the
 * construction slider, and most actions end by calling it. The selected construction fields are
 * only read or reset here and feed StartConstruction, BuyConstruction and the info boards. Spawned
 * list entries and HexWorld markers must be removed through the Clear methods before another city
 * is shown, as Close, GoNextCity and GoPrevCity do.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Hex.Generator;
using DalreLor.MyCiv;
using System.Linq;
using UnityEngine.EventSystems;

namespace DalreLor.Shared.UI
{
    public class InCityUIHelper : MonoBehaviour
    {

        public Image imgColor;
        public Text txtCityName;
        public Text txtCitySize;

        public Text txtFood;
        public Text txtProduction;
        public Text txtGold;
        public Text txtSearch;
        public Text txtHappy;
        public Text txtCulture;
        public Text txtWorkers;

        public Text txtCityGrowth;
        public Text txtCultureGrowth;

        public Text txtCityHealth;
        public Text txtCityDefense;

        public Text txtInConstructionShadow;
        public Text txtInConstruction;
        public Slider sliderInConstruction;

        public GameObject gridUnitConstruction;
        public GameObject gridBuildingConstruction;

        /// <summary>
        /// Template cloned once per construction option: child 0 must carry an Image, child 1 a
        /// Text, and the root an InCityConstructHelper and a Button.
        /// </summary>
        public GameObject constructionItem;

        public Text txtUnitAttack;
        public Text txtUnitBombarde;
        public Text txtUnitAttackDistance;
        public Text txtUnitMovement;
        public Text txtUnitVisibility;
        public Text txtUnitDefense;

        public GameObject panelChangeCityName;
        public Text txtNewCityName;
        public Text txtNewCityNamePlaceholder;

        /// <summary>
        /// City shown by the screen; InitFromCity sets it and Close sets it back to null, so every
        /// other method needs it set before being called.
        /// </summary>
        public City citySelected;

        public GameObject uiWorkingTerrainObject;
        public Text txtUnitInfo;

        /// <summary>
        /// Pending choice used by StartConstruction and BuyConstruction; InitFromCity resets it to
        /// Nothing, and with Nothing both methods do nothing because their switches have no case
        /// for it.
        /// </summary>
        public ConstructTypeEnum constructionTypeSelected;
        public UnitType unitConstructSelected;
        public BuildingType buildingConstructSelected;
        public GameObject scrollUnitConstruction;
        public GameObject lstUnitConstruction;
        public GameObject panelUnitInfo;
        public Toggle toggleUnitConstruction;
        public GameObject scrollBuildingConstruction;
        public GameObject lstBuildingConstruction;
        public GameObject panelBuildingInfo;
        public Toggle toggleBuildingConstruction;
        public Text txtBuildingFood;
        public Text txtBuildingProd;
        public Text txtBuildingGold;
        public Text txtBuildingSearch;
        public Text txtBuildingHappy;
        public Text txtBuildingCulture;
        public Text txtBuildingInfo;
        public GameObject sliderInConstructionObject;
        public GameObject btnConstructObject;
        public GameObject gridBuildings;
        /// <summary>
        /// Template cloned once per finished building; its root must carry a Text and an
        /// InCityBuildingHelper.
        /// </summary>
        public GameObject buildingItemPrefab;

        public Text txtBuildingMaintenanceCost;
        public Text txtBuildingDefense;

        /// <summary>
        /// Grey used for a happiness value of zero or more; negative happiness is shown in red
        /// instead.
        /// </summary>
        Color happyColor = new Color(0.655f, 0.655f, 0.655f);
        public Button btnBuy;
        public Text txtBuy;
        /// <summary>
        /// Translated buy label, fetched again on every InitFromCity and also written to txtBuy.
        /// </summary>
        public string strBuyTranslated;
        public GameObject uiBuyingTerrainObject;

        public GameObject unitBoardInfoObject;
        public UIUnitBoardInfo unitBoardInfo;
        public GameObject buildingBoardInfoObject;
        public UIBuildingBoardInfo buildingBoardInfo;
        public UIExpansionHelper expansionHelper;
        public InCityUITradeHelper tradeHelper;

        /// <summary>
        /// Fills the trade list for the current city before showing it; the trade helper's Init
        /// only appends entries, so HideTrade clears them to keep a later ShowTrade from stacking
        /// rows.
        /// </summary>
        public void ShowTrade()
        {
            tradeHelper.Init(citySelected);
            tradeHelper.gameObject.SetActive(true);
        }
        public void HideTrade()
        {
            tradeHelper.Clear();
            tradeHelper.gameObject.SetActive(false);
        }
        /// <summary>
        /// Opens the unit detail board only when a unit type has been picked; with none picked the
        /// call does nothing.
        /// </summary>
        public void ShowUnitInfo()
        {
            if (unitConstructSelected != null)
            {
                unitBoardInfo.InitFromUnitType(unitConstructSelected);
                unitBoardInfoObject.SetActive(true);
            }
        }
        /// <summary>
        /// Same as ShowUnitInfo, for the picked building type.
        /// </summary>
        public void ShowBuildingInfo()
        {
            if (buildingConstructSelected != null)
            {
                buildingBoardInfo.InitFromBuilding(buildingConstructSelected);
                buildingBoardInfoObject.SetActive(true);
            }
        }
        /// <summary>
        /// Hands the picked type to the city, then refreshes the numbers and slider so the new turn
        /// count shows at once.
        /// </summary>
        public void StartConstruction()
        {
            switch (constructionTypeSelected)
            {
                case ConstructTypeEnum.Unit:
                    citySelected.StartUnitConstruction(unitConstructSelected);
                    UpdateNumbers();
                    this.UpdateConstructionSlider();
                    break;
                case ConstructTypeEnum.Building:
                    citySelected.StartBuildingConstruction(buildingConstructSelected);
                    UpdateNumbers();
                    this.UpdateConstructionSlider();
                    break;
            }
        }

        /// <summary>
        /// Keeps the unit and building views mutually exclusive; only a true value acts, so
        /// switching the other toggle off here leaves the panels as this method set them.
        /// </summary>
        public void ShowUnitConstruction(bool value)
        {
            if (value)
            {
                toggleBuildingConstruction.isOn = false;
                scrollUnitConstruction.SetActive(true);
                lstUnitConstruction.SetActive(true);
                panelUnitInfo.SetActive(true);
                scrollBuildingConstruction.SetActive(false);
                lstBuildingConstruction.SetActive(false);
                panelBuildingInfo.SetActive(false);
            }
        }
        public void ShowBuildingConstruction(bool value)
        {
            if (value)
            {
                toggleUnitConstruction.isOn = false;
                scrollBuildingConstruction.SetActive(true);
                lstBuildingConstruction.SetActive(true);
                panelBuildingInfo.SetActive(true);
                scrollUnitConstruction.SetActive(false);
                lstUnitConstruction.SetActive(false);
                panelUnitInfo.SetActive(false);
            }
        }

        /// <summary>
        /// Shows progress of the city's current construction: slider maximum is the cost, slider
        /// value is the production gathered so far, and the label reads name(turns left).
        /// </summary>
        public void UpdateConstructionSlider()
        {
            switch (citySelected.constructType)
            {
                case ConstructTypeEnum.Unit:
                    {
                        // Unit cost is cut by the city's bonus percent for the unit's dimension,
                        // e.g. cost 60 with bonus 25 gives 60/100*75 = 45; the int cast truncates,
                        // so 61 gives 45.75 and then 45.
                        int constructionCost = citySelected.unitInConstruction.cost;
                        switch (citySelected.unitInConstruction.dimension)
                        {
                            case UnitDimensionEnum.Land:
                                if (citySelected.bonusProductionUnitLand > 0)
                                {
                                    constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitLand));
                                }
                                break;
                            case UnitDimensionEnum.Naval:
                                if (citySelected.bonusProductionUnitNaval > 0)
                                {
                                    constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitNaval));
                                }
                                break;
                            case UnitDimensionEnum.Air:
                                if (citySelected.bonusProductionUnitAir > 0)
                                {
                                    constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitAir));
                                }
                                break;
                        }
                        this.sliderInConstruction.maxValue = constructionCost;
                        // Turns left is a ceiling division: cost 45, gathered 10, production 8
                        // gives 35/8 = 4 plus 1 for the remainder 3, so 5 turns.
                        int remainingTurns = 0;
                        int toProduce = constructionCost - citySelected.totalProduction;
                        remainingTurns = toProduce / citySelected.production;
                        int addTurn = ((toProduce % citySelected.production > 0) ? 1 : 0);
                        remainingTurns = remainingTurns + addTurn;
                        // When gathered production passes the cost the difference goes negative,
                        // e.g. -20/8 = -2 since integer division truncates toward zero, so the
                        // count is clamped to 0.
                        if (remainingTurns < 0)
                        {
                            remainingTurns = 0;
                        }
                        this.sliderInConstruction.value = citySelected.totalProduction;
                        this.txtInConstructionShadow.text = citySelected.unitInConstruction.name + "(" + remainingTurns + ")";
                        this.txtInConstruction.text = this.txtInConstructionShadow.text;
                    }
                    break;
                case ConstructTypeEnum.Building:
                    {
                        // Buildings get no percentage discount; their constructionCost is used as
                        // is, with the same ceiling division and clamp as units.
                        this.sliderInConstruction.maxValue = citySelected.buildingInConstruction.constructionCost;
                        int remainingTurns = 0;
                        int toProduce = citySelected.buildingInConstruction.constructionCost - citySelected.totalProduction;
                        remainingTurns = toProduce / citySelected.production;
                        int addTurn = ((toProduce % citySelected.production > 0) ? 1 : 0);
                        remainingTurns = remainingTurns + addTurn;
                        if (remainingTurns < 0)
                        {
                            remainingTurns = 0;
                        }
                        this.sliderInConstruction.value = citySelected.totalProduction;
                        this.txtInConstructionShadow.text = citySelected.buildingInConstruction.name + "(" + remainingTurns + ")";
                        this.txtInConstruction.text = this.txtInConstructionShadow.text;
                    }
                    break;
                case ConstructTypeEnum.Nothing:
                    {
                        // Maximum 1 with value 0 shows an empty bar and avoids a zero-sized slider
                        // range.
                        this.sliderInConstruction.maxValue = 1;
                        this.sliderInConstruction.value = 0;
                        this.txtInConstructionShadow.text = this.txtInConstruction.text = HexWorld.instance.translationManager.GetTranslation("Nothing");
                    }
                    break;
            }
        }
        /// <summary>
        /// Stores the city first because every helper called below reads citySelected.
        /// </summary>
        public void InitFromCity(City city)
        {
            citySelected = city;
            string cityName = city.name;
            // Long names are cut to 17 characters plus "...", so a 25-character name shows as
            // exactly 20 characters.
            if (cityName.Length > 20)
            {
                cityName = cityName.Substring(0, 17) + "...";
            }
            txtCityName.text = cityName;
            txtCitySize.text = Convert.ToString(city.size);
            imgColor.color = city.owner.color;

            txtFood.text = "+" + city.food;
            txtProduction.text = "+" + city.production;
            // Non-negative gold gets an explicit plus sign; negative values already carry their
            // minus from Convert.
            if (city.gold >= 0)
            {
                txtGold.text = "+" + city.gold;
            }
            else
            {
                txtGold.text = Convert.ToString(city.gold);
            }

            // Clears any pick left over from the previous city so Start and Buy do nothing until a
            // new item is chosen.
            constructionTypeSelected = ConstructTypeEnum.Nothing;
            // A city can be bought from once while alreadyBought is false; BuyConstruction sets
            // the flag, and the button mirrors it here.
            if (city.alreadyBought)
            {
                btnBuy.interactable = false;
            }
            else
            {
                btnBuy.interactable = true;
            }
            this.txtBuy.text = strBuyTranslated = HexWorld.instance.translationManager.GetTranslation("BUY : ");

            // Only the user's own cities, or any city in debug mode, get the construction lists,
            // terrain markers and management toggles.
            if (city.owner == Global.userPlayer|| Global.isDebug)
            {
                btnConstructObject.SetActive(true);
                sliderInConstructionObject.SetActive(true);
                InitConstructionList();
                InitBuildingList();

                UpdateNumbers();
                LoadWorkingTerrains();
                PlaceBuyingTerrains();

                this.InitExpansion();
            }
            else
            {
                // Other players' cities show only the numbers; no list entries or markers are
                // spawned, so the Clear methods find empty grids when this screen closes.
                btnConstructObject.SetActive(false);
                sliderInConstructionObject.SetActive(false);
                UpdateNumbers();

                this.DisableExpansion();
            }
        }
        /// <summary>
        /// Removes all terrain markers through HexWorld before placing them again, so repeated
        /// refreshes do not stack duplicates, then recomputes the numbers since the worked tiles
        /// may have changed.
        /// </summary>
        public void RefreshWorkingTerrains()
        {
            HexWorld.instance.ClearWorkingTerrains();
            LoadWorkingTerrains();
            PlaceBuyingTerrains();
            UpdateNumbers();
        }
        /// <summary>
        /// Spawns one marker per tile: all owned tiles under Custom management, otherwise only the
        /// worked tiles; mountain tiles never get a marker.
        /// </summary>
        private void LoadWorkingTerrains()
        {
            if (citySelected.manage == CityManageEnum.Custom)
            {
                for (int i = 0; i < citySelected.ownedTerrains.Count; i++)
                {
                    HexData terrain = citySelected.ownedTerrains[i];
                    if (terrain.biome != BiomeEnum.Mountain)
                    {
                        // Marker sits at height 15 and is tilted 40 degrees; SetParent with false
                        // keeps these as local values under the shared marker container.
                        Vector3 pos = HexWorld.instance.HexToPixel3(terrain.worldPosition.x, terrain.worldPosition.y, 15);
                        GameObject obj = (GameObject)Instantiate(uiWorkingTerrainObject, pos, Quaternion.Euler(40, 0, 0));
                        obj.transform.SetParent(HexWorld.instance.uiWorkingTerrainsObject.transform, false);
                        WorkingTerrainHelper workingTerrainHelper = obj.GetComponent<WorkingTerrainHelper>();
                        workingTerrainHelper.Init(terrain, citySelected);
                    }
                }
            }
            else
            {
                for (int i = 0; i < citySelected.workingTerrains.Count; i++)
                {
                    HexData terrain = citySelected.workingTerrains[i];
                    if (terrain.biome != BiomeEnum.Mountain)
                    {
                        Vector3 pos = HexWorld.instance.HexToPixel3(terrain.worldPosition.x, terrain.worldPosition.y, 15);
                        GameObject obj = (GameObject)Instantiate(uiWorkingTerrainObject, pos, Quaternion.Euler(40, 0, 0));
                        obj.transform.SetParent(HexWorld.instance.uiWorkingTerrainsObject.transform, false);
                        WorkingTerrainHelper workingTerrainHelper = obj.GetComponent<WorkingTerrainHelper>();
                        workingTerrainHelper.Init(terrain, citySelected);
                        // Outside Custom management the work button is hidden, so workers cannot
                        // be reassigned by hand from these markers.
                        workingTerrainHelper.btnWork.gameObject.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// Turns on exactly the toggle matching the city's management mode and off the other four,
        /// and copies that button's caption into the mode label; a mode outside these five leaves
        /// the toggles unchanged.
        /// </summary>
        private void InitExpansion()
        {
            this.expansionHelper.gameObject.SetActive(true);
            switch (citySelected.manage)
            {
                case CityManageEnum.Balanced:
                    this.expansionHelper.txtManage.text = this.expansionHelper.btnBalanced.txtManage.text;
                    this.expansionHelper.btnBalanced.toggle.isOn = true;
                    this.expansionHelper.btnCustom.toggle.isOn = false;
                    this.expansionHelper.btnExpansion.toggle.isOn = false;
                    this.expansionHelper.btnProduction.toggle.isOn = false;
                    this.expansionHelper.btnGold.toggle.isOn = false;
                    break;
                case CityManageEnum.Custom:
                    this.expansionHelper.txtManage.text = this.expansionHelper.btnCustom.txtManage.text;
                    this.expansionHelper.btnBalanced.toggle.isOn = false;
                    this.expansionHelper.btnCustom.toggle.isOn = true;
                    this.expansionHelper.btnExpansion.toggle.isOn = false;
                    this.expansionHelper.btnProduction.toggle.isOn = false;
                    this.expansionHelper.btnGold.toggle.isOn = false;
                    break;
                case CityManageEnum.Expansion:
                    this.expansionHelper.txtManage.text = this.expansionHelper.btnExpansion.txtManage.text;
                    this.expansionHelper.btnBalanced.toggle.isOn = false;
                    this.expansionHelper.btnCustom.toggle.isOn = false;
                    this.expansionHelper.btnExpansion.toggle.isOn = true;
                    this.expansionHelper.btnProduction.toggle.isOn = false;
                    this.expansionHelper.btnGold.toggle.isOn = false;
                    break;
                case CityManageEnum.Production:
                    this.expansionHelper.txtManage.text = this.expansionHelper.btnProduction.txtManage.text;
                    this.expansionHelper.btnBalanced.toggle.isOn = false;
                    this.expansionHelper.btnCustom.toggle.isOn = false;
                    this.expansionHelper.btnExpansion.toggle.isOn = false;
                    this.expansionHelper.btnProduction.toggle.isOn = true;
                    this.expansionHelper.btnGold.toggle.isOn = false;
                    break;
                case CityManageEnum.Gold:
                    this.expansionHelper.txtManage.text = this.expansionHelper.btnGold.txtManage.text;
                    this.expansionHelper.btnBalanced.toggle.isOn = false;
                    this.expansionHelper.btnCustom.toggle.isOn = false;
                    this.expansionHelper.btnExpansion.toggle.isOn = false;
                    this.expansionHelper.btnProduction.toggle.isOn = false;
                    this.expansionHelper.btnGold.toggle.isOn = true;
                    break;
            }
        }
        private void DisableExpansion()
        {
            this.expansionHelper.gameObject.SetActive(false);
        }
        /// <summary>
        /// Offers for purchase each unclaimed tile within radius 5 of the city centre that touches
        /// at least one tile of this city's territory.
        /// </summary>
        private void PlaceBuyingTerrains()
        {
            List<HexData> buyingTerrains = HexWorld.instance.GetHexDataInRadius(citySelected.cityHexData.worldPosition, 5);
            for (int i = 0; i < buyingTerrains.Count; i++)
            {
                HexData terrain = buyingTerrains[i];
                if (terrain.territory == null)
                {
                    bool isNeighborTo = false;
                    // Neighbour slots can be null at the map edge, so each is checked before its
                    // territory is read.
                    for (int j = 0; j < terrain.neighbors.Length; j++)
                    {
                        HexData neighborTerrain = terrain.neighbors[j];
                        if (neighborTerrain != null && neighborTerrain.territory != null && neighborTerrain.territory == citySelected)
                        {
                            isNeighborTo = true;
                            break;
                        }
                    }
                    if (isNeighborTo)
                    {
                        Vector3 pos = HexWorld.instance.HexToPixel3(terrain.worldPosition.x, terrain.worldPosition.y, 15);
                        GameObject obj = (GameObject)Instantiate(uiBuyingTerrainObject, pos, Quaternion.Euler(40, 0, 0));
                        obj.transform.SetParent(HexWorld.instance.uiWorkingTerrainsObject.transform, false);
                        BuyingTerrainHelper buyingTerrainHelper = obj.GetComponent<BuyingTerrainHelper>();
                        // Price grows by 40 per ring beyond the first: a tile at distance 1 costs
                        // 80, at distance 3 it costs 80 + 2*40 = 160.
                        int range = terrain.worldPosition.DistanceTo(citySelected.position)-1;
                        int cost = 80 + range * 40;
                        buyingTerrainHelper.Init(cost, terrain);
                    }
                }
            }
        }
        /// <summary>
        /// Appends one entry per available unit and building without removing old ones, so callers
        /// must run ClearConstructionList first, as BuyConstruction, Close and the city switches
        /// do.
        /// </summary>
        public void InitConstructionList()
        {
            //UNITS
            List<UnitType> availableUnits = citySelected.GetAvailableUnits();
            // These counters are reused across both loops and are overwritten for every entry.
            int remainingTurns = 0;
            int constructionCost = 0;
            int addTurn = 0;
            for (int i = 0; i < availableUnits.Count; i++)
            {
                UnitType unitType = availableUnits[i];
                GameObject constructionObject = Instantiate(constructionItem);
                constructionObject.transform.SetParent(this.gridUnitConstruction.transform, false);
                // Same dimension discount as in UpdateConstructionSlider, so list and slider show
                // the same cost for a given unit.
                constructionCost = unitType.cost;
                switch (unitType.dimension)
                {
                    case UnitDimensionEnum.Land:
                        if (citySelected.bonusProductionUnitLand > 0)
                        {
                            constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitLand));
                        }
                        break;
                    case UnitDimensionEnum.Naval:
                        if (citySelected.bonusProductionUnitNaval > 0)
                        {
                            constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitNaval));
                        }
                        break;
                    case UnitDimensionEnum.Air:
                        if (citySelected.bonusProductionUnitAir > 0)
                        {
                            constructionCost = (int)(constructionCost / 100f * (100 - citySelected.bonusProductionUnitAir));
                        }
                        break;
                }
                
                // Production already gathered by the city is taken off every option, not only the
                // one being built, e.g. cost 45, gathered 10, production 8 shows 5 turns for each
                // 45-cost unit.
                constructionCost -= citySelected.totalProduction;
                remainingTurns = constructionCost / citySelected.production;
                addTurn = ((constructionCost % citySelected.production > 0) ? 1 : 0);
                remainingTurns = remainingTurns + addTurn;
                if (remainingTurns < 0)
                {
                    remainingTurns = 0;
                }

                constructionObject.transform.GetChild(0).GetComponent<Image>().sprite = unitType.icon;
                constructionObject.transform.GetChild(1).GetComponent<Text>().text = unitType.name + "(" + remainingTurns + ")";
                InCityConstructHelper constructionHelper = constructionObject.GetComponent<InCityConstructHelper>();
                constructionHelper.constructType = ConstructTypeEnum.Unit;
                constructionHelper.unitType = unitType;
                constructionObject.SetActive(true);

                // Only the button's normal colour turns grey; the entry still holds its type like
                // any other.
                if (!unitType.isAvailableForCity)
                {
                    Button btn = constructionObject.GetComponent<Button>();
                    ColorBlock distanceColor = btn.colors;
                    distanceColor.normalColor = Color.gray;
                    btn.colors = distanceColor;
                }
            }

            //BUILDINGS
            List<BuildingType> availableBuildings = this.citySelected.GetAvailableBuildings();
            for (int i = 0; i < availableBuildings.Count; i++)
            {
                BuildingType buildingType = availableBuildings[i];
                GameObject constructionObject = Instantiate(constructionItem);
                constructionObject.transform.SetParent(this.gridBuildingConstruction.transform, false);
                // Buildings use their cost with no discount, less the city's gathered production,
                // then the same ceiling division and clamp.
                constructionCost = buildingType.constructionCost - citySelected.totalProduction;
                remainingTurns = constructionCost / this.citySelected.production;
                addTurn = ((constructionCost % citySelected.production > 0) ? 1 : 0);
                remainingTurns = remainingTurns + addTurn;
                if (remainingTurns < 0)
                {
                    remainingTurns = 0;
                }
                constructionObject.transform.GetChild(0).GetComponent<Image>().sprite = buildingType.icon;
                constructionObject.transform.GetChild(1).GetComponent<Text>().text = buildingType.name + "(" + remainingTurns + ")";
                InCityConstructHelper constructionHelper = constructionObject.GetComponent<InCityConstructHelper>();
                constructionHelper.constructType = ConstructTypeEnum.Building;
                constructionHelper.buildingType = buildingType;
                constructionObject.SetActive(true);

                if (!buildingType.isAvailableForCity)
                {
                    Button btn = constructionObject.GetComponent<Button>();
                    ColorBlock distanceColor = btn.colors;
                    distanceColor.normalColor = Color.gray;
                    btn.colors = distanceColor;
                }

            }
        }

        /// <summary>
        /// Adds one entry per finished building, labelled "(maintenance) name", and gives each
        /// entry a reference back to this screen; it does not clear old entries, so
        /// ClearBuildingList must run first.
        /// </summary>
        public void InitBuildingList()
        {
            for (int i = 0; i < citySelected.buildings.Count; i++)
            {
                Building building = citySelected.buildings[i];
                GameObject buildingObject = Instantiate(buildingItemPrefab);
                buildingObject.transform.SetParent(this.gridBuildings.transform, false);

                InCityBuildingHelper buildingHelper = buildingObject.GetComponent<InCityBuildingHelper>();
                buildingHelper.cityUIHelper = this;
                buildingHelper.InitFromBuilding(building);

                buildingObject.GetComponent<Text>().text = "(" + building.type.maintenanceCost + ") " + building.type.name;
            }
        }

        /// <summary>
        /// Recomputes the city's yields before reading them, then writes every figure and ends by
        /// refreshing the slider.
        /// </summary>
        public void UpdateNumbers()
        {
            citySelected.UpdateNumbers();
            // Surplus food is the yield less 2 per population point, e.g. food 11 at size 4 gives
            // +3.
            int pureFood = citySelected.food - citySelected.size * 2;
            if (pureFood >= 0)
            {
                txtFood.color = Color.green;
                txtFood.text = "+" + System.Convert.ToString(pureFood);
            }
            else
            {
                txtFood.color = Color.red;
                txtFood.text = System.Convert.ToString(pureFood);
            }

            txtProduction.text = "+" + System.Convert.ToString(citySelected.production);

            int pureGold = citySelected.gold;
            if (pureGold >= 0)
            {
                txtGold.color = Color.yellow;
                txtGold.text = "+" + System.Convert.ToString(pureGold);
            }
            else
            {
                txtGold.color = Color.red;
                txtGold.text = System.Convert.ToString(pureGold);
            }
            txtSearch.text = "+" + System.Convert.ToString(citySelected.search);

            if (citySelected.happy >= 0)
            {
                txtHappy.color = happyColor;
                txtHappy.text = "+" + System.Convert.ToString(citySelected.happy);
            }
            else
            {
                txtHappy.color = Color.red;
                txtHappy.text = System.Convert.ToString(citySelected.happy);
            }

            //CityGrowth
            if (pureFood > 0)
            {
                if (citySelected.constructType == ConstructTypeEnum.Unit)
                {
                    //We are producing a worker
                    if (citySelected.unitInConstruction.type == UnitTypeEnum.Worker)
                    {
                        // Growth is shown as "-" while a worker unit is being built.
                        txtCityGrowth.text = "-";
                    }
                    else
                    {
                        // Turns to grow are a ceiling division of the missing food by the surplus,
                        // e.g. 30 needed with 18 stored and surplus 3 gives 12/3 = 4 turns.
                        int foodToGrowth = HexWorld.instance.FoodRequiredForCitySize(citySelected.size);
                        int toConstruct = foodToGrowth - citySelected.totalFood;
                        int remainingTurns = toConstruct / pureFood;
                        int addTurn = ((toConstruct % pureFood > 0) ? 1 : 0);
                        remainingTurns += addTurn;
                        txtCityGrowth.text = System.Convert.ToString(remainingTurns);
                    }
                }
                else
                {
                    int foodToGrowth = HexWorld.instance.FoodRequiredForCitySize(citySelected.size);
                    int toConstruct = foodToGrowth - citySelected.totalFood;
                    int remainingTurns = toConstruct / pureFood;
                    int addTurn = ((toConstruct % pureFood > 0) ? 1 : 0);
                    remainingTurns += addTurn;
                    txtCityGrowth.text = System.Convert.ToString(remainingTurns);
                }
            }
            else
            {
                txtCityGrowth.text = "-";
            }

            //SEARCH
            txtSearch.text = "+" + citySelected.search;

            //CULTURE
            txtCulture.text = "+" + citySelected.culture;

            //CityCultureGrowth
            if (citySelected.culture > 0)
            {
                int cultureToGrowth = citySelected.GetCultureRequiredToGrowth();
                int toConstruct = cultureToGrowth - citySelected.totalCulture;
                int remainingTurns = toConstruct / citySelected.culture;
                int addTurn = ((toConstruct % citySelected.culture > 0) ? 1 : 0);
                remainingTurns += addTurn;
                txtCultureGrowth.text = System.Convert.ToString(remainingTurns);
            }
            else
            {
                txtCultureGrowth.text = "-";
            }

            this.txtCityHealth.text = System.Convert.ToString(citySelected.hp);
            this.txtCityDefense.text = System.Convert.ToString(citySelected.defense);
            // Worker label shows the number of worked tiles less one, over the city size.
            this.txtWorkers.text = System.Convert.ToString(citySelected.workingTerrains.Count - 1) + "/" + citySelected.size;
            this.UpdateConstructionSlider();
        }

        /// <summary>
        /// Lets outside code recolour the owner badge without reloading the whole screen.
        /// </summary>
        public void SetColor(Color color)
        {
            imgColor.color = color;
        }

        /// <summary>
        /// Applies the same 20-character cut as InitFromCity, so a renamed city fits the header the
        /// same way.
        /// </summary>
        public void SetCityName(string name)
        {
            if (name.Length>20)
            {
                name = name.Substring(0,17)+"...";
            }
            txtCityName.text = name;
        }

        public void SetCitySize(int size)
        {
            txtCitySize.text = System.Convert.ToString(size);
        }

        /// <summary>
        /// Clears any earlier input and sets the translated hint before showing the rename panel.
        /// </summary>
        public void ChangeCityName()
        {
            txtNewCityName.text = string.Empty;
            txtNewCityNamePlaceholder.text = HexWorld.instance.translationManager.GetTranslation("Enter City Name ...");
            panelChangeCityName.SetActive(true);
        }

        public void ChangeCityName_Cancelled()
        {
            panelChangeCityName.SetActive(false);
        }

        /// <summary>
        /// An empty input is ignored and the panel still closes; otherwise the rename goes through
        /// HexWorld and the header is updated.
        /// </summary>
        public void ChangeCityName_Accepted()
        {
            if (txtNewCityName.text.Length>0)
            {
                HexWorld.instance.CityAction_ChangeCityName(this.citySelected, this.txtNewCityName.text);
                this.SetCityName(txtNewCityName.text);
            }
            this.panelChangeCityName.SetActive(false);
        }

        /// <summary>
        /// DestroyImmediate removes a child at once, so index 0 is the next child on each pass; the
        /// count is read before the loop because it shrinks as children go.
        /// </summary>
        public void ClearConstructionList()
        {
            //UNITS OPTIONS CLEANING
            int childrenCount = gridUnitConstruction.transform.childCount;
            for (int i = 0; i < childrenCount; i++)
            {
                DestroyImmediate(this.gridUnitConstruction.transform.GetChild(0).gameObject);
            }

            //BUILDINGS OPTIONS CLEANING
            childrenCount = gridBuildingConstruction.transform.childCount;
            for (int i = 0; i < childrenCount; i++)
            {
                DestroyImmediate(this.gridBuildingConstruction.transform.GetChild(0).gameObject);
            }
        }

        public void ClearBuildingList()
        {
            int childrenCount = gridBuildings.transform.childCount;
            for (int i = 0; i < childrenCount; i++)
            {
                DestroyImmediate(this.gridBuildings.transform.GetChild(0).gameObject);
            }
        }

        /// <summary>
        /// Tears down everything this screen spawned, returns the game to the world view and shows
        /// the city's world info before the selection is dropped.
        /// </summary>
        public void Close()
        {
            this.ClearConstructionList();
            this.ClearBuildingList();
            this.tradeHelper.Clear();
            HexWorld.instance.ClearWorkingTerrains();
            gameObject.SetActive(false);
            Global.gameState = Global.GameStateEnum.World;
            HexWorld.instance.uiResourcePanel.SetActive(true);
            // Must run before citySelected is set to null below, since it reaches the city's world
            // object through it.
            this.citySelected.unityCityObject.GetComponent<CityUIHelper>().ShowCityInfo();
            //To avoid leaks
            citySelected = null;
            HexWorld.instance.citySelected = null;
            // Reopens the notification window if HexWorld's flag says it was open.
            if (HexWorld.instance.notificationWindowsWasOpenened)
            {
                HexWorld.instance.ShowNotificationWindow();
            }
        }
        /// <summary>
        /// Works only for the user's own cities and does nothing with a single city; the index
        /// wraps, so with 3 cities the third moves to the first.
        /// </summary>
        public void GoNextCity()
        {
            if (citySelected.owner != Global.userPlayer)
            {
                return;
            }
            if (citySelected.owner.cities.Count == 1)
            {
                return;
            }
            int index = this.citySelected.owner.cities.IndexOf(this.citySelected);
            index++;
            if (index == this.citySelected.owner.cities.Count)
            {
                index = 0;
            }
            // Old city's world info and the spawned items are cleaned up first; citySelected still
            // points at the old city until SelectCity is given the new one.
            this.citySelected.unityCityObject.GetComponent<CityUIHelper>().ShowCityInfo();
            this.ClearConstructionList();
            this.ClearBuildingList();
            this.tradeHelper.Clear();
            HexWorld.instance.ClearWorkingTerrains();
            HexWorld.instance.SelectCity(this.citySelected.owner.cities[index]);
        }
        /// <summary>
        /// Mirror of GoNextCity: the index wraps from the first city to the last.
        /// </summary>
        public void GoPrevCity()
        {
            if (citySelected.owner != Global.userPlayer)
            {
                return;
            }
            if (citySelected.owner.cities.Count == 1)
            {
                return;
            }
            int index = this.citySelected.owner.cities.IndexOf(this.citySelected);
            index--;
            if (index < 0)
            {
                index = this.citySelected.owner.cities.Count - 1;
            }
            this.citySelected.unityCityObject.GetComponent<CityUIHelper>().ShowCityInfo();
            this.ClearConstructionList();
            this.ClearBuildingList();
            this.tradeHelper.Clear();
            HexWorld.instance.ClearWorkingTerrains();
            HexWorld.instance.SelectCity(this.citySelected.owner.cities[index]);
        }

        /// <summary>
        /// Buys the picked item at once for gold, at most once while alreadyBought is false; the
        /// owner's gold is lowered with no check that it stays positive.
        /// </summary>
        public void BuyConstruction()
        {
            if (!this.citySelected.alreadyBought)
            {
                switch (constructionTypeSelected)
                {
                    case ConstructTypeEnum.Building:
                        // Flag and button are set before the purchase so the buy cannot be
                        // repeated from this screen.
                        citySelected.alreadyBought = true;
                        btnBuy.interactable = false;
                        int orCost = 0;

                        citySelected.AddBuilding(new Building(this.citySelected, buildingConstructSelected));

                        // When the bought building is the one under construction, the city's own
                        // price is charged and its construction and gathered production are reset;
                        // otherwise the full cost times the global ratio is charged.
                        if (citySelected.constructType == ConstructTypeEnum.Building && citySelected.buildingInConstruction.type == buildingConstructSelected.type)
                        {
                            orCost = citySelected.GetPriceToBuyBuilding(buildingConstructSelected);
                            citySelected.constructType = ConstructTypeEnum.Nothing;
                            constructionTypeSelected = ConstructTypeEnum.Nothing;
                            citySelected.totalProduction = 0;
                        }
                        else
                        {
                            orCost = buildingConstructSelected.constructionCost * Global.constructionCostRatio;
                        }
                        citySelected.owner.gold -= orCost;
                        // Both lists are rebuilt so the bought building appears among finished
                        // ones and the options reflect the new state.
                        this.ClearBuildingList();
                        this.InitBuildingList();
                        this.ClearConstructionList();
                        this.InitConstructionList();
                        UpdateNumbers();
                        HexWorld.instance.UpdateResources();
                        break;
                    case ConstructTypeEnum.Unit:
                        citySelected.alreadyBought = true;
                        btnBuy.interactable = false;
                        int price = 0;

                        // Same price rule as buildings: the in-progress unit uses the city's price
                        // and resets construction, any other unit costs its base cost times the
                        // global ratio.
                        if (citySelected.constructType == ConstructTypeEnum.Unit && citySelected.unitInConstruction.type == unitConstructSelected.type)
                        {
                            price = citySelected.GetPriceToBuyUnit(unitConstructSelected);
                            citySelected.constructType = ConstructTypeEnum.Nothing;
                            constructionTypeSelected = ConstructTypeEnum.Nothing;
                            citySelected.totalProduction = 0;
                        }
                        else
                        {
                            price = unitConstructSelected.cost * Global.constructionCostRatio;
                        }
                        citySelected.owner.gold -= price;
                        // The unit is placed on the city's own tile for its owner.
                        HexWorld.instance.PlaceUnit(unitConstructSelected.type, citySelected.position, citySelected.owner, citySelected);

                        UpdateNumbers();
                        HexWorld.instance.UpdateResources();
                        break;
                }
            }
        }
    }
}
