/*
 * Shows a scrolling text banner about active upgrade discounts and bonuses on a label driven by a
 * TweenPosition, and lets the user drag it by touch. A Setup method records the ticker type,
 * clears state and calls the matching Start method, which builds the text from
 * GoeDynamicStatusManager flags and table texts and hands it to SetTicker. SetTicker places the
 * label past the right anchor edge, tweens it left, and after three seconds Update nudges it
 * further until its whole width has passed, then RestartTicker replays the tween once more. Update
 * also rebuilds the text for the stored type whenever the left anchor's distance from centre
 * changes and then holds still for a frame.
 */
using UnityEngine;
using System.Collections;

public class GoeItemEquipUpgradeSupporterTicker : MonoBehaviour {
	public TweenPosition TickerTween;
	public UILabel TickerLabel;
	public UIAnchor AnchorL;
	
	private string TickerText = string.Empty;
	/// <summary>
	/// Gap in local units kept between the anchor edge and the label at both ends of a pass.
	/// </summary>
	private int TickerSpace = 30;
	/// <summary>
	/// Set only by WaitMoveTicker and touch release, and only while MoveCount is below 1, so
	/// Update's per-frame scroll runs during the first pass only.
	/// </summary>
	private bool enablesTicker = false;

	/// <summary>
	/// Only y and z are kept from these presets; SetTicker overwrites both x values from the anchor
	/// width.
	/// </summary>
	private Vector3 TickerLabelStartPos = new Vector3(350.0f, -73.0f, 200.0f);
	private Vector3 TickerLabelEndPos = new Vector3(-280.0f, -73.0f, 200.0f);
	private Vector3 TickerTapPos = Vector3.zero;
	private Vector3 TickerMovePos = Vector3.zero;
	private bool TapTicker = false;
	/// <summary>
	/// Label x captured on press, then shifted by each drag delta.
	/// </summary>
	private float TickerMoveOffset = 0.0f;
	private TICKER_TYPE TickerType;
	/// <summary>
	/// Counts finished passes; once it reaches 1, later passes only play the tween and stop at the
	/// end position.
	/// </summary>
	private int MoveCount = 0;
	
	/// <summary>
	/// Anchor width from the previous frame, compared in Update to spot a width change.
	/// </summary>
	private float tempwidth = 0.0f;
	private bool ChangeWidth = false;
	
	/// <summary>
	/// Picks which Start method ChangeRotationTicker and Update rerun.
	/// </summary>
	enum TICKER_TYPE
	{
		SUPPORTER,
		ITEM_UPGRADE,
		MEMBER,
		SKILL,
	}
	
