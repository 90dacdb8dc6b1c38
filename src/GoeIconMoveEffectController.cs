/*
 * Flies an icon along a randomized cubic Bézier curve to a target point and reports the hit on
 * arrival. startMove stores the end point, payload and callback, pins the start to z = -1 and
 * picks two random control points near the start. Update calls move every frame, which eases t
 * toward 1 and places the object on the curve. After totalMoveTime seconds it disables itself,
 * invokes the callback with the stored data and destroys its GameObject.
 */
using UnityEngine;

public class GoeIconMoveEffectController : MonoBehaviour {

	Vector3 startPos;
	Vector3 endPos;
	Vector3 offPos, offPos1, offPos2;
	ST_BATTLE_RESULT_EFFECT_HIT_DATA reciveData;
	private float moveTimer;
	private EffectHitMessage hitMessage;

	public float totalMoveTime = 5;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		move();
	}

	private Vector3 bSplineCurve(Vector3 on1, Vector3 on2, Vector3 off, float t)
	{
		Vector3 v = new Vector3(Mathf.Pow(1 - t, 2) * on1.x + 2 * t * (1 - t) * off.x + Mathf.Pow(t, 2) * on2.x ,
			Mathf.Pow(1 - t, 2) * on1.y + 2 * t * (1 - t) * off.y + Mathf.Pow(t, 2) * on2.y ,
			0);
		return v;
	}

	/// <summary>
	/// Cubic Bézier in x and y only: (1-t)^3·on1 + 3(1-t)^2·t·off1 + 3(1-t)·t^2·off2 + t^3·on2,
	/// with z always 0.
	/// </summary>
	private Vector3 pejuCurve(Vector3 on1, Vector3 on2, Vector3 off1 , Vector3 off2 ,float t)
	{
		Vector3 v = new Vector3(Mathf.Pow(1 - t, 3) * on1.x + 3 * Mathf.Pow(1 - t, 2) * t * off1.x + 3 * (1 - t) * Mathf.Pow(t, 2) * off2.x + Mathf.Pow(t, 3) * on2.x,
			Mathf.Pow(1 - t, 3) * on1.y + 3 * Mathf.Pow(1 - t, 2) * t * off1.y + 3 * (1 - t) * Mathf.Pow(t, 2) * off2.y + Mathf.Pow(t, 3) * on2.y,
			0);
		return v;
	}

	public void startMove(ST_BATTLE_RESULT_EFFECT_HIT_DATA reciveData_ , Vector3 endPos_ , EffectHitMessage message)
	{
		reciveData = reciveData_;
		endPos = endPos_;
		hitMessage = message;

		gameObject.transform.position = new Vector3(gameObject.transform.position.x , gameObject.transform.position.y, -1);
		startPos = gameObject.transform.position;
		float randX = Random.Range(-1.5f , 1.5f);
		float randY = Random.Range(1.0f , 1.5f);
		float randOfX = Random.Range( -1.5f , 1.5f);
		float randOfY = Random.Range(-1.0f , -1.5f);
		// The first control point sits 1 to 1.5 above the start, and the second is shifted
		// downward from it, so the path rises before turning toward endPos.
		offPos1 = new Vector3(startPos.x + randX ,startPos.y + randY, 0);
		offPos2 = new Vector3(startPos.x + randX + randOfX ,startPos.y + randY + randOfY, 0);
	}

	private void move()
	{
		moveTimer += Time.deltaTime;
		if(moveTimer < totalMoveTime)
		{
			// Ease-out: t = sin(π/2 · elapsed/total), so halfway through the time t ≈ 0.707.
			float t = Mathf.Sin((Mathf.PI * moveTimer) / totalMoveTime / 2.0f);
			Vector3 pos = pejuCurve(startPos ,endPos ,offPos1,offPos2,t);
			// The curve returns z = 0, so depth is forced back to -1 each frame.
			gameObject.transform.position = new Vector3(pos.x,pos.y,-1);
		}
		else
		{
			enabled = false;
			if( hitMessage != null)
			{
				hitMessage(reciveData);
			}
			Destroy(gameObject);
		}
	}
}
