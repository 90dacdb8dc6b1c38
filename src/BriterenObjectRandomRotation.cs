/*
 * Spins a transform every frame around a random world axis or one of its local axes. The speed, in
 * degrees per second, is picked once in Start between rotationSpeedMin and rotationSpeedMax, and
 * the starting orientation can optionally be randomized. Without an assigned target, the component
 * rotates its own transform.
 */
using UnityEngine;

// オブジェクトのポーズを変更
[AddComponentMenu("ZenviTia/Kerihime2/Misc/BriterenObjectRandomRotation")]
public class BriterenObjectRandomRotation : MonoBehaviour 
{
	// 回転速度
	private float rotationSpeed;
	// 回転速度ランダム下限
	public float rotationSpeedMin = 360.0f;
	// 回転速度ランダム上限
	public float rotationSpeedMax = 360.0f;

	// 回転軸タイプ
	public enum AxisType : int
	{
		WorldRandom = 0,// ワールド空間のランダム軸
		LocalX,			// X軸を回す
		LocalY,			// Y軸を回す
		LocalZ,			// Z軸を回す
	}
	public AxisType axisType = AxisType.WorldRandom;

	// 始動時回転角をランダムにする
	public bool startRandom = false;

	// 回転対象(未設定はTransform)
	public Transform rotationTarget = null;
	
	// 回転軸
	private Vector3 rotationAxis;

	void Start ()
	{
		if (rotationTarget == null)
		{
			rotationTarget = transform;
		}

		if (startRandom)
		{
			rotationTarget.rotation = Random.rotation;
		}

		// The float Range includes both ends, so the default 360/360 gives exactly 360 degrees per
		// second.
		rotationSpeed = Random.Range(rotationSpeedMin, rotationSpeedMax);
		// The random axis is picked once and is used only in WorldRandom mode.
		rotationAxis = Random.insideUnitSphere;
	}

	//
	// 毎フレーム呼ばれるUpdate関数
	//
	// @return none.
	//
	void Update()
	{
		if (rotationTarget != null)
		{
			if (axisType == AxisType.WorldRandom)
			{
				// Scaling by deltaTime keeps the speed independent of frame rate. For example, 360
				// deg/s over a 0.02 s frame turns the target 7.2 degrees.
				rotationTarget.Rotate(rotationAxis, rotationSpeed * Time.deltaTime, Space.World);
			}
			else if (axisType == AxisType.LocalX)
			{
				rotationTarget.Rotate(rotationSpeed * Time.deltaTime, 0.0f, 0.0f, Space.Self);
			}
			else if (axisType == AxisType.LocalY)
			{
				rotationTarget.Rotate(0.0f, rotationSpeed * Time.deltaTime, 0.0f, Space.Self);
			}
			else if (axisType == AxisType.LocalZ)
			{
				rotationTarget.Rotate(0.0f, 0.0f, rotationSpeed * Time.deltaTime, Space.Self);
			}
		}
	}
}
