/*
 * Serializable pairing of a name and notification enum value with a button.
 */
using UnityEngine;
using System;

namespace DalreLor.Shared.Game {
	[Serializable]
	public class NotificationType  {
		public string name;
		public NotificationTypeEnum type;
		public GameObject button;
	}
}
