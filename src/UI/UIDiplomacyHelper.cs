using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.MyCiv;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The diplomacy screen. Opened for two players, the first builds an offer (treaty, gold,
    /// technologies) and sends it to the second; opened for a proposition, the user accepts or
    /// refuses what another player proposes.
    /// </summary>
    public class UIDiplomacyHelper : MonoBehaviour
    {
        public PlayersDiplomacyProposition proposition;

        public Text txtPlayer1;
        public Text txtPlayer2;
        public Text txtDiplomacy;
        public Text txtMessage;

        /// <summary>
        /// What each side gives, one item per line.
        /// </summary>
        public Text txtOffer1;
        public Text txtOffer2;

        /// <summary>
        /// Row prefab (a Button with a Text) for the technologies a side can give.
        /// </summary>
        public GameObject itemPrefab;
        public GameObject lstItems1;
        public GameObject lstItems2;

        public GameObject buttonSend;
        public GameObject buttonAccept;
        public GameObject buttonRefuse;

        /// <summary>
        /// Opens a negotiation of player1 (the proposer) with player2.
        /// </summary>
        public void Init(Player player1, Player player2)
        {
            proposition = new PlayersDiplomacyProposition()
            {
                player1 = new DiplomacyProposition() { player = player1 },
                player2 = new DiplomacyProposition() { player = player2 }
            };
            ShowItems(lstItems1, proposition.player1, player2);
            ShowItems(lstItems2, proposition.player2, player1);
            txtMessage.text = string.Empty;
            ShowButtons(true);
        }

        /// <summary>
        /// Shows another player's proposition to the user.
        /// </summary>
        public void Init(PlayersDiplomacyProposition prop)
        {
            proposition = prop;
            ShowItems(lstItems1, null, null);
            ShowItems(lstItems2, null, null);
            txtMessage.text = Translate("Proposition");
            ShowButtons(false);
        }

        /// <summary>
        /// Treaty the proposer asks for, by DiplomacyTypeEnum name; empty for none.
        /// </summary>
        public void SetTreaty(string treaty)
        {
            proposition.player1.treaty = string.IsNullOrEmpty(treaty) ? (DiplomacyTypeEnum?)null : (DiplomacyTypeEnum)Enum.Parse(typeof(DiplomacyTypeEnum), treaty);
            UpdateOffers();
        }

        /// <summary>
        /// Gold the proposer gives (at most what it has).
        /// </summary>
        public void SetGold(float value)
        {
            SetGold(proposition.player1, value);
        }

        /// <summary>
        /// Gold asked from the other player (at most what it has).
        /// </summary>
        public void AskGold(float value)
        {
            SetGold(proposition.player2, value);
        }

        /// <summary>
        /// Adds the technology to the side's offer, or takes it out again.
        /// </summary>
        public void SwitchTechnology(DiplomacyProposition side, TechnologyTypeEnum tech)
        {
            if (side.technologies.Contains(tech))
            {
                side.RemoveTechnology(tech);
            }
            else
            {
                side.AddTechnology(tech);
            }
            UpdateOffers();
        }

        /// <summary>
        /// Sends the offer; the other player decides, and an accepted deal is carried out at once.
        /// </summary>
        public void SendProposition()
        {
            PlayersDiplomacyProposition prop = proposition;
            DiplomacyPropositionResult result = prop.player2.player.ReceiveDiplomacyProposition(prop);
            if (result.result)
            {
                HexWorld.instance.AcceptDiplomacyProposition(prop, result);
            }
            Remember(result);
            Init(prop.player1.player, prop.player2.player);
            txtMessage.text = result.message;
        }

        /// <summary>
        /// The user accepts the proposition: the deal is carried out and the screen closes.
        /// </summary>
        public void AcceptProposition()
        {
            DiplomacyPropositionResult result;
            result.result = true;
            result.message = Translate("Accepted");
            result.diplomacyResult = null;
            HexWorld.instance.AcceptDiplomacyProposition(proposition, result);
            Remember(result);
            HexWorld.instance.HideDiplomacy();
        }

        /// <summary>
        /// The user refuses the proposition and the screen closes.
        /// </summary>
        public void RefuseProposition()
        {
            DiplomacyPropositionResult result;
            result.result = false;
            result.message = Translate("Rejected");
            result.diplomacyResult = null;
            Remember(result);
            HexWorld.instance.HideDiplomacy();
        }

        public void Close()
        {
            HexWorld.instance.HideDiplomacy();
        }

        /// <summary>
        /// The proposer keeps the exchange, as between two AIs: turn, proposition, answer and the
        /// count of equal answers in a row.
        /// </summary>
        private void Remember(DiplomacyPropositionResult result)
        {
            PlayerDiplomacy dipl = proposition.player1.player.GetPlayerDiplomacy(proposition.player2.player);
            dipl.lastCommunication = Global.turnNumber;
            dipl.lastProposition = proposition;
            dipl.nbSame = dipl.lastPropositionResult.result == result.result ? dipl.nbSame + 1 : 0;
            dipl.lastPropositionResult = result;
        }

        private void SetGold(DiplomacyProposition side, float value)
        {
            int gold = Mathf.Min((int)value, side.player.gold);
            if (gold > 0)
            {
                side.AddGoldProposition(gold);
            }
            else
            {
                side.RemoveGoldProposition();
            }
            UpdateOffers();
        }

        /// <summary>
        /// Lists as rows the technologies the side knows and the other player does not; no side
        /// just clears the list.
        /// </summary>
        private void ShowItems(GameObject list, DiplomacyProposition side, Player other)
        {
            int count = list.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(list.transform.GetChild(0).gameObject);
            }
            if (side == null)
            {
                return;
            }
            foreach (TechnologyType tech in side.player.technologies)
            {
                if (!other.technologies.Contains(tech))
                {
                    GameObject item = Instantiate(itemPrefab);
                    item.GetComponentInChildren<Text>().text = tech.name;
                    item.GetComponent<Button>().onClick.AddListener(() => SwitchTechnology(side, tech.type));
                    item.transform.SetParent(list.transform, false);
                }
            }
        }

        private void ShowButtons(bool negotiation)
        {
            buttonSend.SetActive(negotiation);
            buttonAccept.SetActive(!negotiation);
            buttonRefuse.SetActive(!negotiation);
            UpdateOffers();
        }

        private void UpdateOffers()
        {
            Player p1 = proposition.player1.player;
            Player p2 = proposition.player2.player;
            txtPlayer1.text = p1.name;
            txtPlayer2.text = p2.name;
            txtDiplomacy.text = Translate(p1.GetDiplomacy(p2).ToString());
            txtOffer1.text = Describe(proposition.player1);
            txtOffer2.text = Describe(proposition.player2);
        }

        /// <summary>
        /// The side's treaty, gold, technologies, cities and units, one per line.
        /// </summary>
        private string Describe(DiplomacyProposition side)
        {
            List<string> lines = new List<string>();
            if (side.treaty != null)
            {
                lines.Add(Translate(side.treaty.Value.ToString()));
            }
            if (side.gold > 0)
            {
                lines.Add(side.gold + " " + Translate("Gold"));
            }
            foreach (TechnologyTypeEnum tech in side.technologies)
            {
                lines.Add(HexWorld.instance.GetTechnologyType(tech).name);
            }
            foreach (City city in side.cities)
            {
                lines.Add(city.name);
            }
            foreach (Unit unit in side.units)
            {
                lines.Add(unit.type.name);
            }
            return string.Join("\n", lines.ToArray());
        }

        /// <summary>
        /// The key's translation, or the key itself when it has none.
        /// </summary>
        private string Translate(string key)
        {
            return HexWorld.instance.translationManager.GetTranslation(key) ?? key;
        }
    }
}
