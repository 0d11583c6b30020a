using System.Collections.Generic;
using UnityEngine;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Sound
{
	/// <summary>
	/// Plays the music and the named sound effects at the volumes of the settings.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		/// <summary>
		/// The manager of the current scene.
		/// </summary>
		public static SoundManager instance;

		/// <summary>
		/// Source of the music; its volume follows the music setting.
		/// </summary>
		public AudioSource music;

		/// <summary>
		/// One source per effect, each named after its effect (a weapon's, explosion's or unit's
		/// sound name).
		/// </summary>
		public List<AudioSource> effects = new List<AudioSource>();

		void Awake()
		{
			instance = this;
		}

		void Start()
		{
			// The main menu creates the settings in its Start; the volumes follow once they exist.
			if (Global.worldParam != null)
			{
				UpdateVolume();
			}
		}

		/// <summary>
		/// Plays the effect of that name and returns its source (to stop a looping sound), or null
		/// when there is no such effect.
		/// </summary>
		public AudioSource PlayEffect(string effectName)
		{
			AudioSource source = effects.Find(e => e != null && e.name == effectName);
			if (source != null)
			{
				source.volume = Global.worldParam.soundVolume / 100f;
				source.Play();
			}
			return source;
		}

		public void StopEffect(AudioSource source)
		{
			source.Stop();
		}

		/// <summary>
		/// Applies the music and sound volumes of the settings (music 0..1, sound 0..100).
		/// </summary>
		public void UpdateVolume()
		{
			if (music != null)
			{
				music.volume = Global.worldParam.musicVolume;
			}
			foreach (AudioSource source in effects)
			{
				source.volume = Global.worldParam.soundVolume / 100f;
			}
		}
	}
}
