/*
 * Runs one login-bonus item slot. Awake hides the slot. SetItem either shows it with an item icon
 * taken from the shared pool, or clears it through EraseFrame when id is zero or negative. The
 * pooled icon stays in ItemIcon until RecycleItemIcon hands it back, and both
 * DisabledLoginItemIcon and EraseFrame go through that path. A rotation tween reveals the slot:
 * StartTweenRotaion hides the level label, and FinTween, named as the tween's finish callback in
 * editorSetup, shows it again and sets the flag IsTweenEnd reports. The stamp plays through two
 * scale tweens indexed by StampNum.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeLoginItemIcon : MonoBehaviour
{
    /// <summary>
    /// StampNum indexes StampTween, and STAMP_MIN to STAMP_MAX (0 to 2) bounds the loop in
    /// EraseFrame, so StampTween needs at least two entries.
    /// </summary>
    public enum StampNum {
        STAMP_START = 0,
        STAMP_END,

        STAMP_MAX,
        STAMP_MIN = STAMP_START,
    };
    
    public UISprite Stamp = null;
    public TweenScale [] StampTween = null;

    /// <summary>
    /// Pooled icon shown in this slot; while it is non-null it must go back through
    /// RecycleItemIcon.
    /// </summary>
    GameObject ItemIcon = null;
    public UISprite nazoIcon = null;
	public UIPanel [] childPanel = null;
    
    public GameObject ParentGameObject = null;

    public UILabel label = null;
    public TweenRotation TweenRot = null;
    /// <summary>
    /// Set false when the rotation starts and true by FinTween; callers poll it through IsTweenEnd.
    /// </summary>
    bool TweenEnd = false;

    /// <summary>
    /// Level label of the current pooled icon, cached so the rotation can hide it and FinTween can
    /// show it again.
    /// </summary>
    public UILabel levelLabel = null;

	////////////////////////////////////////////////
	// 初期化関数
	void Awake()
	{
		// childPanel must already be assigned here, since both toggle methods read its Length.
		DisabledLoginItemIcon();
	}

	////////////////////////////////////////////////
	// 有効・無効化関数
	public void EnabledLoginItemIcon()
	{
		gameObject.SetActiveRecursively(true);

		for(int i=0; i<childPanel.Length; i++) {
			childPanel[i].enabled = true;
		}
	}
	
	////////////////////////////////////////////////
	// 有効・無効化関数
	public void DisabledLoginItemIcon()
	{
		// Panels are disabled and the icon is returned to the pool before the object is
		// deactivated.
		for(int i=0; i<childPanel.Length; i++) {
			childPanel[i].enabled = false;
		}

		RecycleItemIcon();

		gameObject.SetActiveRecursively(false);
	}
	
    void Update() {
    }

    //エディタ起動時に参照、アタッチ
    void editorSetup() {
        // Wires references from this object's children: the first UILabel, the first
        // TweenRotation, and every TweenScale when a TweenRotation exists.
        ParentGameObject = transform.gameObject;
        if(ParentGameObject != null) {
            label = ParentGameObject.GetComponentInChildren<UILabel>();
            TweenRot = ParentGameObject.GetComponentInChildren<TweenRotation>();
            if(TweenRot != null) {
                StampTween = ParentGameObject.GetComponentsInChildren<TweenScale>();
                TweenRot.enabled = false;

				// The name gives the tween group, e.g. "Loginicon3" becomes "3" and tweenGroup 2;
				// a non-numeric remainder makes int.Parse throw.
				string str = ParentGameObject.name.Replace("Loginicon", string.Empty);
				if((str != null) && (!string.IsNullOrEmpty(str))) {
                    TweenRot.tweenGroup = int.Parse(str) - 1;
                }
                TweenRot.from.y = GoeLoginBonus.ITEM_ICON_DIV_ROT.y;
                TweenRot.duration = GoeLoginBonus.ROT_TWEEN_PLAY_TIME;
                // The tween sends FinTween to this object when it finishes, which is what sets
                // TweenEnd.
                TweenRot.eventReceiver = ParentGameObject;
                TweenRot.callWhenFinished = "FinTween";

                // The question-mark sprite is the first UISprite under the rotating object; it
                // starts at z = 1, turned by ITEM_ICON_DIV_ROT.
                nazoIcon = TweenRot.gameObject.GetComponentInChildren<UISprite>();
                if(nazoIcon != null) {
                    nazoIcon.transform.localPosition = new Vector3(0f, 0f, 1f);
                    nazoIcon.transform.localRotation = Quaternion.Euler(GoeLoginBonus.ITEM_ICON_DIV_ROT);
                    nazoIcon.transform.localScale = GoeLoginBonus.ICON_SCALE;
                }
            }
        }
    }

    //アイコンが消去される
    public void EraseFrame() {
        
        //スタンプ有効無効化
        Stamp.enabled = false;
        for(int i=(int)StampNum.STAMP_MIN; i<(int)StampNum.STAMP_MAX; i++) {
            if(StampTween[i] != null) {
                StampTween[i].enabled = false;
            }
        }

        //TweenRot が初期化
        if(TweenRot != null) {
            // Zeroing the rotator and turning the question-mark icon back restores the unrevealed
            // pose, the same as baseSetItem sets.
            TweenRot.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        
        //ハテナアイコン初期化
        if(nazoIcon != null) {
            nazoIcon.transform.localRotation = Quaternion.Euler(GoeLoginBonus.ITEM_ICON_DIV_ROT);
        }

        //アイテムアイコン破棄
        if(ItemIcon != null) {
            // Before the icon goes back to the pool, its level label position and scale are set to
            // the login-bonus values.
            GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
            if(icon != null) {
                icon.levelLabelPosTicket = GoeLoginBonus.ITEM_LABEL_NUM_POS;
                if(icon.levelLabel != null) {
                    icon.levelLabel.transform.localPosition = GoeLoginBonus.ITEM_LABEL_NUM_POS;
                    icon.levelLabel.transform.localScale = GoeLoginBonus.ITEM_LABEL_NUM_SCALE;
                }
            }
        }
        
        //自分を無効化
        gameObject.SetActiveRecursively(false);
        // Runs after deactivation, so the icon is handed back even though the slot is already
        // hidden.
        RecycleItemIcon();
    }
    
    //アイテムアイコン セットアップ
    public void SetItem(int id, bool stamp) {
        // Plain overload: no rotation, icon parented under this transform, level label visible.
        baseSetItem(id, stamp, false, Vector3.zero, null, true);
    }
	
    public void SetItem(int id, bool stamp, bool rotation_flag, Vector3 rotation, Transform set_tr, bool first_level_label_visible) {
        baseSetItem(id, stamp, rotation_flag, Vector3.zero, set_tr, first_level_label_visible);
    }
	
    /// <summary>
    /// id &gt; 0 shows an item; zero or negative clears the slot through EraseFrame.
    /// </summary>
    private void baseSetItem(int id, bool stamp, bool rotation_flag, Vector3 rotation, Transform set_tr, bool first_level_label_visible) {
    //アイコンが表示される
        if(id > 0) {
            //自分を有効化
            gameObject.SetActiveRecursively(true);
            
            //回転を戻す
            Transform tr = transform;
            // set_tr lets the caller choose both the rotation target and the parent of the pooled
            // icon; otherwise this transform is used.
            if(set_tr != null) {
                tr = set_tr;
            }
            if(rotation_flag) {
                tr.transform.localRotation = Quaternion.Euler(rotation);
            }
            
            //アイテムアイコン生成
            ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(id, false, false, 0, -1, -1, false, tr);
            ItemIcon.transform.localScale = Vector3.one;
            ItemIcon.transform.localPosition = Vector3.zero;
            
            GoeItemIcon icon = ItemIcon.GetComponent<GoeItemIcon>();
            // Hides the max sprite and Z icon and sets the level label's visibility from
            // first_level_label_visible. It also caches that label in levelLabel for the rotation.
            if(icon != null) {
                icon.DisableMaxSprite();
                icon.DisableZIcon();
                icon.iconSprite.transform.localScale = GoeLoginBonus.ICON_SCALE;
                icon.levelLabelTicketEnabled = first_level_label_visible;
                icon.levelLabelPosTicket = GoeLoginBonus.ITEM_LABEL_NUM_POS;
                icon.levelLabel.transform.localPosition = GoeLoginBonus.ITEM_LABEL_NUM_POS;
                icon.levelLabel.transform.localScale = GoeLoginBonus.ITEM_LABEL_NUM_SCALE;
                icon.levelLabel.enabled = first_level_label_visible;
                levelLabel = icon.levelLabel;
                icon.SetSubParamScale(0.7294f);
                icon.SetSubParamPosition(new Vector3(-35f, -35f, -1f));
            }
            
            //スタンプアイコン設定
            Stamp.enabled = stamp;
            // A slot that is already stamped shows the stamp at its end scale without playing any
            // tween.
            if(stamp) {
                Stamp.transform.localScale = GoeLoginBonus.STAMP_END_SCALE;
            }
            
            //TweenRot が初期化
            if(TweenRot != null) {
                TweenRot.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }

            //ハテナアイコン初期化
            if(nazoIcon != null) {
                nazoIcon.transform.localRotation = Quaternion.Euler(GoeLoginBonus.ITEM_ICON_DIV_ROT);
            }
        }
        else {
            
            //自分を無効化
            EraseFrame();
        }
    }

    /// <summary>
    /// Hides the level label and restarts the rotation, then sets its duration and delay; TweenEnd
    /// stays false until FinTween.
    /// </summary>
    public void StartTweenRotaion(float time, float delay) {
        TweenEnd = false;
        TweenRot.enabled = true;
        if(levelLabel != null) {
            levelLabel.enabled = false;
        }
        TweenRot.Reset();
        TweenRot.Play(true);
        TweenRot.duration = time;
        TweenRot.delay = delay;
    }
    
    public bool IsTweenEnd() {
        return TweenEnd;
    }
    
    void FinTween() {
        TweenEnd = true;
        //レベル表示を戻す
        if(levelLabel != null) {
            levelLabel.enabled = true;
        }
    }    

    //スタンプアイコンスタンプに届いてエフェクトスタート
    public void StartStampEffect() {
        // First stamp stage: the stamp appears at its start scale and the STAMP_START tween plays
        // from the beginning.
        Stamp.enabled = true;
        Stamp.transform.localScale = GoeLoginBonus.STAMP_START_SCALE;
        StampTween[(int)StampNum.STAMP_START].enabled = true;
        StampTween[(int)StampNum.STAMP_START].Reset();
        StampTween[(int)StampNum.STAMP_START].Play(true);
    }
    
    //スタンプアイコン集約
    void StampStartTweenFin() {
        // Second stage: the stamp starts at half-start scale and the STAMP_END tween plays from
        // the beginning.
        Stamp.enabled = true;
        Stamp.transform.localScale = GoeLoginBonus.STAMP_HALF_START_SCALE;
        StampTween[(int)StampNum.STAMP_END].enabled = true;
        StampTween[(int)StampNum.STAMP_END].Reset();
        StampTween[(int)StampNum.STAMP_END].Play(true);
    }

    public void RecycleItemIcon() {
        // The null check and reset make repeated calls hand the icon back only once.
        if(ItemIcon != null) {
            GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
            ItemIcon = null;
        }
    }
    
    public GameObject GetGameObject() {
        return ParentGameObject;
    }

    public Transform GetTransform() {
        return GetGameObject().transform;
    }
    
    /// <summary>
    /// Depends only on whether ParentGameObject is assigned, not on the object's active state.
    /// </summary>
    public bool IsGameObjectActive() {
        if(GetGameObject() != null) {
            return true;
        }
        
        return false;
    }
    
    public void SetRotaionYZero(Transform tr) {
        if(tr != null) {
            tr.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
    
    public void SetRotaionYInv(Transform tr) {
        if(tr != null) {
            tr.localRotation = Quaternion.Euler(GoeLoginBonus.ITEM_ICON_DIV_ROT);
        }
    }

    public void SetPanel() {
        // Collects every active UIPanel on this object and its children as the set the toggle
        // methods switch.
        UIPanel[] panel = gameObject.GetComponentsInChildren<UIPanel>();
        if(panel != null) {
            childPanel = panel;
        }
    }
}
