using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// A ring of buttons around a unit, grouped in categories; only the visible buttons are laid
    /// out, evenly spaced.
    /// </summary>
    public class CircularMenu : MonoBehaviour
    {
        public List<CircularMenuCategory> menuCategories = new List<CircularMenuCategory>();

        /// <summary>
        /// Distance of the buttons from the centre.
        /// </summary>
        public float radius = 40;

        /// <summary>
        /// Shows the visible buttons and hides the others, spreading the visible ones over the
        /// circle (the first at the top).
        /// </summary>
        public void UpdateButtonsNumber()
        {
            foreach (CircularMenuCategory category in menuCategories)
            {
                List<CircularMenuButton> visibles = category.buttons.FindAll(b => b.isVisible);
                foreach (CircularMenuButton button in category.buttons)
                {
                    button.gameObject.SetActive(button.isVisible);
                }
                for (int i = 0; i < visibles.Count; i++)
                {
                    float angle = 2 * Mathf.PI * i / visibles.Count;
                    visibles[i].transform.localPosition = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, 0);
                }
            }
        }

        /// <summary>
        /// Opens the menu. The animate flag asks for an opening animation; this menu has none, as no
        /// caller asks for one.
        /// </summary>
        public void ShowMenu(bool animate)
        {
            gameObject.SetActive(true);
        }

        public void HideMenu(bool animate)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A group of buttons of the circular menu.
    /// </summary>
    [Serializable]
    public class CircularMenuCategory
    {
        public string name;
        public List<CircularMenuButton> buttons = new List<CircularMenuButton>();

        public void HideAllButtons()
        {
            foreach (CircularMenuButton button in buttons)
            {
                button.isVisible = false;
            }
        }

        public List<CircularMenuButton> GetAllButtons()
        {
            return buttons;
        }
    }
}
