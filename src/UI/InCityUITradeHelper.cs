/*
 * Lists a city's trade exchanges: Init spawns one tradePrefab entry per item in the city's
 * commExchanges under lstTrades, and Clear destroys every entry. Init only appends, so Clear must
 * run between two Init calls.
 */
using UnityEngine;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    public class InCityUITradeHelper : MonoBehaviour
    {
        public GameObject lstTrades;
        public GameObject tradePrefab;
        public City city;
        public void Init(City fromCity)
        {
            this.city = fromCity;
            foreach (var exchange in city.commExchanges)
            {
                GameObject tradeObject = Instantiate(tradePrefab);
                UICommInfoHelper uiInfo = tradeObject.GetComponent<UICommInfoHelper>();
                uiInfo.Init(exchange);
                tradeObject.transform.SetParent(lstTrades.transform, false);
            }
        }

        public void Clear()
        {
            int childrenCount = lstTrades.transform.childCount;
            for (int i = 0; i < childrenCount; i++)
            {
                // DestroyImmediate removes the child at once, so index 0 is the next entry each
                // pass.
                DestroyImmediate(this.lstTrades.transform.GetChild(0).gameObject);
            }
        }
    }
}
