/*
 * Serializable pair of an ID and a Weapon value, nested in an empty component.
 */
using System;
using UnityEngine;

public class GoeNPCWeaponClass : MonoBehaviour
{
	[Serializable]
	public class NPCWeaponStr
	{
		public int ID;

		public int Weapon;
	}
}
