/*
 * Shows a marker above an enemy each frame, chosen by comparing the current shooting player's
 * attribute with the enemy's while that player is in Pull mode. Init places the object and
 * captures the enemy's attribute once; a unit that is not an enemy is deactivated and never
 * becomes ready. Show turns on only the relationObjects entry whose index equals the RelationType
 * value, so None (-1) hides every entry.
 */
using UnityEngine;
using NorvaLix;

public class NorvaLixAttributeUpDown : MonoBehaviour {

	/// <summary>
	/// Up, Down, Equal and Multi are indices 0 to 3 into relationObjects.
	/// </summary>
	public enum RelationType
	{
		None = -1,
		Up,					//裏属性
		Down,				//表属性
		Equal,				//同じ属性
		Multi,				//人魚シュート
	}

	private AttributeType myAttribute;

	// データ取得
	private NorvaLixController2 targetBC;
	private NorvaLixController2 nowShotBC;

	[SerializeField]
	private GameObject upObject;

	[SerializeField]
	private GameObject downObject;

	[SerializeField]
	private GameObject[] relationObjects;

	private bool isReady;
	public GameObject myGameObject{ get; private set; }

	void Awake(){
		myGameObject = gameObject;
	}

	public void Init(NorvaLixController2 target,Vector3 viewPos){
		if (target == null) {
			return;
		}

		targetBC = target;

		if (targetBC.myUnitType != UnitType.Enemy) {
			myGameObject.SetActive (false);
			return;
		}

		myGameObject.transform.localPosition = viewPos;

		// Read once, so later changes to the target's attribute are not picked up.
		myAttribute = targetBC.attributeType;

		isReady = true;
	}

	void Update(){
		if (isReady == false) {
			return;
		}

		nowShotBC = NorvaLixManager.Instance.NowShotPlayer;

		if (nowShotBC == null || nowShotBC.nowMode != CharaMode.Pull) {
			Show (RelationType.None);
			return;
		}

		// An AttributeBreak buff on the target forces Up, whatever the shooter's attribute.
		if (targetBC.GetBuff (BuffType.AttributeBreak) != null) {
			Show (RelationType.Up);
		} else {
			// Order matters: Multi is tested before same, good and bad attribute.
			if (nowShotBC.attributeType == AttributeType.Multi) {
				Show (RelationType.Multi);
			} else if (nowShotBC.attributeType == myAttribute) {
				Show (RelationType.Equal);
			} else if (nowShotBC.GetGoodAttribute () == myAttribute) {
				Show (RelationType.Up);
			} else if (nowShotBC.GetBadAttribute () == myAttribute) {
				Show (RelationType.Down);
			} else {
				Show (RelationType.None);
			}
		}

	}

	private void Show(RelationType relation){
		for (int i = 0; i < relationObjects.Length; i++){
			if (relationObjects [i] == null) {
				continue;
			}

			// Example: Down is 1, so only element 1 is active; null entries are skipped.
			bool isActive = i == ((int)relation);
			relationObjects[i].SetActive (isActive);
		}
	}

}
