// Stand-in for Unity's Animator, legacy Animation and AnimationClip: nothing is animated; Animator keeps its bool parameters, its states have played through, and Animation knows what plays.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animation asset, known by name.</summary>
	public sealed class AnimationClip : Object
	{
	}

	/// <summary>Drives an animation state machine through named parameters.</summary>
	public class Animator : Behaviour
	{
		/// <summary>The names of the ids StringToHash gave.</summary>
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		/// <summary>The bool parameters that are true, by name, as the Animator window shows them ticked.</summary>
		public readonly List<string> boolsOn = new List<string>();

		/// <summary>The parameter id of a name (its CRC-32).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			names[(int)~crc] = name;
			return (int)~crc;
		}

		public void SetBool(int id, bool value)
		{
			string name = names.TryGetValue(id, out string n) ? n : id.ToString();
			boolsOn.Remove(name);
			if (value)
				boolsOn.Add(name);
		}

		/// <summary>The current state of a layer: with no clip data, it has played through once and does not loop.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = 1f };
		}

		/// <summary>No transition takes time, as no clip data is kept.</summary>
		public bool IsInTransition(int layerIndex)
		{
			return false;
		}
	}

	/// <summary>Where a layer's state stands: whether it loops and how many times it has played through.</summary>
	public struct AnimatorStateInfo
	{
		public bool loop;
		public float normalizedTime;
	}

	/// <summary>Legacy animation player: Play runs the named animation until the frame ends, as no clip data is kept.</summary>
	public class Animation : Behaviour
	{
		float _until = float.NegativeInfinity;

		/// <summary>True from Play until the next frame.</summary>
		public bool isPlaying { get { return Time.time < _until; } }

		/// <summary>Plays the named animation; it ends with the current frame.</summary>
		public bool Play(string animation)
		{
			_until = Time.time + Time.deltaTime * 0.5f;
			return true;
		}
	}
}
