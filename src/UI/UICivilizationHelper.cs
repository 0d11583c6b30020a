using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One row of the civilization list: the civilization and its leader.
    /// </summary>
    public class UICivilizationHelper : MonoBehaviour
    {
        public Civilization civilization;
        public UICivilizationDropDown dropDown;
        public int index;
        public Text txtName;
        public Text txtLeader;

        public void Init(Civilization civ)
        {
            civilization = civ;
            txtName.text = civ.name;
            txtLeader.text = civ.leaderName;
        }

        /// <summary>
        /// Row click: makes this civilization the selected one.
        /// </summary>
        public void Select()
        {
            dropDown.SelectItem(index);
        }
    }
}
