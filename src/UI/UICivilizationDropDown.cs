using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The main menu's civilization list: the selected item is the civilization the player starts
    /// with (Global.civSelected).
    /// </summary>
    public class UICivilizationDropDown : MonoBehaviour
    {
        /// <summary>
        /// Parent of the item rows; shown while the list is open.
        /// </summary>
        public GameObject lstItems;

        public Text txtSelected;

        public int selectedIndex = -1;

        private List<GameObject> _items = new List<GameObject>();

        /// <summary>
        /// Adds a row made from the prefab (which carries UICivilizationHelper) and returns it.
        /// </summary>
        public GameObject AddItem(GameObject prefab)
        {
            GameObject item = Instantiate(prefab);
            UICivilizationHelper helper = item.GetComponent<UICivilizationHelper>();
            helper.dropDown = this;
            helper.index = _items.Count;
            item.transform.SetParent(lstItems.transform, false);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Selects the row at index, makes its civilization the player's, and closes the list.
        /// </summary>
        public void SelectItem(int index)
        {
            selectedIndex = index;
            UICivilizationHelper helper = _items[index].GetComponent<UICivilizationHelper>();
            Global.civSelected = helper.civilization;
            txtSelected.text = helper.civilization.name;
            lstItems.SetActive(false);
        }

        /// <summary>
        /// Opens or closes the list.
        /// </summary>
        public void ShowHideItems()
        {
            lstItems.SetActive(!lstItems.activeSelf);
        }
    }
}
