using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The trade window of a caravan or cargo ship: one row per city it can reach and one per
    /// duration offered. Choosing a city opens the route from the unit's city for the chosen
    /// number of turns.
    /// </summary>
    public class UITradeHelper : MonoBehaviour
    {
        public Unit unit;

        /// <summary>
        /// Duration of the route, in turns, chosen among the turns rows.
        /// </summary>
        public int nbTurns;

        /// <summary>
        /// Row prefab: a Button with a Text.
        /// </summary>
        public GameObject itemPrefab;
        public GameObject lstCities;
        public GameObject lstTurns;
        public Text txtTurns;

        public void Init(Unit unit, List<City> cities, List<int> turns)
        {
            ClearLists();
            this.unit = unit;
            SetTurns(turns.Count > 0 ? turns[0] : 0);
            foreach (City city in cities)
            {
                Button item = AddItem(lstCities, city.name + " (" + city.owner.name + ")");
                item.name = city.name;
                item.onClick.AddListener(() => ChooseCity(city));
            }
            foreach (int t in turns)
            {
                AddItem(lstTurns, t.ToString()).onClick.AddListener(() => SetTurns(t));
            }
        }

        public void SetTurns(int turns)
        {
            nbTurns = turns;
            txtTurns.text = turns + " " + HexWorld.instance.translationManager.GetTranslation("turns");
        }

        /// <summary>
        /// Opens the route to the city. Each city gives a fifth of its food, production, gold and
        /// research, and the resources the other lacks; another player's city first decides
        /// whether it wants the deal.
        /// </summary>
        public void ChooseCity(City city)
        {
            City from = unit.unitHexData.city != null ? unit.unitHexData.city : unit.origin;
            CommercialExchange comm = new CommercialExchange()
            {
                withUnit = unit,
                nbTurns = nbTurns,
                fromCity = GetSide(from, city),
                toCity = GetSide(city, from)
            };
            if (city.owner != Global.userPlayer && !city.owner.ReceiveTradeProposition(comm))
            {
                HexWorld.instance.ShowMessageBox(HexWorld.instance.translationManager.GetTranslation("Trade refused"));
                return;
            }
            HexWorld.instance.HideTradeWindow();
            HexWorld.instance.AddCommercialExchange(comm);
        }

        public void ClearLists()
        {
            foreach (GameObject list in new GameObject[] { lstCities, lstTurns })
            {
                int count = list.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    DestroyImmediate(list.transform.GetChild(0).gameObject);
                }
            }
        }

        private Button AddItem(GameObject list, string text)
        {
            GameObject item = Instantiate(itemPrefab);
            item.GetComponentInChildren<Text>().text = text;
            item.transform.SetParent(list.transform, false);
            return item.GetComponent<Button>();
        }

        private static CommercialExchangeSide GetSide(City city, City other)
        {
            CommercialExchangeSide side = new CommercialExchangeSide()
            {
                city = city,
                food = Mathf.Max(0, city.food / 5),
                production = Mathf.Max(0, city.production / 5),
                gold = Mathf.Max(0, city.gold / 5),
                search = Mathf.Max(0, city.search / 5)
            };
            foreach (ResourceTypeEnum res in city.resourcesAvailable)
            {
                if (side.resources.Count < 4 && !other.resourcesAvailable.Contains(res) && !side.resources.Contains(res))
                {
                    side.resources.Add(res);
                }
            }
            return side;
        }
    }
}
