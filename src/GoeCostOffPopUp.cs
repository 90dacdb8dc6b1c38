/*
 * Shows one or two percentage messages on a popup and can make them flash. Each setter fills
 * labels from text table entries with %d replaced, records in RecipeDrawType whether one label,
 * two labels or none are used, and then calls SetDrawStatus. Update toggles visibility every 1.8
 * seconds while flashing is on and isRecipeDraw is off. SetRecipeEvent sets isRecipeDraw, so
 * recipe messages don't flash until SetisRecipeDraw(false) is called.
 */
using UnityEngine;

public class GoeCostOffPopUp : MonoBehaviour
{
	public enum RECIPE_DRAW_TYPE
	{
		ONE,
		TWO,
		NONE,
	}
	
	public UILabel    OffLabel;
	public UISprite BG;
	
	public UILabel    OffLabel_1;
	public UISprite BG_1;
	
	public UILabel    OffLabel_2;
	public UISprite BG_2;
	
	public GameObject OneObject;
	public GameObject TwoObject;
	
	
	private bool isAnime 	  = false;
	private bool isType		  = false;
	private float Cnt = 0;
	private RECIPE_DRAW_TYPE RecipeDrawType = RECIPE_DRAW_TYPE.NONE;
	private bool isRecipeDraw = false;
	
	private float DropUpPer = 0;
	private float SuccessPer = 0;
	
	
	// コスト安くなる表示を消す
	public void ErasePercent()
	{
		SetDrawStatus(false);
		isAnime = false;
		RecipeDrawType = RECIPE_DRAW_TYPE.NONE;
	}
	
	public void SetPercent(int per, bool flashing)
	{
		// Zero or a negative value hides the popup and resets the mode to NONE, so later
		// SetDrawStatus calls keep everything hidden.
		if(per <= 0)
		{
			ErasePercent();
			return;
		}
		
		isAnime = flashing;
		isType  = true;
		isRecipeDraw = false;
		string str = GoeDataTableManager.Instance.GetText(2002093);
		OffLabel.text = str.Replace("%d", per.ToString());
		OffLabel.transform.localScale = new Vector3(26f, 26f, 1.0f);
		Cnt = 0;
		RecipeDrawType = RECIPE_DRAW_TYPE.ONE;
		SetDrawStatus(true);
	}
	
	public void SetMessage(bool flashing)
	{
		isAnime = flashing;
		isType  = true;
		isRecipeDraw = false;
		OffLabel.text = GoeDataTableManager.Instance.GetText(2002113);
		OffLabel.transform.localScale = new Vector3(21f, 21f, 1.0f);
		Cnt = 0;
		RecipeDrawType = RECIPE_DRAW_TYPE.ONE;
		SetDrawStatus(true);
	}
	
	public void SetUpMessage(int per, bool flashing, bool isdrop)
	{
		isAnime = flashing;
		isType  = true;
		isRecipeDraw = false;
		// per is given in tenths, so 155 becomes 15.5 before it is passed to ToRoundDown with 1
		// decimal place.
		float ResultPer = (per/10.0f);
		ResultPer = (float)GoeGenericFunction.Instance.ToRoundDown(ResultPer, 1);
		string str = string.Empty;
		if(isdrop)
			str = GoeDataTableManager.Instance.GetText(2002189);
		else
			str = GoeDataTableManager.Instance.GetText(2002190);
		OffLabel.text = str.Replace("%d", ResultPer.ToString());
		OffLabel.transform.localScale = new Vector3(20f, 20f, 1.0f);
		Cnt = 0;
		RecipeDrawType = RECIPE_DRAW_TYPE.ONE;
		SetDrawStatus(true);
	}
	
