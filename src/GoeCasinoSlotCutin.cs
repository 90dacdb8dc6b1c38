/*
 * Plays animation id 0 on every listed panel; the component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeCasinoSlotCutin : MonoBehaviour {

	public GoeCasinoAnimation[] panelMeshs = null;
	
	// Fega Game Play
	public void Play()
	{
		for (int i = 0; i < panelMeshs.Length; i++)
            panelMeshs[i].Play(0);
	}

}