	void Start ()
	{
		tempwidth = Mathf.Abs(AnchorL.transform.localPosition.x);
	}
	
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
	}
	
	public void SetupSupporterTicker()
	{
		TickerType = TICKER_TYPE.SUPPORTER;
		InitTicker();
		StartSupporterTicker();
	}
	
	public void SetupItemUpGradeTicker()
	{
		TickerType = TICKER_TYPE.ITEM_UPGRADE;
		InitTicker();
		StartItemUpGradeTicker();
	}
	
	public void SetupMemberUpGradeTicker()
	{
		TickerType = TICKER_TYPE.MEMBER;
		InitTicker();
		StartMemberUpGradeTicker();
	}
	
	public void SetupSkillUpGradeTicker()
	{
		TickerType = TICKER_TYPE.SKILL;
		InitTicker();
		StartSkillUpGradeTicker();
	}
	
	/// <summary>
	/// Stops both delayed coroutines by name, which works because SetTicker and CheckEndPos start
	/// them by name, then clears the text and pass count so the next Start method begins a fresh
	/// first pass.
	/// </summary>
	public void InitTicker()
	{
		StopCoroutine("WaitMoveTicker");
		StopCoroutine("WaitTicketMoveStart");
		enablesTicker = false;
		TickerTween.enabled = false;
		TickerLabel.text = string.Empty;
		TickerText = string.Empty;
		MoveCount = 0;
		TickerTween.enabled = false;		
	}
	
	/// <summary>
	/// Clears the ticker now and rebuilds it two fixed steps later, letting the anchor settle in
	/// its new layout first.
	/// </summary>
	public void ChangeRotationTicker()
	{
		InitTicker();
		StartCoroutine(WaitResetTicker());
	}
	
	IEnumerator WaitResetTicker()
	{
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		if( TickerType == TICKER_TYPE.SUPPORTER )
		{
			StartSupporterTicker();
		}
		else if( TickerType == TICKER_TYPE.ITEM_UPGRADE )
		{
			StartItemUpGradeTicker();			
		}
		else if( TickerType == TICKER_TYPE.MEMBER )
		{
			StartMemberUpGradeTicker();
		}
		else if( TickerType == TICKER_TYPE.SKILL )
		{
			StartSkillUpGradeTicker();
		}
	}
	
	/// <summary>
	/// Joins up to four bonus texts, each gated by its own flag, with two spaces between them. In
	/// each text, "%d" is replaced by the matching value only when that value is neither 0 nor 999;
	/// otherwise the placeholder stays. If no flag is set, TickerText stays empty and SetTicker
	/// does nothing.
	/// </summary>
	public void StartSupporterTicker()
	{
		MoveCount = 0;
		TickerText = string.Empty; 
		
		if( GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017112 );
			if( GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusVal != 0 && GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusVal != 999 )
			{
				if( TempText.IndexOf("%d") != -1 )
				{
					TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusVal.ToString() );
				}
			}		
			TickerText += TempText;			
		}
		
		if( GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthPatch == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017113 );
			if( GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthVal != 0 && GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthVal != 999 )
			{
				if( TempText.IndexOf("%d") != -1 )
				{
					TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthVal.ToString() );
				}
			}			
			
			if( TickerText.Length > 0 )
			{
				TickerText += "  ";
			}
			TickerText += TempText;
		}
		
		if( GoeDynamicStatusManager.Instance.PetUpGradeCostOff == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017114 );
			if( GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal != 0 && GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal != 999 )
			{
				if( TempText.IndexOf("%d") != -1 )
				{
					TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.PetUpGradeCostOffVal.ToString() );
				}	
			}
			
			if( TickerText.Length > 0 )
			{
				TickerText += "  ";
			}
			TickerText += TempText;
		}
		
		if( GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationPatch == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017115 );
			if( GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationVal != 0 && GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationVal != 999 )
			{
				if( TempText.IndexOf("%d") != -1 )
				{
					TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationVal.ToString() );
				}	
			}
			
			if( TickerText.Length > 0 )
			{
				TickerText += "  ";
			}
			TickerText += TempText;
		}
		
		SetTicker();		
	}
	
	/// <summary>
	/// Shows a single text. Its "%d" is filled from the Patch value when the Patch flag is set, and
	/// from the GM value only when Patch is off and the GM flag is on. Either value is skipped if
	/// it is 0 or 999, which leaves the placeholder in place.
	/// </summary>
	public void StartItemUpGradeTicker()
	{
		MoveCount = 0;
		TickerText = string.Empty; 
		
		if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOff == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017142 );
			if( TempText.IndexOf("%d") != -1 )
			{
				if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOffPatch == true )
				{
					if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal != 0 && GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal != 999 )
					{
						TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.ItemUpGradeCostOffVal.ToString() );
					}
				}
				else
				{
					if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOffGM == true)
					{
						if( GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM != 0 && GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM != 999 )
						{
							TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.ItemUpGradeCostOffValGM.ToString() );
						}
					}
				}
			}
			TickerText = TempText;
		}
		
		SetTicker();		
	}
	
	public void StartMemberUpGradeTicker()
	{
		MoveCount = 0;
		TickerText = string.Empty; 
		
		if( GoeDynamicStatusManager.Instance.MemberUpGradeCostOff == true )
		{
			string TempText = GoeDataTableManager.Instance.GetText( 2017143 );
			if( TempText.IndexOf("%d") != -1 )
			{
				if( GoeDynamicStatusManager.Instance.MemberUpGradeCostOffPatch == true )
				{
					if( GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal != 0 && GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal != 999 )
					{
						TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal.ToString() );
					}
				}
				else
				{
					if(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffGM == true)
					{
						if( GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM != 0 && GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM != 999 )
						{
							TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM.ToString() );
						}
					}
				}
			}
			TickerText = TempText;
		}
		
		SetTicker();		
	}
	
	public void StartSkillUpGradeTicker()
	{
		MoveCount = 0;
		TickerText = string.Empty; 
		
		if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOff == true )
		{			
			string TempText = GoeDataTableManager.Instance.GetText( 2017144 );
			if( TempText.IndexOf("%d") != -1 )
			{
				if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffPatch == true )
				{
					if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal != 0 && GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal != 999 )
					{
						TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal.ToString() );
					}
				}				else
				{
					if(GoeDynamicStatusManager.Instance.SkillUpGradeCostOffGM == true)
					{
						if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM != 0 && GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM != 999 )
						{
							TempText = TempText.Replace( "%d", GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM.ToString() );
						}
					}
				}
			}
			TickerText = TempText;
		}
		
		SetTicker();		
	}
	
	/// <summary>
	/// Example: with the anchor at x -320, width is 320, so the label starts at 350 and tweens to
	/// -320. If relativeSize.x is 10, textwidth is 280, and Update restarts the pass once x reaches
	/// -320 - 280 - 30 = -630.
	/// </summary>
	void SetTicker()
	{
		// An empty text leaves the label as it was and starts no tween.
		if( string.IsNullOrEmpty( TickerText ) )
		{
			return;
		}

		
		TickerLabel.text 	= TickerText;
		
		float width = 0.0f;
		
		width = Mathf.Abs( AnchorL.transform.localPosition.x );
		
		TickerLabelStartPos.x = width + TickerSpace;
		TickerLabel.transform.localPosition = TickerLabelStartPos;
		

		TickerTween.from = TickerLabelStartPos;
				
		TickerLabelEndPos.x = width * -1;
		TickerTween.to = TickerLabelEndPos;
		TickerTween.Reset();
		TickerTween.Play(true);
		
		float textwidth = 0.0f;
		textwidth = TickerLabel.relativeSize.x;
		// The label's relative size is scaled by 28 to get a width in local units.
		textwidth = 28.0f * textwidth;
		TickerMovePos=new Vector3(TickerLabelEndPos.x - textwidth - TickerSpace, -73.0f, 200.0f);	
		StartCoroutine("WaitMoveTicker");
	}
	
	/// <summary>
	/// Grants manual scrolling after a three-second delay, but only on the first pass. Later passes
	/// rely on the tween alone.
	/// </summary>
	IEnumerator WaitMoveTicker()
	{
		yield return new WaitForSeconds (3);
		if( MoveCount < 1 )
		{
			enablesTicker = true;
		}
	}
	
	/// <summary>
	/// Freezes the ticker where it is and stops any pending delayed start, so a drag begins from
	/// the label's current x.
	/// </summary>
	public void PressTickerBG()
	{
		TapTicker = true;
		enablesTicker = false;
		TickerMoveOffset = TickerLabel.transform.localPosition.x;
		TickerTween.enabled = false;
		StopCoroutine("WaitMoveTicker");
		StopCoroutine("WaitTicketMoveStart");
	}
	
	/// <summary>
	/// Called when the label has scrolled fully past. It resets the label to the start and replays
	/// the tween, and the raised MoveCount stops WaitMoveTicker from turning per-frame scrolling
	/// back on.
	/// </summary>
	void RestartTicker( )
	{
		MoveCount++;
		enablesTicker = false;
		TapTicker = false;
		TickerTween.enabled = false;
		StopCoroutine("WaitMoveTicker");
		TickerLabel.transform.localPosition = TickerLabelStartPos;
		TickerTween.Reset();
		TickerTween.Play(true);
		StartCoroutine("WaitMoveTicker");
	}
	
	public bool GetTapTicker()
	{
		return TapTicker;
	}
	
	void CheckEndPos()
	{	
		StartCoroutine("WaitTicketMoveStart");		
	}
	
	/// <summary>
	/// After three seconds, tweens from wherever the drag left the label to the stored end
	/// position.
	/// </summary>
	IEnumerator WaitTicketMoveStart()
	{
		yield return new WaitForSeconds(3);
		TickerTween.from = TickerTween.transform.localPosition;	
		TickerTween.Reset();
		TickerTween.Play(true);
	}
	
	void Update()
	{
		float width = 0.0f;
		
		width = Mathf.Abs( AnchorL.transform.localPosition.x );
		
		#region
		// A width change first sets ChangeWidth. The rebuild happens only on a later frame whose
		// width matches the frame before it, so the text is redone once after resizing stops.
		if( ChangeWidth == true )
		{
			if( tempwidth == width )
			{
				if( TickerType == TICKER_TYPE.SUPPORTER )
				{
					StartSupporterTicker();
				}
				else if( TickerType == TICKER_TYPE.ITEM_UPGRADE )
				{
					StartItemUpGradeTicker();
				}
				else if( TickerType == TICKER_TYPE.MEMBER )
				{
					StartMemberUpGradeTicker();
				}
				else if( TickerType == TICKER_TYPE.SKILL )
				{
					StartSkillUpGradeTicker();
				}
				ChangeWidth = false;
			}			
			tempwidth = width;
		}
		else
		{
			if( tempwidth != width )
			{
				ChangeWidth = true;
			}
		}
		#endregion WIDTH
		
		if( enablesTicker == false )
			return;

		if( string.IsNullOrEmpty( TickerText ) )
		{
			return;
		}
		
		Vector3 pos = TickerLabel.transform.localPosition;
		
		// Moves left 2 units per frame, so the speed depends on frame rate.
		pos.x -= 2.0f;	
		
		TickerLabel.transform.localPosition = pos;
		if( TickerLabel.transform.localPosition.x <= TickerMovePos.x )
		{
			RestartTicker();
		}
	}
	
	/// <summary>
	/// Ignored unless PressTickerBG started a drag. Horizontal deltas are added to the saved offset
	/// and only x is changed.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if( TapTicker == false )
			return;
		
		TickerMoveOffset += pos.x;
		
		Vector3 tickerpos = TickerLabel.transform.localPosition;
		tickerpos.x = TickerMoveOffset;

		TickerLabel.transform.localPosition = tickerpos;
	}
	
	/// <summary>
	/// On release, a first-pass ticker resumes per-frame scrolling at once. Otherwise the tween
	/// resumes after a three-second delay.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{		
		if( TapTicker == false )
			return;
		
		TapTicker = false;
		
		if( MoveCount < 1 )
		{
			enablesTicker = true;
		}
		else
		{
			CheckEndPos();
		}

	}
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if( TapTicker == false )
			return;	
		
		TapTicker = false;
		
		if( MoveCount < 1 )
		{
			enablesTicker = true;
		}
		else
		{
			CheckEndPos();
		}
	}
}
