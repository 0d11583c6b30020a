using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	/// <summary>
	/// A projectile: after its delay it flies from the attacker to the target, shows its explosion
	/// there, then leaves HexWorld.weaponsPlayed (the battle waits until that list is empty) and
	/// destroys itself.
	/// </summary>
	public class Weapon : MonoBehaviour
	{
		/// <summary>
		/// Seconds the flight from the attacker to the target lasts.
		/// </summary>
		public float flightTime = 0.5f;

		WeaponType _type;
		ExplosionType _explosion;
		Vector3 _from;
		Vector3 _to;
		float _delay;
		float _time;
		bool _launched;

		/// <summary>
		/// Both positions are read now, so the flight ends even if a side is destroyed meanwhile.
		/// </summary>
		public void Init(WeaponType type, GameObject from, GameObject to, ExplosionType explosion, float delay)
		{
			_type = type;
			_explosion = explosion;
			_delay = delay;
			_from = from.transform.position;
			_to = to.transform.position;
			transform.position = _from;
			transform.LookAt(_to);
		}

		void Update()
		{
			_time += Time.deltaTime;
			if (_type == null || _time < _delay)
			{
				return;
			}
			if (!_launched)
			{
				_launched = true;
				HexWorld.instance.soundManager.PlayEffect(_type.sound);
			}
			float t = (_time - _delay) / flightTime;
			transform.position = Vector3.Lerp(_from, _to, t);
			if (t >= 1)
			{
				if (_explosion != null)
				{
					HexWorld.instance.PlayExplosion(_explosion.explosionType, _to);
				}
				HexWorld.instance.weaponsPlayed.Remove(this);
				Destroy(gameObject);
			}
		}
	}
}
