/*
 * Serializable settings for an explosion kind: its object, position flag, sound, repeat count and
 * scale.
 */
using UnityEngine;
using System;

namespace DalreLor.Shared.Game {
	[Serializable]
	public class ExplosionType {

		public string name;

		public ExplosionTypeEnum explosionType;

		public GameObject unityExplosion;

		public bool randomPosition;

		public string sound;
		public int repeatTime=1;

		public float scale=1;
	}
}
