/*
 * Search origin marker whose Radius caps the supporter's random moves.
 */
using UnityEngine;

public class GoeSearchPoint : MonoBehaviour {
	public int Radius = 200;
}
