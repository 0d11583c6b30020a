/*
 * Serializable description of one kind of map resource: its type, icon, map object, rotation flag
 * and associated improvements.
 */
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using UnityEngine;

namespace DalreLor.Shared.Game
{
	[Serializable]
	public class Resource
	{
		public string name;
		public ResourceTypeEnum resourceType;
		public Sprite icon;
		public GameObject mapObject;
		public bool randomRotation;
		public List<ResourceImprovement> improvements;
	}
}
