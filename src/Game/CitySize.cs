/*
 * Serializable data pairing a size value with a GameObject and its placement.
 */
using UnityEngine;

namespace DalreLor.Shared.Game {
	[System.Serializable]
	public class CitySize {

		public int size;

		public GameObject cityObject;
		public Vector3 position;
		public Vector3 rotation;
		public float scale;
	}
}
