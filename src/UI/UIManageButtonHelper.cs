/*
 * Switches its toggle on, then passes its city management mode and the label's current text to the
 * expansion helper.
 */
using DalreLor.MyCiv;
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public class UIManageButtonHelper : MonoBehaviour
    {
        public Toggle toggle;
        public CityManageEnum manage;
        public Text txtManage;
        public UIExpansionHelper expansionHelper;

        public void SetToggle()
        {
            toggle.isOn = true;
            expansionHelper.SetManage(manage, txtManage.text);
        }
    }
}
