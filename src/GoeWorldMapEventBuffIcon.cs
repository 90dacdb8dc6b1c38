/*
 * Drives one event buff icon on the world map. SetupIcon picks the icon and frame sprites from a
 * type index and remembers the owning base. StartEventBuffIconEffect plays the scale, rotation and
 * alpha tweens with a flash for one second. A tap reports the icon's position and type back to the
 * base. The effect coroutine is started by name, so StopWaitEventBuffIconEffect can stop it.
 */
using UnityEngine;
using System.Collections;

public class GoeWorldMapEventBuffIcon : MonoBehaviour {
	
	public UISprite Icon;
	public UISprite BG;
	public UISprite Flash;
	public TweenScale[]	tScale;
	public TweenRotation[]	tRotation;
	public TweenAlpha[]	tAlpha;
	
	private GoeWorldMapEventBuffIconBase WorldMapEventBuffIconBase;
	
	public	GameObject		IoncRoot;
	public	BoxCollider		bCollider;
	
	// タップされた時に削除処理をさせたいのでメンバ変数化
	int BuffIconType;
	
	/// <summary>
	/// アイコン画像名
	/// </summary>
	private string[]	LargeIconName = new string[]{
		"",
		"ic_buff_drop_all",
		"ic_buff_exp",
		"ic_buff_cost",
		"ic_buff_crown",
		"ic_buff_ex_battle",
		"ic_buff_other",
		"ic_buff_technical_1",
		"ic_buff_technical_2",
		"ic_buff_kick_wait"
	};

	/// <summary>
	/// アイコン画像名 (詳細アイコン)
	/// </summary>
	private string[]	SmallIconName = new string[]{
		"",
		"ic_buff_gold",
		"ic_buff_jewel",
		"ic_buff_platinum",
		"ic_buff_material",
		"ic_buff_rainbow",
		"ic_buff_exp",
		"ic_buff_cost",
		"ic_buff_crown",
		"ic_buff_ex_battle",
		"ic_buff_other",
		"ic_buff_technical_1",
		"ic_buff_technical_2",
		"ic_buff_kick_wait"
	};
	
	/// <summary>
	/// type indexes the name arrays, so it must be 0..9 for large icons and 0..13 for small ones,
	/// or the lookup throws.
	/// </summary>
	public void		SetupIcon(int type, bool islarge, GoeWorldMapEventBuffIconBase _WorldMapEventBuffIconBase)
	{
		SetIconImage(type, islarge);
		SetBG(type, islarge);
		Flash.enabled = false;
		WorldMapEventBuffIconBase = _WorldMapEventBuffIconBase;
		
		BuffIconType = type;
	}
	
	private void	SetIconImage(int type, bool islarge)
	{
		if (islarge)
		{
			Icon.spriteName = LargeIconName[type];
		}
		else
		{
			Icon.spriteName = SmallIconName[type];
		}
	}

	/// <summary>
	/// Only small icons with a type below 6 get the detail frame; large icons and any type of 6 or
	/// more use the category frame.
	/// </summary>
	private void	SetBG(int type, bool islarge)
	{
		// 通常コンテンツ
		if (type >= 6)
		{
			BG.spriteName = "ic_buff_category_frame";
		}
		else if (islarge)
		{
			BG.spriteName = "ic_buff_category_frame";			
		}
		else
		{
			BG.spriteName = "ic_buff_detail_frame";			
		}
	}

	public void	StartEventBuffIconEffect()
	{
		// Returns scale, flash angle and flash transparency to the tween start values before
		// replaying.
		InitIconEffect();
		
		Flash.enabled = true;
		for (int i=0; i<tScale.Length; i++)
		{
			tScale[i].Reset();
			tScale[i].enabled = true;
		}
		for (int i=0; i<tRotation.Length; i++)
		{
			tRotation[i].Reset();
			tRotation[i].enabled = true;
		}
		for (int i=0; i<tAlpha.Length; i++)
		{
			tAlpha[i].Reset();
			tAlpha[i].enabled = true;
		}
		
		StartCoroutine("WaitEventBuffIconEffect");
	}
	
	private IEnumerator WaitEventBuffIconEffect()
	{
		// After one second the icon is restored and the flash hidden, whether or not the tweens
		// have finished.
		yield return new WaitForSeconds(1.0f);
		
		InitIconEffect();
		
		Flash.enabled = false;
	}
	
	public void	StopWaitEventBuffIconEffect()
	{
		// The tweens are disabled without a reset, so the icon keeps the pose they reached.
		StopCoroutine("WaitEventBuffIconEffect");
		
		for (int i=0; i<tScale.Length; i++)
		{
			tScale[i].enabled = false;
		}
		for (int i=0; i<tRotation.Length; i++)
		{
			tRotation[i].enabled = false;
		}
		for (int i=0; i<tAlpha.Length; i++)
		{
			tAlpha[i].enabled = false;
		}
	}
	
	private	void	InitIconEffect()
	{
		// The first tween of each kind is the reference, so tScale and tRotation must not be
		// empty.
		IoncRoot.transform.localScale = tScale[0].from;
		Flash.transform.eulerAngles = tRotation[0].from;
		Flash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}
	
	/// <summary>
	/// タップされた時の処理
	/// </summary>
	private void	TapWorldMapEventBuffIcon()
	{
		// タップされて再生されました。
		if(WorldMapEventBuffIconBase != null){
			// Without a base from SetupIcon, a tap does nothing.
			WorldMapEventBuffIconBase.TapEventBuffIcon(gameObject.transform.localPosition,BuffIconType);
		}
	}
}
