/*
 * At Start, copies each SyncAnimation state's current time onto the same-named state of this
 * object's Animation so both begin in phase.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeStageAnimationSync")]
[ExecuteInEditMode]
public class GoeStageAnimationSync : MonoBehaviour
{
	//同期するアニメーションを指定する
	public Animation SyncAnimation;

	// Use this for initialization
	void Start()
	{
		Animation anim = GetComponent<Animation>();
		if ( (bool)anim && (bool)SyncAnimation )
		{
			foreach ( AnimationState state in SyncAnimation )
			{
				float time = state.time;
				anim[ state.name ].time = time;
			}
		}
	}
}
