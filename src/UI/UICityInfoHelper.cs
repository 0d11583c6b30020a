/*
 * Fills a cities-panel row from the assigned city, so the city field must be set before UpdateInfo
 * runs; the row does not refresh by itself when the city changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One row of the cities panel: the city's name, size and current construction. Its button
    /// opens the city screen.
    /// </summary>
    public class UICityInfoHelper : MonoBehaviour
    {
        public City city;
        public Text txtName;
        public Text txtSize;
        public Text txtConstruction;
        public Button btnSelectCity;

        void Awake()
        {
            // The lambda reads the city field at click time, not at registration, so the city can
            // be assigned after Awake.
            btnSelectCity.onClick.AddListener(() => HexWorld.instance.SelectCity(city));
        }

        public void UpdateInfo()
        {
            txtName.text = city.name;
            txtSize.text = System.Convert.ToString(city.size);
            // Only Unit and Building show a construction name. Any other value shows the
            // translation of "Nothing", which is null if the table lacks that key.
            switch (city.constructType)
            {
                case ConstructTypeEnum.Unit:
                    txtConstruction.text = city.unitInConstruction.name;
                    break;
                case ConstructTypeEnum.Building:
                    txtConstruction.text = city.buildingInConstruction.name;
                    break;
                default:
                    txtConstruction.text = HexWorld.instance.translationManager.GetTranslation("Nothing");
                    break;
            }
        }
    }
}
