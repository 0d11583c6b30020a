/*
 * Builds the player list for a new game, with a cap of 8 entries. Each entry instantiates
 * networkPlayerPrefab under gridPlayers with its control type and player, and the count label is
 * updated. ClearPlayers, also run by Init, empties the grid and resets the count.
 */
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;
using System;

namespace DalreLor.Shared.UI
{
    public class UICreateParty : MonoBehaviour
    {
        public Text txtNumPlayers;
        /// <summary>
        /// Kept equal to the number of entries added since the last ClearPlayers. txtNumPlayers
        /// shows it.
        /// </summary>
        public int nbPlayers=0;
        public GameObject networkPlayerPrefab;
        public GameObject gridPlayers;

        public void Init()
        {
            ClearPlayers();
        }

        public UIPartyPlayerHelper AddPlayer(PlayerControlEnum control, Player player)
        {
            // Returns null without adding anything once 8 players exist, so callers that use the
            // helper must check for null.
            if (nbPlayers >= 8) return null;
            GameObject newPlayer = Instantiate(networkPlayerPrefab);
            UIPartyPlayerHelper helper = newPlayer.GetComponent<UIPartyPlayerHelper>();
            helper.control = control;
            helper.player = player;
            newPlayer.transform.SetParent(gridPlayers.transform, false);
            nbPlayers++;
            txtNumPlayers.text = Convert.ToString(nbPlayers);
            return helper;
        }

        public void AddAIPlayer()
        {
            AddPlayer(PlayerControlEnum.IA, null);
        }

        public void AddHumanPlayer()
        {
            AddPlayer(PlayerControlEnum.Human, null);
        }

        public void ClearPlayers()
        {
            int count = gridPlayers.transform.childCount;
            for (int i = 0; i < count;i++)
            {
                // childCount is read once before the loop, and child 0 is removed on each pass.
                // DestroyImmediate detaches it at once, so the next child moves to index 0.
                DestroyImmediate(gridPlayers.transform.GetChild(0).gameObject);
            }
            nbPlayers = 0;
            txtNumPlayers.text = "0";
        }
    }
}
