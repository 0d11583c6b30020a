/*
 * Serializable urban improvement definition: name, enum kind, icon, four yields, gold maintenance
 * and a ratio value.
 */
using UnityEngine;

namespace DalreLor.Shared.Game
{
    [System.Serializable]
    public class UrbanImprovementType
    {
        public string name;
        public UrbanImprovementTypeEnum type;
        public Sprite icon;

        public int food;
        public int production;
        public int gold;
        public int search;
        public int goldMaintenance;
        public int ratio;
    }
}
