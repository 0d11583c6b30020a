/*
 * Creates one trade row per call: instantiates panelComm, fills it via UICommInfoHelper.Init,
 * stores that helper on the exchange for later refreshes, and parents it under gridComm.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    public class UICommBoardHelper : MonoBehaviour {

        public GameObject panelComm;
        public GameObject gridComm;

        public void AddCommercial(CommercialExchange comm)
        {
            GameObject go = Instantiate(panelComm);
            UICommInfoHelper infoHelper = go.GetComponent<UICommInfoHelper>();
            infoHelper.Init(comm);
            comm.infoHelper = infoHelper;
            go.transform.SetParent(gridComm.transform, false);
        }
        

    }
}
