using UnityEngine;
using System.Collections.Generic;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The improvements panel: one button for each improvement the selected worker can build on its
    /// hex.
    /// </summary>
    public class UIImprovementHelper : MonoBehaviour
    {
        public GameObject lstImprovements;
        public GameObject btnImprovementPrefab;

        /// <summary>
        /// Rebuilds the list and returns the number of improvements offered.
        /// </summary>
        public int InitFromUnit(Unit unit)
        {
            int count = lstImprovements.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(lstImprovements.transform.GetChild(0).gameObject);
            }
            List<TerrainImprovementType> improvements = unit.unitHexData.GetAvailableImprovements(unit.owner);
            for (int i = 0; i < improvements.Count; i++)
            {
                GameObject go = (GameObject)Instantiate(btnImprovementPrefab);
                go.transform.SetParent(lstImprovements.transform, false);
                go.GetComponent<UIButtonImprovementHelper>().Init(improvements[i]);
                go.SetActive(true);
            }
            return improvements.Count;
        }
    }
}
