using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The city screen's management panel: one toggle per manage mode and the label of the chosen
    /// one.
    /// </summary>
    public class UIExpansionHelper : MonoBehaviour
    {
        public Text txtManage;
        public UIManageButtonHelper btnBalanced;
        public UIManageButtonHelper btnCustom;
        public UIManageButtonHelper btnExpansion;
        public UIManageButtonHelper btnProduction;
        public UIManageButtonHelper btnGold;

        /// <summary>
        /// Switches the other toggles off, applies the mode to the selected city and redraws its
        /// worked tiles and numbers.
        /// </summary>
        public void SetManage(CityManageEnum manage, string label)
        {
            txtManage.text = label;
            btnBalanced.toggle.isOn = (manage == CityManageEnum.Balanced);
            btnCustom.toggle.isOn = (manage == CityManageEnum.Custom);
            btnExpansion.toggle.isOn = (manage == CityManageEnum.Expansion);
            btnProduction.toggle.isOn = (manage == CityManageEnum.Production);
            btnGold.toggle.isOn = (manage == CityManageEnum.Gold);

            InCityUIHelper inCityUIHelper = HexWorld.instance._inCityUIHelper;
            if (inCityUIHelper.citySelected == null)
            {
                return;
            }
            inCityUIHelper.citySelected.SetManage(manage);
            inCityUIHelper.RefreshWorkingTerrains();
        }
    }
}
