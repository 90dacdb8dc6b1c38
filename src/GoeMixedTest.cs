/*
 * Holds a shared static and an inspector flag for mix tests; Awake is empty.
 */
using UnityEngine;

public class GoeMixedTest : MonoBehaviour {

	public static bool MixedTestActive = false;

	public bool mixedTest = false;

	void Awake () {

	}
}
