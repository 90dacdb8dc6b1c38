/*
 * Starts frame animation 0 on every panel mesh each time Play is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BriterenCasinoAnimSlotCutin : GoeCasinoAnimBase
{
	public GoeCasinoFrameAnimation[] panelMeshs;

	public void Play ()
	{
		for (int i = 0; i < panelMeshs.Length; ++i) {
			panelMeshs [i].Play (0);
		}
	}
}
