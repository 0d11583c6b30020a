/*
 * Plain data holders: a player action pairs a serializable action type with a target player and a
 * turn count.
 */
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.Game
{
    public class PlayerAction
    {
        
        public PlayerActionType actionType;
        public Player target;
        public int nbTurns;

        
    }

    [System.Serializable]
    public class PlayerActionType
    {
        public string name;
        public PlayerActionTypeEnum type;
    }
}
