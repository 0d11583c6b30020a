using System;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A projectile kind: the object flown to the target (it carries a Weapon) and the sound of the
	/// launch.
	/// </summary>
	[Serializable]
	public class WeaponType
	{
		public string name;
		public WeaponTypeEnum type;
		public GameObject unityObject;
		public string sound;
	}
}
