using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One row of the players panel: the player's name, colour and relation with the user. Its
    /// button opens diplomacy with that player.
    /// </summary>
    public class UIPlayerInfoHelper : MonoBehaviour
    {
        public Player player;
        public Text txtName;
        public Text txtDiplomacy;
        public Image imgColor;
        public Button btnDiplomacy;

        void Awake()
        {
            btnDiplomacy.onClick.AddListener(ShowDiplomacy);
        }

        public void UpdateInfo()
        {
            txtName.text = player.name;
            imgColor.color = player.color;
            txtDiplomacy.text = HexWorld.instance.translationManager.GetTranslation(Global.userPlayer.GetDiplomacy(player).ToString());
        }

        /// <summary>
        /// Closes the panel and opens diplomacy between the user and this player.
        /// </summary>
        public void ShowDiplomacy()
        {
            HexWorld.instance.HideUIPlayers();
            HexWorld.instance.ShowDiplomacy(Global.userPlayer, player);
        }
    }
}
