/*
 * Holds a stage name on an icon object, which stays empty until something assigns it.
 */
using UnityEngine;

public class GoeCasinoStageIcon : MonoBehaviour
{
	public string StageName = string.Empty;
}
