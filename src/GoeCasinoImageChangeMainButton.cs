/*
 * Drives a main button's look from a table of sprite names indexed by a display-type enum. Each
 * OnPress call flips a pressed flag. It then uses the current type's entry to swap the sprite to
 * the on or off name, set the button's scale, and move each listed transform to its on or off
 * local position. Other code can change the display type, or force the sprite to the MBIT_BLACK
 * entry without touching the pressed flag.
 */
using System;
using UnityEngine;

/// <summary>
/// 表示変更ボタン情報
/// </summary>
[System.Serializable]
public class CasinoImageChangeMainButtonInfo
{
	public string onName;
    public string offName;
    public string autoName;
}

/// <summary>
/// ボタンを押した際にオフセットする位置等の情報
/// </summary>
[System.Serializable]
public class CasinoMainButtonPressOffset
{
    public Transform changeObject;
    public Vector3 onPos;
    public Vector3 offPos;
}

/// <summary>
/// 表示変更ボタン
/// </summary>
public class GoeCasinoImageChangeMainButton : MonoBehaviour
{
    public UISlicedSprite spriteMainButton = null;
    public UISprite spriteAutoLabel = null;

    // 表示情報配列
    public CasinoImageChangeMainButtonInfo[] imageChangeInfos = null;

    // ボタンを押した際にオフセットする位置
    public CasinoMainButtonPressOffset[] offsetObjects = null;

	// 表示タイプ
	public MAIN_BUTTON_INFO_TYPE infoType;

	// ボタンを押した際のスケール
	public Vector3 onScale;
	public Vector3 offScale;

    // 押したかどうか
	bool isPress = false;

    /*
     * 初期化
     */
    void Start()
    {
        // Replaces any inspector-assigned sprite with the UISlicedSprite on this same object, so
        // the button must carry that component.
        spriteMainButton = gameObject.GetComponent<UISlicedSprite>();
    }

    /*
     * ボタンを押した際の処理
     */
    void OnPress()
    {
        // The pressed state is tracked here rather than read from an argument: each call flips it,
        // so calls must alternate between press and release.
        if (!isPress)
        {
            CasinoImageChangeMainButtonInfo info = GetInfo(infoType);
            if (info == null)
            {
                return;
            }

            isPress = true;
            spriteMainButton.spriteName = info.onName;
			
			transform.localScale = onScale;
			OffsetPos(true);
        }
        else
        {
            CasinoImageChangeMainButtonInfo info = GetInfo(infoType);
            if (info == null)
            {
                return;
            }

            isPress = false;
            spriteMainButton.spriteName = info.offName;
			
			transform.localScale = offScale;
			OffsetPos(false);
        }
    }

	public CasinoImageChangeMainButtonInfo GetInfo(MAIN_BUTTON_INFO_TYPE _infoType)
	{
		// The enum value is used directly as an array index, so imageChangeInfos needs an entry at
		// every index in use, including MBIT_BLACK.
		return imageChangeInfos[(int)_infoType];
	}

	public void ChangeInfoType(MAIN_BUTTON_INFO_TYPE _infoType)
    {
        infoType = _infoType;
    }

	public MAIN_BUTTON_INFO_TYPE GetInfoType()
	{
		return infoType;
	}

	public void EnableMainButtonSprite(bool _flag)
	{
		CasinoImageChangeMainButtonInfo info;

		if(_flag)
		{
			info = GetInfo(infoType);
		}
		else
		{
			info = GetInfo(MAIN_BUTTON_INFO_TYPE.MBIT_BLACK);
		}

        if (info == null)
        {
            return;
        }

        // Always uses the off name, whatever isPress holds, and the auto label takes the same
        // entry's autoName.
        spriteMainButton.spriteName = info.offName;
        spriteAutoLabel.spriteName = info.autoName;
	}

	// ボタンを押した際にオフセットする位置
	public void OffsetPos(bool _isOn)
	{
		for(int i = 0;i < offsetObjects.Length;i++)
		{
			CasinoMainButtonPressOffset offsetObject = offsetObjects[i];
			
			// Empty slots and entries without a target are skipped, and the loop carries on with
			// the rest.
			if(offsetObject == null || offsetObject.changeObject == null)
			{
				continue;
			}

			if(_isOn)
			{
				offsetObject.changeObject.localPosition = offsetObject.onPos;
			}
			else
			{
				offsetObject.changeObject.localPosition = offsetObject.offPos;
			}
		}
	}
}
