/*
 * Asks the main menu to save this component's language, only when it differs from the current one
 * and a menu is assigned.
 */
using DalreLor.MyCiv;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    public class UILanguageHelper : MonoBehaviour
    {
        public string language;
        public UIMainMenu mainMenu;

        public void ChangeLanguage()
        {
            if (Global.worldParam.language != language && mainMenu != null)
            {
                mainMenu.SaveLanguage(language);
            }
        }
    }
}
