/*
 * Plain record of how one player stands toward another: diplomacy state, last proposition and its
 * result, attack preparation.
 */
using UnityEngine;

namespace DalreLor.Shared.Game
{
	public class PlayerDiplomacy
	{
		public Player player;
		public DiplomacyTypeEnum diplomacy;
		public int lastCommunication;
		public PlayersDiplomacyProposition lastProposition;
		public DiplomacyPropositionResult lastPropositionResult;
		public int nbSame;
		public bool preparingAttack;
	}
}
