/// <summary>
/// Places this object on a chosen target transform, either once or every frame. The SetTraceTarget
/// overloads resolve the target (avatar root, center, named node, a battle camera or the given
/// local transform) and derive flags from the link mode. They pass these to setupTraceTarget, which
/// stores them in fields and, in one-shot mode, runs updateTrace at once. In follow mode,
/// LateUpdate runs updateTrace every frame, copying the target's position, rotation and scale onto
/// myTransform with the stored offsets. ResetTrace clears the target so that later updates do
/// nothing.
/// </summary>
[UnityEngine.AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeObjectTracer2")]
/// <summary>
/// オブジェクトトレーサー.
/// @note	GoeObjectTracer と違って localPos を直接指定する設計に。
/// </summary>
public class GoeObjectTracer2 : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Scale モード.
	/// </summary>
	private enum ScaleMode : int
	{
		/// <summary>
		/// 未指定.
		/// </summary>
		None,
		/// <summary>
		/// ローカルスケールを使用.
		/// </summary>
		ModelLocalScale,
		/// <summary>
		/// lossyScale を使用.
		/// </summary>
		ModelLossyScale,
	};

	/// <summary>
	/// 追跡対象トランスフォーム.
	/// </summary>
	private UnityEngine.Transform traceTransform;

	/// <summary>
	/// 追跡対象ゲームオブジェクト.
	/// </summary>
	private UnityEngine.GameObject traceGameObject;

	/// <summary>
	/// 追跡オフセット位置.
	/// </summary>
	private UnityEngine.Vector3 localOffsetPos;

	/// <summary>
	/// 追跡オフセット回転.
	/// </summary>
	private UnityEngine.Quaternion localOffsetRot = UnityEngine.Quaternion.identity;

	/// <summary>
	/// 追跡オフセットスケール.
	/// </summary>
	private UnityEngine.Vector3 localOffsetScl = UnityEngine.Vector3.one;

	/// <summary>
	/// ローカル座標で動作する.
	/// </summary>
	private bool traceLocalFlag;

	/// <summary>
	/// X オフセットを使う.
	/// </summary>
	private bool xoffsetFlag;

	/// <summary>
	/// X オフセット位置.
	/// </summary>
	private UnityEngine.Vector3 xoffsetPos;

	/// <summary>
	/// 追跡回数を１回のみ実行する.
	/// </summary>
	private bool onceFlag = true;

	/// <summary>
	/// 常に回転を無視する.
	/// </summary>
	private bool ignoreRotation;

	/// <summary>
	/// Z 向きを固定する.
	/// </summary>
	private bool onlyLR;

	/// <summary>
	/// スケールモード.
	/// </summary>
	[System.NonSerialized]
	private ScaleMode scaleMode = ScaleMode.None;

	/// <summary>
	/// 自分のトランスフォームを持っておく.
	/// </summary>
	[UnityEngine.HideInInspector]
	public UnityEngine.Transform myTransform;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected virtual void Awake()
	{
		// updateTrace writes only through this cached reference, so it must be set before any
		// trace runs.
		this.myTransform  = this.transform;
	}

	/// <summary>
	/// 開始.
	/// </summary>
	protected virtual void Start()
	{
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// onceFlag starts true, so nothing follows per frame until a SetTraceTarget call stores
		// false; in one-shot mode the single placement already ran inside setupTraceTarget.
		if( this.onceFlag != true ) {
			updateTrace();
		}
	}

	/// <summary>
	/// 追跡対象を設定する.
	/// </summary>
	public void SetTraceTarget(BriterenAvatar avatar, UnityEngine.Transform local, NorvaLix.LinkMode linkmode, string linknode, bool xoffset, float xoffvalue, bool rotationFix)
	{
		// The float form becomes an X-only world offset, e.g. xoffvalue 1.5 gives (1.5,0,0), added
		// after each trace when xoffset is true.
		this.SetTraceTarget(avatar, local, linkmode, linknode, xoffset, new UnityEngine.Vector3(xoffvalue, 0, 0), rotationFix);
	}
	public void SetTraceTarget(BriterenAvatar avatar, UnityEngine.Transform local, NorvaLix.LinkMode linkmode, string linknode, bool xoffset, UnityEngine.Vector3 offPos, bool rotationFix)
	{
		// A null avatar returns at once, keeping the previous target, offsets and flags.
		if( avatar == null ) {
			return;
		}

		//	モードなしであれば、動作開始しない.
		if( linkmode == NorvaLix.LinkMode.None ) {
			// None only stops per-frame following; the stored target and offsets stay, so
			// UpdateTracer can still move the object.
			this.onceFlag	= true;
			return;
		}

		// The avatar root is the default target; Root modes and any mode not listed below keep it.
		UnityEngine.Transform myTransform = avatar.myTransform;

		switch( linkmode ) {
		case NorvaLix.LinkMode.CenterPosition:
		case NorvaLix.LinkMode.CenterTrace:
		case NorvaLix.LinkMode.CenterPositionLR:
		case NorvaLix.LinkMode.CenterTraceLR:
		case NorvaLix.LinkMode.CenterPositionSkillScale:
		case NorvaLix.LinkMode.CenterTraceSkillScale:
			myTransform = avatar.GetTargetTransform();
			break;
		case NorvaLix.LinkMode.CameraTrace:
			// For CameraTrace, linknode names the camera; if none is found the call returns before
			// any field changes.
			myTransform = this.getBattleCameraTransform(linknode);
			if( myTransform == null ) {
				return;
			}
			break;
		case NorvaLix.LinkMode.MyTrace:
			// With MyTrace, local is both target and offset source, so its own local position,
			// rotation and scale are applied again in its own space.
			myTransform = local;
			if( myTransform == null ) {
				return;
			}
			break;
		}

		//	追跡モードか.
		bool flagOnce = false;
		// flagOnce true here means continuous following; it is inverted when passed on. NodeTrace
		// gives flagOnce true, once false, so LateUpdate follows each frame; NodePosition gives
		// once true and a single placement.
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootTrace:
		case NorvaLix.LinkMode.NodeTrace:
		case NorvaLix.LinkMode.CenterTrace:
		case NorvaLix.LinkMode.RootTraceLR:
		case NorvaLix.LinkMode.NodeTraceLR:
		case NorvaLix.LinkMode.CenterTraceLR:
		case NorvaLix.LinkMode.RootTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
		case NorvaLix.LinkMode.RootTraceSkillScale:
		case NorvaLix.LinkMode.NodeTraceSkillScale:
		case NorvaLix.LinkMode.CenterTraceSkillScale:
		case NorvaLix.LinkMode.MyTrace:
			flagOnce = true;
			break;
		case NorvaLix.LinkMode.CameraTrace:
			flagOnce = true;
			break;
		}

		//	ノードが指定されている場合はそちらを参考に.
		switch( linkmode ) {
		case NorvaLix.LinkMode.NodePosition:
		case NorvaLix.LinkMode.NodeTrace:
		case NorvaLix.LinkMode.NodePositionLR:
		case NorvaLix.LinkMode.NodeTraceLR:
		case NorvaLix.LinkMode.NodeTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
		case NorvaLix.LinkMode.NodePositionSkillScale:
		case NorvaLix.LinkMode.NodeTraceSkillScale:
			// If linknode names no node, the avatar root stays the target.
			UnityEngine.Transform tNode = avatar.GetNode(linknode);
			if( tNode ) {
				myTransform = tNode;
			}
			break;
		}

		//	LR モードであれば Z 固定.
		bool flagLRMode = false;
		// LR modes set onlyLR and force rotationFix off, so the target rotation is used before
		// fixLR snaps it.
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootPositionLR:
		case NorvaLix.LinkMode.RootTraceLR:
		case NorvaLix.LinkMode.NodePositionLR:
		case NorvaLix.LinkMode.NodeTraceLR:
		case NorvaLix.LinkMode.CenterPositionLR:
		case NorvaLix.LinkMode.CenterTraceLR:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
			flagLRMode = true;
			//	LR モードの場合は、回転無視をオフに強制する.
			rotationFix = false;
			break;
		}

		//	スケールモードを設定.
		this.xoffsetFlag	= xoffset;
		this.xoffsetPos		= offPos;
		this.scaleMode		= ScaleMode.None;
		// ModelScale modes copy scale from the target on every update and override the offset
		// scale; the Root mode uses localScale, the Node modes lossyScale.
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootTraceModelScale:
			this.scaleMode	= ScaleMode.ModelLocalScale;
			break;
		case NorvaLix.LinkMode.NodeTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
			this.scaleMode	= ScaleMode.ModelLossyScale;
			break;
		}

		//	スキルスケールは位置更新終了後に、トランスフォームの scale で行う。位置はスキルスケールなしで行う
		UnityEngine.Vector3 skillModelScaleVector = UnityEngine.Vector3.one;
		// The skill scale defaults to one when the avatar has no skill manager, and is used only
		// when local is null; with a local transform its localScale wins.
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootPositionSkillScale:
		case NorvaLix.LinkMode.RootTraceSkillScale:
		case NorvaLix.LinkMode.NodePositionSkillScale:
		case NorvaLix.LinkMode.NodeTraceSkillScale:
		case NorvaLix.LinkMode.CenterPositionSkillScale:
		case NorvaLix.LinkMode.CenterTraceSkillScale:
			BriterenSkillManager2 ssm = avatar.GetSkillManager();
			if( ssm != null ) {
				skillModelScaleVector = ssm.GetSkillScaleVector();
			}
			break;
		}

		//	位置調整してオブジェクトを更新.
		if( local ) {
			// With a local transform, its local values become offsets in the target's space and
			// traceLocalFlag is set.
			this.setupTraceTarget(myTransform, local.localPosition, local.localRotation, local.localScale, true, flagOnce!=true, rotationFix, flagLRMode );
		} else {
			// Without one, the object sits at the target's position and takes the skill scale
			// vector as its scale.
			this.setupTraceTarget(myTransform, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, skillModelScaleVector, false, flagOnce!=true, rotationFix, flagLRMode );
		}
	}
	public void SetTraceTarget(UnityEngine.Transform target, UnityEngine.Transform local, NorvaLix.LinkMode linkmode, string linknode, bool xoffset, float xoffvalue, bool rotationFix)
	{
		this.SetTraceTarget(target, local, linkmode, linknode, xoffset, new UnityEngine.Vector3(xoffvalue, 0, 0), rotationFix);
	}
	/// <summary>
	/// This form uses the target as given, with no node or center lookup; only CameraTrace and
	/// MyTrace replace it.
	/// </summary>
	public void SetTraceTarget(UnityEngine.Transform target, UnityEngine.Transform local, NorvaLix.LinkMode linkmode, string linknode, bool xoffset, UnityEngine.Vector3 offPos, bool rotationFix)
	{
		if( target == null ) {
			return;
		}

		//	追跡モードか.
		bool flagOnce = false;
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootTrace:
		case NorvaLix.LinkMode.NodeTrace:
		case NorvaLix.LinkMode.CenterTrace:
		case NorvaLix.LinkMode.RootTraceLR:
		case NorvaLix.LinkMode.NodeTraceLR:
		case NorvaLix.LinkMode.CenterTraceLR:
		case NorvaLix.LinkMode.RootTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
		case NorvaLix.LinkMode.RootTraceSkillScale:
		case NorvaLix.LinkMode.NodeTraceSkillScale:
		case NorvaLix.LinkMode.CenterTraceSkillScale:
			flagOnce = true;
			break;
		case NorvaLix.LinkMode.CameraTrace:
			target = this.getBattleCameraTransform(linknode);
			if( target == null ) {
				return;
			}
			flagOnce = true;
			break;
		case NorvaLix.LinkMode.MyTrace:
			target = local;
			if( target == null ) {
				return;
			}
			flagOnce = true;
			break;
		}

		//	LR モードであれば Z 固定.
		bool flagLRMode = false;
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootPositionLR:
		case NorvaLix.LinkMode.RootTraceLR:
		case NorvaLix.LinkMode.NodePositionLR:
		case NorvaLix.LinkMode.NodeTraceLR:
		case NorvaLix.LinkMode.CenterPositionLR:
		case NorvaLix.LinkMode.CenterTraceLR:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
			flagLRMode = true;
			//	LR モードの場合は、回転無視をオフに強制する.
			rotationFix = false;
			break;
		}

		//	スケールモードを設定.
		this.xoffsetFlag	= xoffset;
		this.xoffsetPos		= offPos;
		this.scaleMode		= ScaleMode.None;
		switch( linkmode ) {
		case NorvaLix.LinkMode.RootTraceModelScale:
			this.scaleMode	= ScaleMode.ModelLocalScale;
			break;
		case NorvaLix.LinkMode.NodeTraceModelScale:
		case NorvaLix.LinkMode.NodeTraceModelScaleLR:
			this.scaleMode	= ScaleMode.ModelLossyScale;
			break;
		}
		//	位置調整してオブジェクトを更新.
		if( local ) {
			this.setupTraceTarget(target, local.localPosition, local.localRotation, local.localScale, true, flagOnce!=true, rotationFix, flagLRMode );
		} else {
			// No skill scale exists in this form, so the scale is one.
			this.setupTraceTarget(target, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, UnityEngine.Vector3.one, false, flagOnce!=true, rotationFix, flagLRMode );
		}
	}

	/// <summary>
	/// 追跡対象を設定する.
	/// </summary>
	public void SetTraceTarget(UnityEngine.Transform target, UnityEngine.Transform local, bool trace, bool xoffset, float xoffvalue, bool rotationFix)
	{
		this.SetTraceTarget(target, local, trace, xoffset, new UnityEngine.Vector3(xoffvalue, 0, 0), rotationFix);
	}
	/// <summary>
	/// Here trace true means follow every frame; onlyLR is cleared, but scaleMode is not touched
	/// and keeps the value from any earlier call.
	/// </summary>
	public void SetTraceTarget(UnityEngine.Transform target, UnityEngine.Transform local, bool trace, bool xoffset, UnityEngine.Vector3 offPos, bool rotationFix)
	{
		if( target == null ) {
			return;
		}
		this.xoffsetFlag	= xoffset;
		this.xoffsetPos		= offPos;
		if( local ) {
			this.setupTraceTarget(target, local.localPosition, local.localRotation, local.localScale, true, trace!=true, rotationFix, false );
		} else {
			this.setupTraceTarget(target, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, UnityEngine.Vector3.one, false, trace!=true, rotationFix, false );
		}
	}

	/// <summary>
	/// 追跡する.
	/// </summary>
	public void UpdateTracer()
	{
		// Runs one trace regardless of onceFlag, for callers that drive the timing themselves.
		this.updateTrace();
	}

	/// <summary>
	/// 追跡対象を持っているか.
	/// </summary>
	public bool CheckTrace()
	{
		// Unity's overloaded null check also treats a destroyed target as no target.
		return this.traceTransform != null;
	}

	/// <summary>
	/// 追跡を解除する.
	/// </summary>
	public void ResetTrace()
	{
		this.traceTransform = null;
		this.traceGameObject = null;
	}

	/// <summary>
	/// 追跡対象を設定.
	/// </summary>
	private void setupTraceTarget(UnityEngine.Transform t, UnityEngine.Vector3 lpos, UnityEngine.Quaternion lrot, UnityEngine.Vector3 lscl, bool localFlag, bool once, bool ignoreRot, bool lr)
	{
		// Every trace field is overwritten here; a null t also nulls traceGameObject, which makes
		// updateTrace a no-op.
		this.traceTransform			= t;
		if( t ) {
			this.traceGameObject	= t.gameObject;
		} else {
			this.traceGameObject	= null;
		}
		this.localOffsetPos			= lpos;
		this.localOffsetRot			= lrot;
		this.localOffsetScl			= lscl;
		this.traceLocalFlag			= localFlag;
		this.onceFlag				= once;
		this.ignoreRotation			= ignoreRot;
		this.onlyLR					= lr;

		//	once フラグを使う場合、更新を呼んで処理をすませておく.
		if( this.onceFlag ) {
			// Places the object right away so it is correct before the next frame, since
			// LateUpdate will not run it in this mode.
			this.updateTrace();
		}
	}


	/// <summary>
	/// 追跡処理.
	/// </summary>
	private void updateTrace()
	{
		// While the target's game object is inactive or destroyed, the object keeps its last pose.
		if( this.traceTransform && this.traceGameObject && this.traceGameObject.active ) {
			//	ローカル座標の場合、ターゲットからのローカル座標を結果に反映する.
			if( this.traceLocalFlag ) {
				if( this.onlyLR ) {
					//  X を 0 に固定する.
					UnityEngine.Vector3 tstPos = this.traceTransform.TransformPoint(this.localOffsetPos);
					// E.g. a traced point of (2,1,5) becomes (0,1,5).
					tstPos.x = 0;
					this.myTransform.position = tstPos;
				} else {
					this.myTransform.position = this.traceTransform.TransformPoint(this.localOffsetPos);
				}
			} else {
				// In non-local mode only the target's position is copied, with no offset.
				this.myTransform.position = this.traceTransform.position;
			}

			//	向きを調整.
			if( this.traceLocalFlag ) {
				//	回転処理を無視する場合は、ターゲットの回転を無視してローカルの値を使う.
				if( this.ignoreRotation != true ) {
					// The offset rotation is applied after the target's, i.e. in the target's
					// frame.
					this.myTransform.rotation = this.traceTransform.rotation * this.localOffsetRot;
				} else {
					this.myTransform.rotation = this.localOffsetRot;
				}
			} else {
				//	回転処理を無視する場合は、ターゲットの回転を無視して常に identity にする.
				if( this.ignoreRotation != true ) {
					this.myTransform.rotation = this.traceTransform.rotation;
				} else {
					this.myTransform.rotation = UnityEngine.Quaternion.identity;
				}
			}

			//  向き固定で Z 向きを強制してもらう.
			if( this.onlyLR ) {
				// This replaces the rotation set above, so with onlyLR the final facing is always
				// world forward or back.
				this.fixLR(this.myTransform);
			}

			//	スケールの処理.
			if( this.scaleMode == ScaleMode.ModelLocalScale ) {
				// Both model scale modes ignore the stored offset scale.
				this.myTransform.localScale = this.traceTransform.localScale;
			} else if( this.scaleMode == ScaleMode.ModelLossyScale ) {
				this.myTransform.localScale = this.traceTransform.lossyScale;
			} else {
				//	スキルスケールと通常スケールはオフセットが優先.
				if( this.traceLocalFlag ) {
					this.myTransform.localScale = this.localOffsetScl;
				} else {
					this.myTransform.localScale = this.localOffsetScl;
				}
			}

			if( this.xoffsetFlag ) {
				// The offset is added in world space after everything else, so it is not rotated
				// or scaled by the target; e.g. a target at (3,0,0) with offset (1.5,0,0) gives
				// (4.5,0,0). In LR mode the zeroed X thus ends up equal to the offset's X.
				this.myTransform.position += this.xoffsetPos;
			}
		}
	}

	/// <summary>
	/// LR 向きに向きを微調整する.
	/// </summary>
	private void fixLR(UnityEngine.Transform t)
	{
		//  現在の方向を調べて補正する.
		UnityEngine.Vector3 tstForward = t.forward;
		// A forward with z exactly 0 (facing sideways) snaps to back.
		if( tstForward.z > 0 ) {
			tstForward = UnityEngine.Vector3.forward;
		} else {
			tstForward = UnityEngine.Vector3.back;
		}
		// LookRotation with the default up vector drops any pitch or roll, leaving a pure forward
		// or back facing.
		UnityEngine.Quaternion rotFix = UnityEngine.Quaternion.LookRotation(tstForward);
		t.rotation = rotFix;
	}

	/// <summary>
	/// バトルカメラを取得する.
	/// </summary>
	private UnityEngine.Transform getBattleCameraTransform(string cameraName)
	{
		if( NorvaLixManager.Instance != null ) {
			// A null or empty name selects the 2D battle camera.
			if( string.IsNullOrEmpty(cameraName) ) {
				return NorvaLixManager.Instance.battle2DCamera.transform;
			} else if( cameraName == "BattleMainCamera" ) {
				return NorvaLixManager.Instance.GetCameraScr().GetTransform();
			} else {
				// Otherwise the first camera in Camera.allCameras whose name matches exactly is
				// used; null is returned when the manager instance is missing or nothing matches.
				int tstMax = UnityEngine.Camera.allCamerasCount;
				for( int ii=0; ii < tstMax; ii++ ) {
					if( UnityEngine.Camera.allCameras[ii].name == cameraName ) {
						return UnityEngine.Camera.allCameras[ii].transform;
					}
				}
			}
		}
		return null;
	}
}
