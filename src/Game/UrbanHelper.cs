/*
 * Routes requests to add, update and remove urban improvements to the HexUrban configured for each
 * urban improvement type. Each call looks up the first UrbanUnityInfo whose type matches. Types
 * that have no entry are silently ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using DalreLor.Shared.Hex;

namespace DalreLor.Shared.Game
{
    public class UrbanHelper : MonoBehaviour
    {
        public List<UrbanUnityInfo> urbans;

        public void AddUrban(int x, int y, UrbanImprovementTypeEnum type)
        {
            // List.Find returns the first match, so any later duplicate entries for the same type
            // are never used.
            var urban = this.urbans.Find(u => u.urbanType == type);
            if (urban != null)
            {
                urban.hexUrban.AddUrban(x, y);
            }
        }

        public void UpdateUrban(UrbanImprovementTypeEnum type, List<HexData> hexesToUpdate)
        {
            var urban = this.urbans.Find(u => u.urbanType == type);
            if (urban != null)
            {
                urban.hexUrban.UpdateUrban(hexesToUpdate);
            }
        }

        public void RemoveUrban(int x, int y)
        {
            // The type comes from the hex's current urban improvement, so this must run before
            // that improvement is cleared. Hexes without an improvement are skipped.
            var hex = HexWorld.instance.GetHexData(x, y);
            if (hex.urbanImprovement != null)
            {
                var urban = this.urbans.Find(u => u.urbanType == hex.urbanImprovement.type);
                if (urban != null)
                {
                    urban.hexUrban.RemoveUrban(hex);
                }
            }
        }
    }

    /// <summary>
    /// Pairs an urban type with the HexUrban that handles it.
    /// </summary>
    [System.Serializable]
    public class UrbanUnityInfo
    {
        public UrbanImprovementTypeEnum urbanType;
        public HexUrban hexUrban;
    }
}
