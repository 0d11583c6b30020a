/*
 * Fills one row of the trade board from a CommercialExchange. The row shows translated labels,
 * both city names, the turn count, the gold, production, food and search amounts of each side, and
 * up to four resource icons per side. Init runs once when the row is created and keeps the
 * exchange in commExchange. UpdateInfo later rereads only the city names and turn count from it.
 * The amounts and icons keep the values Init gave them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    public class UICommInfoHelper : MonoBehaviour {

        /// <summary>
        /// Set by Init and reread by UpdateInfo, so UpdateInfo must not run before Init.
        /// </summary>
        public CommercialExchange commExchange;
        public Text txtFrom;

        public Text txtTo;

        public Text txtFromCity;
        public Text txtToCity;

        public Text txtTurns;
        public Text txtNbTurns;

        public Text txtGold;
        public Text txtProduction;
        public Text txtFood;
        public Text txtSearch;

        /// <summary>
        /// Four icon slots for the from city's resources, filled in list order. Slots left unused
        /// are destroyed in Init.
        /// </summary>
        public Image imgResource1;
        public Image imgResource2;
        public Image imgResource3;
        public Image imgResource4;


        public Text txtGold2;
        public Text txtProduction2;
        public Text txtFood2;
        public Text txtSearch2;

        /// <summary>
        /// The same four slots for the to city, handled by the second switch in Init.
        /// </summary>
        public Image imgResource5;
        public Image imgResource6;
        public Image imgResource7;
        public Image imgResource8;

        public void Init(CommercialExchange comm)
        {
            commExchange = comm;
            txtFrom.text = HexWorld.instance.translationManager.GetTranslation("From :");
            txtTo.text = HexWorld.instance.translationManager.GetTranslation("To :");
            txtTurns.text = HexWorld.instance.translationManager.GetTranslation("Turns");

            // The row reads its names through fromCity.city and toCity.city, and reads its amounts
            // and resources directly from fromCity and toCity.
            txtFromCity.text = comm.fromCity.city.name;
            txtToCity.text = comm.toCity.city.name;
            txtNbTurns.text = Convert.ToString(comm.nbTurns);

            txtGold.text = Convert.ToString(comm.fromCity.gold);
            txtProduction.text = Convert.ToString(comm.fromCity.production);
            txtFood.text = Convert.ToString(comm.fromCity.food);
            txtSearch.text = Convert.ToString(comm.fromCity.search);

            txtGold2.text = Convert.ToString(comm.toCity.gold);
            txtProduction2.text = Convert.ToString(comm.toCity.production);
            txtFood2.text = Convert.ToString(comm.toCity.food);
            txtSearch2.text = Convert.ToString(comm.toCity.search);
            
            // Slots follow the order of the resources list. For example, a count of 2 sets slots 1
            // and 2 from resources[0] and resources[1] and destroys slots 3 and 4. A count above 4
            // matches no case, so all four slots keep their prefab sprite and no resource is
            // shown.
            switch (comm.fromCity.resources.Count)
            {
                case 0:
                    // DestroyObject removes the image's whole GameObject, so an unused slot is
                    // gone from the row rather than left blank.
                    DestroyObject(imgResource1.gameObject);
                    DestroyObject(imgResource2.gameObject);
                    DestroyObject(imgResource3.gameObject);
                    DestroyObject(imgResource4.gameObject);
                    break;
                case 1:
                    imgResource1.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[0]);
                    DestroyObject(imgResource2.gameObject);
                    DestroyObject(imgResource3.gameObject);
                    DestroyObject(imgResource4.gameObject);
                    
                    break;
                case 2:
                    imgResource1.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[0]);
                    imgResource2.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[1]);
                    DestroyObject(imgResource3.gameObject);
                    DestroyObject(imgResource4.gameObject);
                    break;
                case 3:
                    imgResource1.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[0]);
                    imgResource2.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[1]);
                    imgResource3.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[2]);
                    DestroyObject(imgResource4.gameObject);
                    break;
                case 4:
                    imgResource1.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[0]);
                    imgResource2.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[1]);
                    imgResource3.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[2]);
                    imgResource4.sprite = HexWorld.instance.GetResourceIcon(comm.fromCity.resources[3]);
                    break;
            }

            // Mirrors the switch above for the to city, using slots 5 to 8. For example, 3
            // resources set slots 5 to 7 and destroy slot 8.
            switch (comm.toCity.resources.Count)
            {
                case 0:
                    DestroyObject(imgResource5.gameObject);
                    DestroyObject(imgResource6.gameObject);
                    DestroyObject(imgResource7.gameObject);
                    DestroyObject(imgResource8.gameObject);
                    break;
                case 1:
                    imgResource5.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[0]);
                    DestroyObject(imgResource6.gameObject);
                    DestroyObject(imgResource7.gameObject);
                    DestroyObject(imgResource8.gameObject);

                    break;
                case 2:
                    imgResource5.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[0]);
                    imgResource6.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[1]);
                    DestroyObject(imgResource7.gameObject);
                    DestroyObject(imgResource8.gameObject);
                    break;
                case 3:
                    imgResource5.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[0]);
                    imgResource6.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[1]);
                    imgResource7.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[2]);
                    DestroyObject(imgResource8.gameObject);
                    break;
                case 4:
                    imgResource5.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[0]);
                    imgResource6.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[1]);
                    imgResource7.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[2]);
                    imgResource8.sprite = HexWorld.instance.GetResourceIcon(comm.toCity.resources[3]);
                    break;
            }
        }

        /// <summary>
        /// Refreshes only the names and the turn count from commExchange. Changes to the traded
        /// amounts or resources after Init are not shown.
        /// </summary>
        public void UpdateInfo()
        {
            txtFromCity.text = commExchange.fromCity.city.name;
            txtToCity.text = commExchange.toCity.city.name;
            txtNbTurns.text = Convert.ToString(commExchange.nbTurns);
        }
    }
}
