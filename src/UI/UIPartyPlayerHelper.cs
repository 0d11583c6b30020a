using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One player row of the party lobby.
    /// </summary>
    public class UIPartyPlayerHelper : MonoBehaviour
    {
        public PlayerControlEnum control;
        public Player player;
        public Text txtName;

        /// <summary>
        /// Shows the player's name, or its control (Human or IA) while no player is attached.
        /// </summary>
        void Start()
        {
            txtName.text = player != null ? player.name : control.ToString();
        }
    }
}
