using UnityEngine;
using System.Collections;

[AddComponentMenu ("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillSpawnElement2")]
public class BriterenSkillSpawnElement2 : BriterenSkillBaseElement2 {
	public string[] spawnAssetNames;

	public SpawnMode spawnMode = SpawnMode.Loop;
	private int spawnIndex=-1;

	public Vector3 positionOffset = Vector3.zero;
	
	[HideInInspector]
	public bool hitOther = false;
	[HideInInspector]
	public float parentHeight = 0.7f;
	[HideInInspector]
	public Vector3 searchPositionOffset = Vector3.zero;
	[HideInInspector]
	public float ZLengthBase1st = 10.0f;
	[HideInInspector]
	public float ZLengthBase2nd = -10.0f;
	[HideInInspector]
	public float heightBase = 100.0f;
	[HideInInspector]
	public bool doRetrySearch = true;

	

	public PositionAdjustMode positionAdjustMode = PositionAdjustMode.Default;

	public bool inWorldSpace = false;
	public float rotationRandomAngle = 0.0f;
	public float forceMultiply = 0.0f;

	public bool copyAtkPower = true;
	public bool copySkillScale = true;

	public bool isAreaSpawn = false;
	public bool elanbeAreaSpawnX = false;

	public string spawnNodeName;
	public bool spawnXZero = false;
	public bool copyOwnerEquipModel = false;

	// 壁無視でBulletを消さない
	public	bool	throughWallWithoutBullet	= false;
	
	protected GameObject spawnedObject;


	//エディタ用設定
	private void OnDrawGizmos()
	{
		if(isAreaSpawn){
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.TRS(transform.position,transform.rotation,transform.localScale);
			Gizmos.DrawWireCube (Vector3.zero, Vector3.one);
			Gizmos.matrix = Matrix4x4.identity;
		}else{
			Transform drawTransform = transform;
			if (!string.IsNullOrEmpty (spawnNodeName) && parentBattleController) {
				Transform referenceNode = parentBattleController.GetAvatar().GetNode (spawnNodeName);
				if (referenceNode != null)
					drawTransform = referenceNode;
			}
			
			Gizmos.color = Color.red;
			Vector3 localVec = Vector3.forward * 7.0f;
			Gizmos.matrix = Matrix4x4.TRS (drawTransform.position, drawTransform.rotation, transform.localScale);
			Gizmos.DrawRay (Vector3.zero, localVec);
			Gizmos.matrix = Matrix4x4.identity;
		}
	}



