using UnityEngine;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// A button of the unit's circular menu, named after the UnitActionEnum action it applies.
    /// </summary>
    public class CircularMenuButton : MonoBehaviour
    {
        /// <summary>
        /// Whether the unit has this action; CircularMenu.UpdateButtonsNumber shows or hides it.
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Click: applies the action of this button's name to the selected unit.
        /// </summary>
        public void Click()
        {
            HexWorld.instance.ApplyUnitAction(name);
        }
    }
}
