/*
 * Draws a comparison bar for one equipment stat, showing the current value against a changed one.
 * SetDiffBar decides whether the value rises or falls and hides everything for categories other
 * than 0 and 1. Otherwise it shows the matching up or down bar, sets the bars to the midpoint,
 * picks the icon and writes the signed difference in green or red. A coroutine then eases the
 * active bar from the midpoint to the computed ratio after a short delay.
 */
using UnityEngine;
using System.Collections;

public class GoeEquipParamDiffBar : MonoBehaviour
{
	public UISprite TypeIcon = null;
	public UILabel DiffParam = null;
	
	public NorvaLixHpAnimation NowBar = null;
	public NorvaLixHpAnimation UpBar = null;
	public NorvaLixHpAnimation DownBar = null;

    public enum DiffType
    {
        UP,
        DOWN,
    }

    void Awake ()
    {
        NowBar.SetHpWidth(320, false);
        UpBar.SetHpWidth(320, false);
        DownBar.SetHpWidth(320, false);
    }
    
    public void SetDiffBar(int now, int after, int category, int power)
    {
        // 差分
        int   diff = after - now;

        DiffType type = DiffType.DOWN;
        // An unchanged value counts as UP.
        if (after >= now) {
            type = DiffType.UP;
        }



        // 割合計算
        int   sum = (power - now) + after;
        // The ratio places now at the midpoint and spans power on either side: power 100, now 60
        // and after 80 give 120 / 200 = 0.6. The result is then clamped to 0..1.
        int   power2 = power + power;
        float per = sum / (float)power2;
        if (per > 1.0f) {
            per = 1.0f;
        }
        if (per < 0.0f) {
            per = 0.0f;
        }



        if (category != 0 && category != 1) {
            NowBar.gameObject.SetActive(false);
            UpBar.gameObject.SetActive(false);
            DownBar.gameObject.SetActive(false);
            DiffParam.enabled = false;
            TypeIcon.enabled = false;
            return;
        }
		
        NowBar.gameObject.SetActive(true);
        DiffParam.enabled = true;
        TypeIcon.enabled = true;


        // OFF
        if (type == DiffType.DOWN) {
            UpBar.gameObject.SetActive(false);
            DownBar.gameObject.SetActive(true);
        } else {
            UpBar.gameObject.SetActive(true);
            DownBar.gameObject.SetActive(false);
        }
        
        

        // The bars start at 0.5, the point that stands for the current value, so the later ease
        // shows only the change.
        if(type == DiffType.DOWN) {
            DownBar.SetHp(0.5f, NorvaLixHpAnimation.AnimeType.None);
            NowBar.SetHp(0.5f, NorvaLixHpAnimation.AnimeType.None);
        } else {
            UpBar.SetHp(0.5f, NorvaLixHpAnimation.AnimeType.None);
            NowBar.SetHp(0.5f, NorvaLixHpAnimation.AnimeType.None);
        }

        switch (category) {
        case 0:
            TypeIcon.spriteName = "ic_mvp_member01";
            break;

        case 1:
            TypeIcon.spriteName = "ic_mvp_hp01" ;
            break;
        }

		// Negative numbers already carry a minus sign, so only zero and positive differences get a
		// plus prefix.
		string str = "+";
		if (diff < 0) {
			str = string.Empty;
		}
		str += diff;
		DiffParam.text = str;
		if (diff < 0) {
			DiffParam.color = Color.red;
		} else {
			DiffParam.color = Color.green;
		}

        StartCoroutine (WaitDialogTween (per, type));
    }


    /// <summary>
    /// Delta Set
    /// </summary>
    IEnumerator WaitDialogTween (float per, DiffType type)
    {
        // The ease begins 0.3 seconds after SetDiffBar returns.
        yield return new WaitForSeconds (0.3f);

        if (type == DiffType.DOWN) {
            DownBar.SetHp(per, NorvaLixHpAnimation.AnimeType.EaseOut);
        } else {
            UpBar.SetHp(per, NorvaLixHpAnimation.AnimeType.EaseOut);
        }
    }
}
