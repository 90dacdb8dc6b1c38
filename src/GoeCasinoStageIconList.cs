/*
 * Holds a string-keyed table of Vector3 positions, created empty together with the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoeCasinoStageIconList : MonoBehaviour
{
	public Dictionary<string, Vector3> CasinoStageIconList = new Dictionary<string, Vector3>();
}