	//リソース取得
	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		if (this.spawnAssetNames != null)
			foreach (string spawnAssetName in this.spawnAssetNames)
				abnames.Add (spawnAssetName);
	}
	
	// 実行
	public override void RunElement()
	{
		if( recoveryFlag == true ) return;
		if (spawnAssetNames.Length == 0) return;

		if (onceFlag)
		{
			// 単発演出要素の時はSkillメソッド起動しない
			return;
		}
		
		BriterenSkillManager2 topskillmanager = null;
        if (parentSkillManagerScr == null)
        {
            topskillmanager = GoeSkillPoolManager.Instance.GetSkillManager(GetTopOwnerID());
        }

		switch (spawnMode) {
		case SpawnMode.Loop:
			spawnIndex++;
			if(spawnIndex >= spawnAssetNames.Length) spawnIndex = 0;
			break;
		case SpawnMode.Clamp:
			spawnIndex++;
			if(spawnIndex >= spawnAssetNames.Length) spawnIndex = spawnAssetNames.Length - 1;
			break;
		case SpawnMode.Random:
			spawnIndex = Random.Range(0,spawnAssetNames.Length);
			break;
		}

		//Skill生成
		string loadPrefab = spawnAssetNames [spawnIndex];

		if(rotationRandomAngle < 0) rotationRandomAngle = -rotationRandomAngle;

		Vector3 pos = myTransform.position;
		Quaternion rot = myTransform.rotation;

		if (!string.IsNullOrEmpty (spawnNodeName)) {
			Transform referenceNode = parentBattleController.GetAvatar().GetNode (spawnNodeName);
			if (referenceNode != null) {
				pos = referenceNode.position;

				if(spawnXZero){
					Vector3 forward = referenceNode.forward;
					Vector3 upvec = referenceNode.up;
					forward.x = 0;
					upvec.x = 0;
					forward.Normalize();
					upvec.Normalize();
					rot = Quaternion.LookRotation(forward,upvec);
				}else{
					rot = referenceNode.rotation;
				}
			}
		} else if (parentSkillManagerScr && !inWorldSpace ) {
			rot = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;
			Vector3 addpos = parentSkillManagerScr.myTransform.TransformDirection (myTransform.localPosition);
			addpos.Scale (parentSkill.myTransform.localScale);
			pos = parentSkillManagerScr.myTransform.position + addpos;
		}

		if (spawnXZero) {
			pos.x = 0;
		}

		switch (positionAdjustMode) {
		case PositionAdjustMode.Default:
		case PositionAdjustMode.Default_LocalPositionOffset:
			break;
		case PositionAdjustMode.FitParentFoot:
			if (parentSkill.myTransform.localScale != Vector3.one) {
				float charaScale = parentBattleController.myTransform.localScale.x;
				float skillScale = parentSkill.myTransform.localScale.x;

				float scaledHeight = parentHeight * charaScale;

				float baseY = pos.y - scaledHeight;
				float adjust = (pos.y - baseY) * (skillScale / charaScale);
				pos.y = adjust + baseY;
			}
			break;
		case PositionAdjustMode.Ground:
			Vector3 result = Vector3.zero;
			if (GetGroundSpawnPosition(ref result))
				pos = result;
			break;
		case PositionAdjustMode.TargetLink:
			Transform target = parentSkill.GetSkillTargetNode();
			if (target)
				pos = target.position;
			break;
		}

		if (positionAdjustMode == PositionAdjustMode.Default_LocalPositionOffset)
			pos += myTransform.TransformDirection (positionOffset);
		else
			pos += positionOffset;

		if(isAreaSpawn)
			pos += calcSpawnArea();

		if (rotationRandomAngle != 0) {
			Quaternion offsetQuaternion = Quaternion.AngleAxis(Random.Range(-rotationRandomAngle,rotationRandomAngle),Vector3.right);
			rot *= offsetQuaternion;
		}



		float sc = 1;

		if (copySkillScale) {
			if (parentSkillManagerScr) {
				sc = parentSkillManagerScr.GetSkillScale ();
			} else if(topskillmanager) {
				sc = topskillmanager.GetSkillScale ();
			}
		}

		#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID
		GameObject tg = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject,loadPrefab) as GameObject;
		#else
		GameObject tg = Resources.Load (loadPrefab) as GameObject;
		#endif
		GoeSkill2 tgSk = tg.GetComponent<GoeSkill2>();
		if(tgSk != null){
			BriterenSkillManager2 execManager = topskillmanager;
			if (parentSkillManagerScr) execManager = parentSkillManagerScr;
			execManager.ExecParallelAssetPoolSkill(
				pos,
				rot,
				GetTopOwnerID(),
				execManager.GetID(),
				loadPrefab,
				parentBattleController.GetAtkPower(),
				parentBattleController.GetAtkAttribute(),
				parentBattleController.GetAtkCriticalPower(),
				parentBattleController.GetAtkHitRitu(),
				parentBattleController.GetEnemyTargetID());
			return;
		}

		spawnedObject = BriterenObjectPoolManager.Instance.CreatePooled (myGameObject, tg, pos, rot);

		if (spawnedObject) {
			NorvaLixController2 spawnedBC = spawnedObject.GetComponent<NorvaLixController2>();
			if(spawnedBC == null) return;
			
			// Skill方に設定
			if (spawnedBC.myUnitType != NorvaLix.UnitType.Gimmick)
			{
				spawnedBC.GetSkillManager ().SetTopOwnerID (GetTopOwnerID ());
			}
			
			spawnedBC.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			
			if (spawnedBC.myUnitType != NorvaLix.UnitType.Gimmick)
			{
				if (parentSkillManagerScr)
				{
					spawnedObject.layer = parentSkillManagerScr.myGameObject.layer;
				}
				else if(topskillmanager)
				{
					spawnedObject.layer = topskillmanager.myGameObject.layer;
				}
				
				// 壁無視で生成された弾を壁にくっつかないようにする
				if (throughWallWithoutBullet)
				{
					if (spawnedObject.layer == 31)
					{
						spawnedObject.layer = 15;
					}
				}
			}
			
			spawnedBC.myTransform.localScale = new Vector3(sc,sc,sc);
			spawnedBC.GetSkillManager ().SetSkillScale (sc);
			
			if (positionAdjustMode == PositionAdjustMode.Ground) {
				Vector3 result = Vector3.zero;
				if (GetGroundSpawnPosition(ref result))
					spawnedBC.myTransform.position = result;
			} else if (positionAdjustMode == PositionAdjustMode.TargetLink) {
				Transform target = parentSkill.GetSkillTargetNode();
				if (target)
					spawnedBC.AttachNode(target,parentSkill.GetSkillTargetId());
			}
			
			NorvaLixController2 parentbc = null;
			if (parentBattleController != null) {
				parentbc = parentBattleController;
			}
			else if(topskillmanager)
			{
				parentbc = topskillmanager.GetBattleController();
			}
			if (parentbc != null) {
				if(copyAtkPower){
					spawnedBC.atkPower = parentbc.GetAtkPower();
				}
				spawnedBC.hitRituPower = parentbc.GetAtkHitPower();

				// Gimmickはパッシブのパターン１パイプで指定していない限り、攻撃しないようにする
				if (spawnedBC.myUnitType != NorvaLix.UnitType.Gimmick)
				{
					spawnedBC.SetParentBattleController(parentbc);
					spawnedBC.attributeType = parentbc.GetAtkAttribute();
				}
			}
			
			// Bulletに速度を足し算する
			if(spawnedBC && parentSkillManagerScr){
				Rigidbody rigid = spawnedBC.myRigidbody;
				if(rigid && !rigid.isKinematic && parentSkillManagerScr.myRigidbody){
					rigid.velocity = parentSkillManagerScr.myRigidbody.velocity * forceMultiply;
				}
			}

			if (copyOwnerEquipModel) {
				CopyOwnerWeaponModel(spawnedBC);
			}
			
			if ( spawnedBC.myUnitType == NorvaLix.UnitType.Gimmick )
			{
				GoeGimmickBattleController3 bc = spawnedBC as GoeGimmickBattleController3;
				
				if ( bc != null )
				{
					NorvaLixManager.Instance.AddBattleObject( spawnedBC.myGameObject, spawnedBC.myUnitType );
					
					bc.IsSpawnedGimmick	= true;

					if ( !string.IsNullOrEmpty(bc.enterSkillName) )
						bc.GoEnterSkill();
				}
			}
		}
	}
	
	private Vector3 calcSpawnArea()
	{
		float az = myTransform.localScale.y / 2;
		float bz = myTransform.localScale.z / 2;
		Vector3 az2 = myTransform.up * Random.Range(-az,az);
		Vector3 bz2 = myTransform.forward * Random.Range(-bz,bz);
		Vector3 cz2 = Vector3.zero;

		if(elanbeAreaSpawnX){
			float ax = myTransform.localScale.x / 2;
			cz2 = myTransform.right * Random.Range(-ax,ax);
		}


		return (az2 + bz2 + cz2);
	}

	private	bool	GetGroundSpawnPosition(ref Vector3 pos)
	{
		float height = 0;
		if (parentBattleController as BriterenPlayerBattleController2)
		{
			height = (parentBattleController as BriterenPlayerBattleController2).colliderHeight;
		}

		bool result;

		{
			result = NorvaLixManager.Instance.CalcLandingPosition (
				parentSkillManagerScr.GetSkillScale (),
				parentSkillManagerScr.GetSkillScale (),
				parentSkillManagerScr.myTransform,
				height,
				searchPositionOffset,
				ZLengthBase1st,
				ZLengthBase2nd,
				hitOther,
				heightBase,
				out pos,
				doRetrySearch,
				false,
				0.866f,
				true);
		}
		
		return result;
	}
	
	public enum SpawnMode
	{
		Loop,
		Clamp,
		Random,
	};
	
	public enum PositionAdjustMode
	{
		Default,
		FitParentFoot,
		Ground,
		TargetLink,
		Default_LocalPositionOffset,
	}
}
