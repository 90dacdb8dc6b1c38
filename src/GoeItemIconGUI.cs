/*
 * Draws a simpler item icon with just the image, a level or clearance label, the new and end/MAX
 * badges and an attribute icon, with no counts, taps or box badges. Init caches the image id and
 * sets the badges, and Start draws through setImages. Start uses whatever ImageID holds when it
 * runs, so an Init call after Start takes effect only after changeComit.
 */
using UnityEngine;
using System.Collections;

public class GoeItemIconGUI : MonoBehaviour {
    /// <summary>
    /// Only the end badge is hidden here; the other badges keep their prefab state until Init or
    /// setImages.
    /// </summary>
    private void Awake() {
        if (endSprite != null) {
            endSprite.enabled = false;		// max非表示
        }
    }

    public int iconId;						// icon id
    public bool iconAnime=false;				// icon anime flag
    public bool dispNew = false;				// icon is new
    public int dispLevel=0;						// weapon level
    private int ImageID;
 

    public UISprite iconSprite;					// icon sprite
    public UITweener iconTween;					// icon tween
    public UILabel levelLabel;
    public UITweener newTween;					// icon new
    public UISprite newSprite;
    public UISprite maxSprite;					// icon max
    public UISprite endSprite;                  // icon end
    public Transform myTransform;				// transform
    public UISprite zIcon;						// zicon

    private void Start() {
        drawIcon();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level) {
        // いれる
        iconId = id;
        iconAnime = anime;
        dispNew = newicon;
        dispLevel = level;

        // There is no branch for an empty id; the table lookup runs for every id.
        GoeTableData tbl = GoeDataTableManager.Instance.GetTableData("itemdatas");
        ImageID = tbl.GetIntFromId(iconId, "icon");

        // MAX表示セット
        SetMaxSprite();
        // Zicon表示セット
        if (zIcon != null) {
            zIcon.enabled = false;
            //---装備アイテムか？
            if (tbl.ContainsId(id) && GoeGenericFunction.Instance.WeaponCategoryCheck(tbl.GetIntFromId(iconId, "category")) && GoeGenericFunction.Instance.CheckOpenRank6()) {
                int JobID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(tbl.GetIntFromId(id, "category"));
                zIcon.spriteName = GoeGenericFunction.Instance.GetCharaAttributeIcon(JobID);
                zIcon.enabled = true;
            }
        }
    }

    /// <summary>
    /// MAX表示セット
    /// </summary>
    void SetMaxSprite() {
        // Both badges are cleared first. A badge shows only if the item row exists and itemExp
        // reaches the column for the current level; level 3, for instance, reads "expball_lv3". At
        // or above MaxUpgradeLevel the end badge is used instead of maxSprite.
        if (maxSprite != null) {
            maxSprite.enabled = false;
            endSprite.enabled = false;
            GoeInventoryInfo itemstatus = GoeUserStatusManager.Instance.GetItemInfo(iconId);
            if (itemstatus != null && GoeDataTableManager.Instance.ContainsId("itemdatas", iconId)) {
                int req_exp = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "expball_lv" + itemstatus.itemLevel.ToString());
                if (itemstatus.itemExp >= req_exp) {
                    if (itemstatus.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
                        endSprite.enabled = true;
                    } else {
                        maxSprite.enabled = true;
                    }
                }
            }
        }
    }

    // comit変更
    public void changeComit(bool isAnimation) {
        ImageID = 0;
        setImages(isAnimation);
    }

    /// <summary>
    /// new表示＋Tween
    /// </summary>
    public void ShowNew() {
        if (dispNew) return;		// すでに表示中はしない
        dispNew = true;
        newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        newTween.enabled = true;
        newSprite.enabled = true;
    }

    /// <summary>
    /// MAXとnew同時表示＋Tween
    /// </summary>
    public void ShowMAX() {
        if (dispNew) return;		// すでに表示中はしない
        dispNew = true;
        newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        newTween.enabled = true;
        if (dispLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
            newSprite.enabled = false;		// new非表示
            endSprite.enabled = true;		// max表示
        } else {
            newSprite.enabled = true;		// newのみ表示
            endSprite.enabled = false;		// max非表示
        }
    }

    /// <summary>
    /// new + max すべて消す
    /// </summary>
    public void HideAll() {
        // Clearing dispNew lets ShowNew and ShowMAX act again.
        dispNew = false;
        newSprite.enabled = false;
        endSprite.enabled = false;
    }

    private void drawIcon() {
        // There is no isPlaying check, since this class does not run in edit mode.
        setImages(true);
    }
    /// <summary>
    /// アイコン表示
    /// </summary>
    /// <param name="isAnimation"></param>
    private void setImages(bool isAnimation) {
        // Same fallback as in the other icon: the cached id, then the "icon" column, then iconId
        // itself.
        if (ImageID == 0) {
            if (iconId > 0) {
                ImageID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "icon");
            }
            if (ImageID == 0) {
                ImageID = iconId;
            }
        }

        // アイコン指定
        if (iconSprite) {
            GoeIconManager2.Instance.ApplyIcon(iconSprite, ImageID);
        }
        
        // アイコンがアニメの場合
        if (isAnimation && iconAnime){
            iconTween.enabled = true;
        }

        int cataId = 0;
        if (iconId > 0) {
            cataId = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "category");
        }
        // This category set omits 249, always shows the label and leaves its position unchanged.
        if (cataId == 94 || cataId == 95 || cataId == 91) {
            levelLabel.enabled = true;
            levelLabel.text = "×" + GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "clearance");
        } else if(cataId == 96) {
            levelLabel.text = string.Empty;
            if (levelLabel.enabled) {
                levelLabel.enabled = false;
            }
        } else  if (dispLevel > 0) {
            levelLabel.enabled = true;
            levelLabel.text = "+" + dispLevel;
        } else {
            levelLabel.text = string.Empty;
            if (levelLabel.enabled) {
                levelLabel.enabled = false;
            }
        }
        if (dispNew) {
            
            if (dispLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
                
                if (endSprite != null) {
                    endSprite.enabled = true;		// max表示
                }
                
                if (newSprite != null) {
                    newSprite.enabled = false;		// new非表示
                }
            } else {
                if (endSprite != null) {
                    endSprite.enabled = false;		// max非表示
                }
                
                if (newSprite != null) {
                    newSprite.enabled = true;		// newのみ表示
                }
            }
            // The delay depends only on isAnimation, not on iconAnime, and there is no else
            // branch, so the tween otherwise keeps its current state.
            if (isAnimation) {
                newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                StartCoroutine(delayNew(0.5f));
            }
        } else if (newSprite.enabled) {
            newSprite.enabled = false;
        }

    }
    /// <summary>
    /// 時間差でnew入れるよ
    /// </summary>
    /// <param name="time">時間差対象</param>
    /// <returns></returns>
    IEnumerator delayNew(float time) {
        // Enables the new tween after the delay; it stays off if the GameObject is deactivated
        // first.
        yield return new WaitForSeconds(time);
        newTween.enabled = true;
    }

}