	public void SetRecipeEvent(int dropper, int succsessper,bool flashing ,bool isDraw)
	{
		isAnime = flashing;
		isType  = true;
		isRecipeDraw = true;
		Cnt = 0;
		if(dropper != 0)
			DropUpPer = (float)GoeGenericFunction.Instance.ToRoundDown((dropper/10.0f), 1);
		else
			DropUpPer = 0f;
		
		if(succsessper != 0)
			SuccessPer = (float)GoeGenericFunction.Instance.ToRoundDown((succsessper/10.0f), 1);
		else
			SuccessPer = 0f;
		
		// Two nonzero inputs use the two-label layout, one uses the single label, and none hides
		// everything. For example, dropper 50 with succsessper 0 gives ONE, showing 5.
		if(dropper != 0 && succsessper != 0)
			RecipeDrawType = RECIPE_DRAW_TYPE.TWO;
		else if(dropper != 0 || succsessper != 0 )
			RecipeDrawType = RECIPE_DRAW_TYPE.ONE;
		else
			RecipeDrawType = RECIPE_DRAW_TYPE.NONE;
		
		OffLabel.transform.localScale = new Vector3(20f, 20f, 1.0f);
		OffLabel_1.transform.localScale = new Vector3(20f, 20f, 1.0f);
		OffLabel_2.transform.localScale = new Vector3(20f, 20f, 1.0f);
		SetLabel();
		SetDrawStatus(isDraw);
		
	}
	
	private void SetLabel()
	{
		// 今のモード
		string str = string.Empty;
		// In the TWO layout, label 1 gets the drop text and label 2 gets the success text. The
		// same str variable is reused for both.
		if(RecipeDrawType == RECIPE_DRAW_TYPE.TWO)
		{
			if(DropUpPer != 0)
				str = GoeDataTableManager.Instance.GetText(2002189);
			OffLabel_1.text = str.Replace("%d", DropUpPer.ToString());
			
			if(SuccessPer != 0)
				str = GoeDataTableManager.Instance.GetText(2002190);
			OffLabel_2.text = str.Replace("%d", SuccessPer.ToString());
		}
		else if(RecipeDrawType == RECIPE_DRAW_TYPE.ONE)
		{
			// In the ONE layout, whichever value is nonzero is written to OffLabel, with drop
			// checked first.
			if(DropUpPer != 0)
			{
				str = GoeDataTableManager.Instance.GetText(2002189);
				OffLabel.text = str.Replace("%d", DropUpPer.ToString());
			}
			else if(SuccessPer != 0)
			{
				str = GoeDataTableManager.Instance.GetText(2002190);
				OffLabel.text = str.Replace("%d", SuccessPer.ToString());
			}
		}			
	}
	
	public void SetRecipePerLable(bool _type)
	{
		SetDrawStatus(_type);
	}
	
	private void SetDrawStatus(bool _draw)
	{
		// When OneObject is unassigned, the single layout falls back to enabling OffLabel and BG
		// directly. TWO has no such fallback, so it shows nothing when TwoObject is missing.
		if(RecipeDrawType == RECIPE_DRAW_TYPE.ONE)
		{
			if(OneObject != null)
				OneObject.SetActive(_draw);
			else
			{
				OffLabel.enabled = _draw;
				BG.enabled = _draw;
			}
			
			if(TwoObject != null)
				TwoObject.SetActive(false);
		}
		else if(RecipeDrawType == RECIPE_DRAW_TYPE.TWO)
		{
			if(OneObject != null)
				OneObject.SetActive(false);
			else
			{
				OffLabel.enabled = false;
				BG.enabled = false;
			}
			
			if(TwoObject != null)
				TwoObject.SetActive(_draw);
		}
		else
		{
			if(OneObject != null)
				OneObject.SetActive(false);
			else
			{
				OffLabel.enabled = false;
				BG.enabled = false;
			}
			
			if(TwoObject != null)
				TwoObject.SetActive(false);
		}
	}
	
	// Cycle無効かするやつ
	public void SetisRecipeDraw(bool _state)
	{
		// Setting this to true freezes the flashing in whatever visible state it is in at that
		// moment.
		isRecipeDraw = _state;
	}
	
	void Update ()
	{
		if(isAnime && !isRecipeDraw)
		{
			Cnt += Time.deltaTime;
		
			// Cnt resets to 0 rather than subtracting 1.8, so any overshoot is dropped. The
			// setters leave isType true, so the first toggle hides the message.
			if(Cnt >= 1.8f)
			{
				Cnt = 0;
				if(isType)
					isType = false;
				else
					isType = true;
				SetDrawStatus(isType);
			}
		}
	}

}
