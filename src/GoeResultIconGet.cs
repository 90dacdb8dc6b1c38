/*
 * ST_ICON_DATA wraps a number, compares by that number, and treats a nonzero number as true.
 * GoeResultIcon shows its number in a child label and eases its local position toward a target. It
 * also registers its child widgets with a UIPanel and can launch a homing copy that reports back
 * with the number.
 */
using UnityEngine;

public struct ST_ICON_DATA
{
	public int num;
	public ST_ICON_DATA(int num_) {
		num = num_;
	}
	
	public override bool Equals(object obj)
	{
		if (obj == null || GetType() != obj.GetType()) {
			return false;
		}
		ST_ICON_DATA p = (ST_ICON_DATA)obj;
		return num == p.num;
	}
	public override int GetHashCode() 
	{
		return num;
	}
	
	public static ST_ICON_DATA getEmpty()
	{
		ST_ICON_DATA n = new ST_ICON_DATA();
		n.num = 0;
		return n;
	}
	public static bool operator ==(ST_ICON_DATA c , bool flag)
	{
		// For example, num 5 == true holds, while getEmpty (num 0) == false holds.
		bool result = ((c.num != 0) ? true : false);
		return (result == flag);
	}
	public static bool operator !=(ST_ICON_DATA c , bool flag) {
		return !(c == flag);
	}
}
public class GoeResultIcon : MonoBehaviour {
	public enum EFFECT_TYPE{
		BAR_TO_EXP,
		BAR_TO_BANK,
		BANK_TO_EXR,
	};

	//sum
	UIWidget[] widgets;
	public GameObject moveEffectPrefab;
	public GameObject movePrefab;

	//move
	bool isMoving;
	Vector3 startPos;
	Vector3 movePos;
	float moveTime;
	float moveTimer;

	int num;

	public float removeDelayTime = 0.1f;

	//label
	UILabel label;
	
	public int Num
	{
		get{return num;}
	}
	public void initialize(int num_)
	{
		num = num_;
		if( label == null)
			label = GetComponentInChildren<UILabel>();
		label.text = num.ToString();
	}
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(isMoving)
		{
			moveTimer += Time.deltaTime;
			// Same sine ease-out: t rises quickly at first and slows as it nears 1.
			float t = Mathf.Sin((Mathf.PI * moveTimer) / moveTime / 2.0f);
			gameObject.transform.localPosition = startPos * (1-t) + movePos * t;

		if(moveTimer > moveTime)
			{
				moveTimer = 0;
				isMoving = false;
				moveTime = 0;
				// Snap to the exact target, because the last eased step overshoots the time and t
				// is not exactly 1.
				gameObject.transform.localPosition = movePos;
			}
		}
	}
	
	public void setWidget(UIPanel panel)
	{
		if(panel == null)
			return;
		if(widgets == null)
		{
			// The widget list is cached on the first call, so children added later are not
			// registered.
			widgets = GetComponentsInChildren<UIWidget>();
		}
		int cnt = widgets.Length;
		for(int i = 0;i < cnt;i++)
		{
			panel.AddWidget(widgets[i]);
		}
	}

	public void getAction2(Transform target , GameObject notifyObject , string notifyFunction , int effectType)
	{
		// The spawned copy starts 2 units closer to the camera than this icon, so it is drawn in
		// front of it.
		Vector3 pos = base.transform.position + new Vector3(0.0f , 0.0f , -2.0f);
		GameObject icon = (GameObject)GameObject.Instantiate(movePrefab,pos,Quaternion.identity);
		Transform Icon = icon.transform;
		Icon.localScale = Vector3.one;
		BriterenHomingSkill goe = icon.GetComponent<BriterenHomingSkill>();
		// The homing copy is handed this icon's number to report through the notify target.
		goe.SetNotifyFunction(notifyObject , notifyFunction , num);
		goe.GoMove(target , effectType);
	}
	
	public void startMove(Vector3 pos , float time)
	{
		isMoving = true;
		startPos = gameObject.transform.localPosition;
		movePos = pos;
		moveTime = time;
	}
	public void SetNum(int _num)
	{
		num = _num;
	}
}
