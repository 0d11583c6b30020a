using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One row of the troops panel: the unit's name and hit points. Its button selects the unit and
    /// moves the camera to it.
    /// </summary>
    public class UITroopInfoHelper : MonoBehaviour
    {
        public Unit unit;
        public Text txtName;
        public Text txtHp;
        public Button buttonSelectUnit;

        void Awake()
        {
            buttonSelectUnit.onClick.AddListener(() => HexWorld.instance.SelectUnitAndSeeIt(unit));
        }

        public void UpdateInfo()
        {
            txtHp.text = unit.currentHitPoints + " / " + unit.hitPoints;
        }
    }
}
