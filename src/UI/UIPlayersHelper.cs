using UnityEngine;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The players panel: one row per player the user has met.
    /// </summary>
    public class UIPlayersHelper : MonoBehaviour
    {
        public GameObject playerInfoObject;
        public GameObject gridPlayers;

        /// <summary>
        /// Adds the player's row and links the player to it.
        /// </summary>
        public void AddPlayerHelper(Player player)
        {
            GameObject obj = Instantiate(playerInfoObject);
            UIPlayerInfoHelper helper = obj.GetComponent<UIPlayerInfoHelper>();
            helper.player = player;
            player.playerInfoHelper = helper;
            helper.UpdateInfo();
            obj.transform.SetParent(gridPlayers.transform, false);
        }
    }
}
