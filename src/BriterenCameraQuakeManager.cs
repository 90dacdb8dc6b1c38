/*
 * Produces a decaying camera shake: SetCameraQuake starts it, Update moves a random back-and-forth
 * offset on x and y each frame, and GetCameraQuake weakens that offset with distance from the
 * impact point. Awake saves the attenuation settings and ResetParams restores them.
 */
using UnityEngine;

public class BriterenCameraQuakeManager : MonoBehaviour
{
	//各パラメータ
	private Vector3 max = Vector3.zero;
	public Vector3 quakePower	= new Vector3(0.0f,0.8f,0.2f);		//各軸の最大値
	private float range;
	private float	endTime		= 0.0f;						//トータル時間
	private float	nowTime		= 0.0f;						//現在時間

	//到達点
	private Vector3 nowValue		= Vector3.zero;
	private Vector3 nextValue		= Vector3.zero;
	private Vector3 oldValue		= Vector3.zero;

	//振る動く時間
	private Vector3 nextImpactTime	= Vector3.zero;
	private Vector3 nowImpactTime	= Vector3.zero;
	
	private Vector3 impactPos = Vector3.zero;

	//アッテネーションの要素
	public float attnMinLength		= 10.0f;		//最短距離	(ベース距離)
	public float attnMaxLength		= 100.0f;	//最長距離	(ベース距離)
	public float attnPowPower		= 6.0f;			//減衰のべき乗数
	private float originMinLength;
	private float originMaxLength;
	private float originPowPower;
	
	// シングルトン
	private static BriterenCameraQuakeManager instance = null;
	public static BriterenCameraQuakeManager Instance {
		get{
			// Outside play mode this returns null; otherwise it falls back to a scene search if
			// Awake has not set the instance yet.
			if(!Application.isPlaying){
				return null;
			}
			if(instance == null){
				instance = FindObjectOfType(typeof(BriterenCameraQuakeManager)) as BriterenCameraQuakeManager;
			}
			return instance;
		}
	}
	
	void Awake () {
		instance = this;
		Init();
 	}
	
	void Init() {
		originMinLength = attnMinLength;
		originMaxLength = attnMaxLength;
		originPowPower = attnPowPower;
	}
	
	public void ResetParams() {
		attnMinLength = originMinLength;
		attnMaxLength = originMaxLength;
		attnPowPower = originPowPower;
	}
	
	void OnDestroy() {
		instance = null;
	}
	
	void Update () {
		//カメラクエイクの処理
		if(endTime > 0.0f) {
			nowTime += Time.deltaTime;
			float rate;
			
			bool end = false;
			if(nowTime >= endTime) {
				rate = 1.0f;
				end = true;
			}else {
				rate = (nowTime / endTime);
			}
			
			// Only axes 0 and 1 (x and y) are animated, so the z of the offset stays zero.
			for(int i = 0; i < 2; ++i) {
				//加速処理
				float addValue = max[i] * Mathf.Pow((1.0f - rate), attnPowPower);
				nowImpactTime[i] += Time.deltaTime;
				float ease = 0.0f;
				if(nowImpactTime[i] > nextImpactTime[i]) {
					ease = 1.0f;
				}else {
					// A zero nextImpactTime, as right after SetCameraQuake, takes the first branch
					// and picks a new target at once.
					ease = nowImpactTime[i] / nextImpactTime[i];
				}
				nowValue[i] = oldValue[i] * (1.0f - ease)  +  nextValue[i] * ease;
				if(nowImpactTime[i] > nextImpactTime[i]) {
					float randomValue = Random.Range(0, 1.0f);
					// Swing length grows with rate, from 0.02 s at the start up to 0.12 s near the
					// end, then is capped at 0.1 s.
					nextImpactTime[i] = 0.02f + rate * randomValue * 0.1f;
					if(nextImpactTime[i] > 0.1f) {
						nextImpactTime[i] = 0.1f;
					}
					nowImpactTime[i] = 0.0f;
					oldValue[i] = nowValue[i];
					float rate2 = 0.5f + Random.Range(0, 1.0f);
					// The next target has the opposite sign of the current offset, at 0.5 to 1.5
					// times the amplitude, so the shake alternates direction.
					if(nowValue[i] < 0.0f) {
						nextValue[i] = addValue * rate2;
					}else {
						nextValue[i] = -addValue * rate2;
					}
				}
			}
			if(end) {
				max = Vector3.zero;
				endTime = 0.0f;
				nowTime = 0.0f;
				
				nowValue = Vector3.zero;
				nextImpactTime = Vector3.zero;
				impactPos = Vector3.zero;
			}
		}else {
			nowValue = Vector3.zero;
		}
 	}
	
	//振動強さ(X,Y)、振動時間、座標
	public void SetCameraQuake(float quakeRange, float quakeTime, Vector3 pos) {
		range = quakeRange;
		// quakeRange scales both the peak amplitude and the attenuation distances used in
		// GetCameraQuake.
		max = quakePower * quakeRange;
		endTime = quakeTime;
		nowTime = 0.0f;
		impactPos = pos;
		
		nowValue = Vector3.zero;
		oldValue = Vector3.zero;
		nextValue = Vector3.zero;
		nextImpactTime = Vector3.zero;
		nowImpactTime = Vector3.zero;
	}
	
	public Vector3 GetCameraQuake(Vector3 pos) {
		if(endTime <= 0.0f) {
			return Vector3.zero;
		}
		//距離
		Vector3 length = impactPos - pos;
		// The x distance is ignored, so only y and z separation weakens the shake.
		length.x = 0.0f;
		float distance = length.magnitude;
		float minL = (range * attnMinLength);
		float maxL = (range * attnMaxLength);
		//最短距離はが１．０最長はゼロ
		float rate = 1.0f;
		if(distance >= maxL) {
			rate = 0.0f;
		}else if(distance >= minL){
			// Linear falloff between range × attnMinLength and range × attnMaxLength: range 1, min
			// 10, max 100 and distance 55 give rate 0.5.
			rate = 1.0f - ((distance - minL) / (maxL - minL));
		}
		rate = Mathf.Clamp01(rate);
		
		return nowValue * rate;
	}
	
	public void StopCameraQuake() {
		max = Vector3.zero;
		endTime = 0.0f;
		nowTime = 0.0f;
		
		nowValue = Vector3.zero;
		nextImpactTime = Vector3.zero;
		impactPos = Vector3.zero;
	}
	
}
