/*
 * Spawns a trail effect on the first run frame and keeps it following a chosen node. createTrail
 * picks the node by linkMode, falls back to other transforms when one is missing and parents the
 * instance under battleObjectsNode. LateUpdate copies the node's pose, and startTrailLink ends the
 * link after linkTime, when stopTrail lets the trail fade and removes it after one second.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillTrailElement")]
public class GoeSkillTrailElement : BriterenSkillBaseElement2 {
	[Header ("トレイルオブジェクト")]
	public GameObject trailEffectPrefab;
	Transform trailObject;
	bool trailLink = false;

	[Header ("リンク方式")]
	public GoeSkillTrailElement.LinkMode linkMode = GoeSkillTrailElement.LinkMode.RootTrace;
	public enum LinkMode {
		RootTrace,
		CenterTrace,
		NodeTrace
	}
	public string linkNodeName;
	private Transform linkNode;
	public float linkOffsetX;

	public float linkTime = 1.0f;

	private void OnDestroy()
	{
		stopTrail();
	}
	/// <summary>
	/// Running after all Update calls, this copies the node's position, shifted by linkOffsetX on
	/// x, and its rotation.
	/// </summary>
	protected void LateUpdate() {
		if((trailLink) && (trailObject != null) && linkNode) {
			Vector3 pos = linkNode.position;
			pos.x += linkOffsetX;
			trailObject.position = pos;
			trailObject.rotation = linkNode.rotation;
		}
	}
	public override void RunElement () {
		if(recoveryFlag) {
			return;
		}
		if(onceFlag) {
			return;
		}
		// Only run frame 1 creates a trail, so each run makes a single trail.
		if(GetRunFrameCount() == 1) {
			createTrail();

			StartCoroutine(startTrailLink());
		}
	}

	public override void EndElement () {
	}
	/// <summary>
	/// Time spent in hit stop is not counted, so linkTime 1 with 0.2 s of hit stop links for about
	/// 1.2 s. Without a skill manager the countdown never advances.
	/// </summary>
	private IEnumerator startTrailLink()
	{
		float ltime = linkTime;
		while( ltime > 0)
		{
			if( parentSkillManagerScr && !parentSkillManagerScr.IsHitStop())
			{
				ltime -= Time.deltaTime;
			}
			yield return null;
		}
		stopTrail();
	}
	private void removeTrail()
	{
		if(trailObject != null) {
			GameObject.Destroy(trailObject.gameObject);
			trailObject = null;
		}

		trailLink = false;
		linkNode = null;

	}
	private void createTrail() {
		// Any earlier trail is destroyed at once, with no fade.
		removeTrail();

		if (trailEffectPrefab != null) {
			linkNode = myTransform;
			if(linkMode==LinkMode.RootTrace && parentSkillManagerScr){
				linkNode = parentBattleController.GetTransform();
			}else if(linkMode==LinkMode.CenterTrace && parentBattleController){
				linkNode = parentBattleController.GetTargetTransform();
				if(linkNode==null){
					linkNode = parentBattleController.GetTransform();
				}
			}else if(linkMode==LinkMode.NodeTrace && parentSkillManagerScr){
				BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
				if(avatar){
					linkNode = avatar.GetNode(linkNodeName);
				}
				if(linkNode==null){
					linkNode = parentSkillManagerScr.GetTransform();
				}
			}
			if(linkNode==null)
			{
				return;
			}

			GameObject trail = Instantiate(trailEffectPrefab, linkNode.position, linkNode.rotation) as GameObject;
			if(trail!=null) {
				trailObject = trail.transform;
				trailLink = true;
				trailObject.parent = NorvaLixManager.Instance.battleObjectsNode;
			}else{
				linkNode = null;
			}
		}
	}
	private void stopTrail() {
		trailLink = false;
		linkNode = null;

		if(trailObject != null) {
			GameObject trailobj = trailObject.gameObject;
			trailobj.SendMessage("StartFadeOut", SendMessageOptions.DontRequireReceiver);
			GameObject.Destroy(trailobj, 1.0f);	// フェードアウトする時間差し引いて不透明度0になってから消えるようにしてみる
			trailObject = null;
		}
	}
}
