/*
 * Runs one skill preview from the inspector settings. It waits one frame and for all data tables
 * to load, sets up the special skill data and static buff state, then starts the manager's
 * preview.
 */
using UnityEngine;
using System.Collections;

public class GoePreviewTest : MonoBehaviour {

	public int skillNo;
	public int job = 1;
	public int skillLv = 1;
	public bool equipWeapon = false;
	public int equipID;
	public bool npc = false;

	public BoxCollider screenBox;

	void Awake() {}
	
	void Start() { StartCoroutine(startSkillPreviewTest()); }

	IEnumerator startSkillPreviewTest()
	{
		yield return new WaitForEndOfFrame();

		//	データテーブルと、特殊スキルデータをセット.
		yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
		// Weapon ID 0 is passed whenever equipWeapon is off, so equipID is ignored in that case.
		int eid = equipWeapon ? equipID : 0;

		NorvaLixManager.Instance.SetUpSpecialSkillDatas();

		GoeBuff2.InitializeStatic();

		NorvaLixManager.Instance.StartSkillPreview(job, skillLv, npc, eid, screenBox, NorvaLix.SkillPreviewType.PREVIEW_TEST, skillNo);
	}

}
