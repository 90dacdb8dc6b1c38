/*
 * Makes a trigger volume into a one-shot switch for a running skill. Its colliders are enabled
 * only while the element runs, and the first contact with a solid collider on a selected layer
 * latches HitFlag. Awake builds the layer mask from the five target flags, and OnTriggerEnter and
 * OnTriggerStay set the latch. RunElement then may end the parent skill and spawn the skill named
 * by ganerateSkillAssetName, using the owner's battle stats. Update also keeps the parent skill's
 * scale in step with the skill manager, and Recycle switches the colliders off again.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillHitCollisionElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillHitCollisionElement2 : BriterenSkillBaseElement2
{
	// 処理
	// skillEnd : スキルを終了する
	// ganerateSkillAssetName : 次に使うスキル
	public bool skillEnd = false;
	public string ganerateSkillAssetName;
	
	public Collider[] hitColliders;
	/// <summary>
	/// Latches true on the first qualifying touch and is cleared only in SetupElement, so the
	/// follow-up logic in RunElement keeps passing once set until the next setup.
	/// </summary>
	bool	HitFlag = false;
	//********* 命中対象 *********
	public bool	Player = false;
	public bool	Enemy = false;
	public bool	Gimmick = false;
	public bool	Default = false;
	public bool WallWithoutBullet = false;
	
	[HideInInspector]
	public GoeObjectTracer2 myTracerScr = null;
	public NorvaLix.LinkMode linkMode;
	public string linkNodeName;
	private LayerMask hitLayerMask;
	
	private float SkillScale = 1.0f; 		 //このスクリプトで記録しているスケール

	/// <summary>
	/// Every child collider becomes a disabled trigger, so nothing registers until Update enables
	/// it. The rigidbody is made kinematic without gravity, so trigger events can fire without
	/// physics moving the object.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		myTracerScr = GetComponent<GoeObjectTracer2>();
		hitColliders = GetComponentsInChildren<Collider>();
		if (hitColliders != null) {
			foreach (Collider col in hitColliders) {
				col.isTrigger = true;
				col.enabled = false;
			}
		}

		if (myRigidbody != null) {
			myRigidbody.useGravity = false;
			myRigidbody.isKinematic = true;
		}
	}

	public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(ganerateSkillAssetName);
	}
	 
	//***************   ギズモ　Sceneビュー上で表示される。プレハブ入力での変更での動的更新　　　************************
	private void OnDrawGizmos()
	{
		if (hitColliders != null) {
			foreach (Collider col in hitColliders) {
				Transform colTra = col.transform;
				Gizmos.matrix				   = colTra.localToWorldMatrix;
				
				// Blue marks an idle or finished element and magenta a live one. The matrix set
				// above lets center and size be drawn in the collider's own local space.
				if (endFlag || !IsRunning()) {
					Gizmos.color = Color.blue;
				} else {
					Gizmos.color = Color.magenta;
				}
				if (col is BoxCollider) {
					BoxCollider boxCol = col as BoxCollider;
					Gizmos.DrawWireCube(boxCol.center, boxCol.size);
				} else if (col is SphereCollider) {
					SphereCollider sphereCol = col as SphereCollider;
					Gizmos.DrawWireSphere(sphereCol.center, sphereCol.radius);
				}
			}
		}

		
		//Descript : Matrix4x4.identityがIdentityに見えるのだが、なぜかGizmos.matrix = Matrix4x4.identityが通らない時がある
		Gizmos.matrix = Matrix4x4.identity;
	}

	protected override void Awake()
	{
		base.Awake();
		// Each flag adds one layer bit. With every flag false the mask stays 0, so CheckHitLayer
		// never passes and no hit is ever latched.
		if (Player == true)   { hitLayerMask |= 1 << 31; }
		if (Enemy == true)    { hitLayerMask |= 1 << 30; }
		if (Gimmick == true)  { hitLayerMask |= 1 << 28; }
		if (Default == true) { hitLayerMask |= 1 << 0; }
		if (WallWithoutBullet == true) { hitLayerMask |= 1 << 14; }
	}
	

	
	//------------------------------------------------------------------------------
	// 更新
	//------------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		if (hitColliders != null) {
			// Colliders follow the running state each frame, and enabled is written only when it
			// actually changes.
			bool nextFlag = IsRunning();
	
			foreach (Collider col in hitColliders) {
				if (col.enabled != nextFlag) {
					col.enabled = nextFlag;
				}
			}
			
			
			//ロボット召喚時のみスケール2.5倍
			float scale_factor = 1.0f;
			
			if ( parentSkill.GetSkillManager() != null )
			{
				scale_factor = parentSkill.GetSkillManager().GetSkillScale();
			}

			//もしスケール情報に変更があったら(以下)---------
			if ( SkillScale != scale_factor)
			{				
				
				if ( scale_factor != 1.0f )
				{
					//スケール割当(デフォルト1.0f)
					scale_factor = 2.5f;    //+呼び出し時に2.5倍大きいサイズに		
				}				
				
				SkillScale = scale_factor;

				//----当たり判定修正-----
				parentSkill.GetSkillManager().SetSkillScale( SkillScale );
				
				//GIMデータ大きさ修正
				//毎度ではないが、遅くても一度は通る書き方
				parentSkill.myTransform.localScale = new Vector3(SkillScale, SkillScale, SkillScale);

			}
			//もしスケール情報に変更があったら(ここまで)------------------------------------------
		}
	}
	
	
	
	//------------------------------------------------------------------------------
	// 当たり判定関係
	//------------------------------------------------------------------------------
	// 判定したらそれを記録する―
	private void OnTriggerEnter(Collider col)
	{
		OnTriggerStay(col);
	}

	private void OnTriggerStay(Collider col)
	{
		if (HitFlag) {
			return;
		}
		// Contacts from other trigger volumes are ignored, so only solid colliders count.
		if (col.isTrigger) {
			return;
		}

		int hitlayer = col.gameObject.layer;
		if (CheckHitLayer(hitlayer)) {
			HitFlag = true;
		}
	}
	
	//-------------------------------------------
	//自分（スキル）が対象に当てる(攻撃や回復の付与)
	//----
	//hitlayer : 命中layer

	public bool CheckHitLayer(int hitlayer)
	{
		// Tests the layer's bit in the mask; for example, layer 30 passes only when Enemy set bit
		// 30 in Awake.
		return ((hitLayerMask & (1 << hitlayer)) != 0);
	}
	
	//------------------------------------------------------------------------------
	// セットアップ
	//------------------------------------------------------------------------------
	public override void SetupElement()
	{
		HitFlag = false;
		//出発点と目標点のトレース開始設定
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			myTracerScr.SetTraceTarget(		 parentSkillManagerScr.GetAvatar(), myTransform,
					linkMode, linkNodeName, false,
					0.0f, false
			);
		}
	}
	
	//------------------------------------------------------------------------------
	// 実行―global
	//------------------------------------------------------------------------------
	public override void RunElement()
	{
		if (recoveryFlag) { return; }
		if (!IsRunning()) { return; }
			myTransform.localPosition = myTransform.localPosition;

		// Because HitFlag stays set, each later call repeats the steps below, including the spawn
		// whenever onceFlag is false.
		if (!HitFlag) { return;}
		
		NorvaLixController2 controlScr = GetBattleController();
		if (controlScr) {
			BriterenSkillManager2 skillScr = parentSkillManagerScr;
			if (skillEnd) {
				//スキルを終了する
				parentSkill.EndSkill();
			}
			if (!string.IsNullOrEmpty(ganerateSkillAssetName)
					&& skillScr) {
					
				// The spawned skill takes its attack, attribute, critical and hit values from this
				// element's battle controller rather than from the parent skill.
				float AtkPower   = controlScr.GetAtkPower();		 // キャラクター攻撃力
				
				//------ 多重HIT防止
				if ( !onceFlag )
				{
					skillScr.ExecMainAssetPoolSkill(
							GetTopOwnerID(), skillScr.GetID(),
							ganerateSkillAssetName,
							AtkPower,
							controlScr.GetAtkAttribute(),	
							controlScr.GetAtkCriticalPower(),		// キャラクター強撃値
							controlScr.GetAtkHitRitu(),				// キャラクター命中補正
							0
					);
				}
			}
		}
	}
	//------------------------------------------------------------------------------
	// 回収
	//------------------------------------------------------------------------------
	public override void Recycle()
	{
		base.Recycle();
		// Recycled elements leave their colliders disabled, so a pooled instance cannot trigger
		// before it runs again.
		if (hitColliders != null) {
			foreach (Collider col in hitColliders) {
				col.enabled = false;
			}
		}
	}
}
