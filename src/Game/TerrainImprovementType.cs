/*
 * Serializable description of a terrain improvement: its yields, its icon and a linked GameObject
 * with rotation and scale settings.
 */
using DalreLor.Shared.Game;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    [System.Serializable]
    public class TerrainImprovementType
    {
        public string name;
        public TerrainImprovementTypeEnum type;
	    public Sprite icon;
	    public int food;
	    public int production;
	    public int gold;
        public int search;
        public GameObject unityObject;
        /// <summary>
        /// By default rotation is random and scale is 1 unless set otherwise.
        /// </summary>
        public bool randomRotation = true;
        public float scale = 1;
	}
}
