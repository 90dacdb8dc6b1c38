/*
 * While its stage is the manager's current stage, sets each background layer's z every frame to
 * its position from Awake plus the camera's z offset from BGCenter, clamped to ±BGLimitCameraVal
 * and scaled by that layer's BGMoveVal.
 */
using UnityEngine;


[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenWaveBGScroller")]
public class BriterenWaveBGScroller : MonoBehaviour
{
	public GoeStage2 myStage;
	public GameObject[] BG;
	public float[] BGMoveVal;
	public Transform BGCenter;

	public float BGLimitCameraVal = 60;

	private float[] DefaultBGPos;

	NorvaLix.BGType BGType;

	void Awake()
	{
		if(BG.Length > 0)
		{
			DefaultBGPos = new float[BG.Length];

			for(int i = 0; i < BGMoveVal.Length; i++)
			{
				DefaultBGPos[i] = BG[i].transform.position.z;
			}
		}

	}

	void Update()
	{
		if(NorvaLixManager.Instance == null)
		{
			return;
		}

		if(!IsActive())
		{
			return;
		}

		Goe2DCameraController camscr = NorvaLixManager.Instance.GetCameraScr();

		Camera scrcam = camscr.GetCamera();
		if(scrcam == null)
		{
			return;
		}

		Vector3 cam = camscr.GetTransform().position;

		if(BGCenter == null)
		{
			return;
		}

		Vector3 bgcenter = BGCenter.position;

		for(int i = 0; i < BG.Length; i++)
		{
			// Layers with a zero rate keep their position.
			if(BG[i] && BGMoveVal[i] != 0f)
			{
				Vector3 newOffset = BG[i].transform.position;

				float val = cam.z - bgcenter.z;

				val = Mathf.Clamp(val, -BGLimitCameraVal, BGLimitCameraVal);

				// Example: default z 20, camera 30 ahead of center, rate 0.5 gives 35; with the
				// camera 100 ahead the offset clamps to 60, giving 50.
				newOffset.z = ( DefaultBGPos[i] + val * BGMoveVal[i]); 

				BG[i].transform.position = newOffset;
			}
		}
	}

	/// <summary>
	/// エディター用　よく編集することになるので
	/// </summary>
	void editorSetup()
	{
		myStage = GetComponent<GoeStage2>();
		if(myStage == null)
		{
			myStage = GetComponent<GoeStage3>();
		}
	}

	/// <summary>
	/// このオブジェクトは使用中か？
	/// </summary>
	private bool IsActive()
	{
		// Returns false without a stage, so unassigned scrollers stay idle.
		if(myStage == null)
		{
			return false;
		}
		if(NorvaLixManager.Instance && myStage ==  NorvaLixManager.Instance.nowStageScr)
		{
			return true;
		}
		return false;
	}

}
