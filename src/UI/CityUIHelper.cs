using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The label over a city on the map: name, size, owner colour, health bar and defence.
    /// Clicking it opens the city screen.
    /// </summary>
    public class CityUIHelper : MonoBehaviour
    {
        public City city;
        /// <summary>The label panel; hidden while the city is under fog or its screen is open.</summary>
        public GameObject cityInfoObject;
        public Text txtCityName;
        public Text txtCitySize;
        public Text txtDefense;
        public Image imgColor;
        public Slider sliderHealth;
        public Button btnCity;

        void Awake()
        {
            btnCity.onClick.AddListener(() => HexWorld.instance.SelectCity(this));
        }

        /// <summary>
        /// Names longer than 20 characters are cut to 17 plus "...", as on the city screen.
        /// </summary>
        public void SetCityName(string name)
        {
            if (name.Length > 20)
            {
                name = name.Substring(0, 17) + "...";
            }
            txtCityName.text = name;
        }

        public void SetCitySize(int size)
        {
            txtCitySize.text = System.Convert.ToString(size);
        }

        public void SetColor(Color color)
        {
            imgColor.color = color;
        }

        /// <summary>
        /// Shows the city's hit points against its maximum.
        /// </summary>
        public void UpdateHealthBar()
        {
            sliderHealth.maxValue = city.hpMax;
            sliderHealth.value = city.hp;
        }

        public void UpdateDefense()
        {
            txtDefense.text = System.Convert.ToString(city.defense);
        }

        public void ShowCityInfo()
        {
            cityInfoObject.SetActive(true);
        }

        public void HideCityInfo()
        {
            cityInfoObject.SetActive(false);
        }
    }
}
