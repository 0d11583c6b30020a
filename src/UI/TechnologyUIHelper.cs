using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The technology screen: lists what the player can research now (known prerequisites, not
    /// yet known); choosing a row makes it the player's current research.
    /// </summary>
    public class TechnologyUIHelper : MonoBehaviour
    {
        public Player player;

        /// <summary>
        /// The technology chosen on this screen (the current research when it opens).
        /// </summary>
        public TechnologyType selectedSearch;

        /// <summary>
        /// Row prefab: a Button with a Text.
        /// </summary>
        public GameObject technologyItemPrefab;
        public GameObject lstTechnologies;
        public Text txtCurrentSearch;

        public void Init(Player player)
        {
            this.player = player;
            selectedSearch = player.currentSearch;
            UpdateCurrentSearch();

            int count = lstTechnologies.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(lstTechnologies.transform.GetChild(0).gameObject);
            }

            foreach (TechnologyType tech in player.GetAvailableSearches())
            {
                GameObject item = Instantiate(technologyItemPrefab);
                item.name = tech.type.ToString();
                item.GetComponentInChildren<Text>().text = tech.name + " (" + HexWorld.instance.GetNumTurnsToSearchTechnology(player, tech) + " " + HexWorld.instance.translationManager.GetTranslation("turns") + ")";
                item.GetComponent<Button>().onClick.AddListener(() => SelectTechnology(tech));
                item.transform.SetParent(lstTechnologies.transform, false);
            }
        }

        /// <summary>
        /// Makes the technology the player's current research; the points already gathered stay.
        /// </summary>
        public void SelectTechnology(TechnologyType tech)
        {
            selectedSearch = tech;
            player.currentSearch = tech;
            UpdateCurrentSearch();
            HexWorld.instance.UpdateResources();
        }

        private void UpdateCurrentSearch()
        {
            txtCurrentSearch.text = player.currentSearch.name;
        }
    }
}
