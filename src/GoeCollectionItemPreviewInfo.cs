/*
 * Lays out an item info panel in one of six layouts and, for recipe items, shows the recipe's
 * NormalResultItem and DaiseikouResultItem. SetType takes a Param and ignores types outside Def to
 * Princess and repeats of the current non-recipe type. Otherwise it writes one entry from each
 * Def* array into the y position or y scale of a matching transform. For recipes it refreshes
 * goeMixedItemDataUnion from the recipe id and, on success, shows ResultItemRoot and fills both
 * result items. Awake creates the union and the two result items through util, which SetType and
 * RecyclingIcon then rely on.
 */
using System;
using UnityEngine;

public class GoeCollectionItemPreviewInfo : MonoBehaviour
{
	public Transform ItemRoot;

	public Transform Bg;

	public Transform BgNa;

	/// <summary>
	/// Starts at None, so the first valid SetType always applies its layout.
	/// </summary>
	public GoeCollectionItemPreviewInfo.Type nowType = GoeCollectionItemPreviewInfo.Type.None;

	public bool recipe;

	public int recipeItemId;

	public GoeMixedItemDataUnion goeMixedItemDataUnion;

	public GameObject ResultItemRoot;

	public GameObject GoeMixedSelectItemPrefab;

	public GoeMixedSelectItem NormalResultItem;

	public Transform NormalItemTrans;

	public GoeMixedSelectItem DaiseikouResultItem;

	public Transform DaiseikouItemTrans;

	public GoeMixedCheckItemParam goeMixedCheckItemParamNormal;

	public GoeMixedCheckItemParam goeMixedCheckItemParamDaiseikou;

	public GoeMixedUtil util;

	public Transform InfoBGTrans;

	public Transform InfoBGNATrans;

	public Transform ItemNameTrans;

	/// <summary>
	/// Each Def* array holds one entry per Type from Def (0) to Princess (5), indexed by the enum
	/// value. For example, Center (1) gives Bg a y scale of 260 and ItemRoot a y of -176.
	/// </summary>
	public float[] DefBgScaleY = new float[]
	{
		520f,
		260f,
		260f,
		260f,
		520f,
		520f
	};

	public float[] DefBgNaScaleY = new float[]
	{
		500f,
		250f,
		250f,
		250f,
		500f,
		500f
	};

	public float[] DefItemPosY = new float[]
	{
		-11f,
		-176f,
		-176f,
		-176f,
		-5f,
		-11f
	};

	public float[] DefInfoBgScaleY = new float[]
	{
		160f,
		160f,
		220f,
		160f,
		160f,
		156f
	};

	public float[] DefInfoBgNAScaleY = new float[]
	{
		160f,
		160f,
		220f,
		160f,
		160f,
		146f
	};

	public float[] DefInfoNamePosY = new float[]
	{
		165f,
		165f,
		210f,
		170f,
		165f,
		165f
	};

	private void Awake()
	{
		// The union is created before any SetType so recipe lookups have somewhere to load into.
		this.goeMixedItemDataUnion = new GoeMixedItemDataUnion();
		if (this.util != null)
		{
			// Each result item is instantiated under its own transform and linked to its
			// check-param component, which is initialised on that item's upParamRoot.
			this.util.InstantiateSelectItem(this.GoeMixedSelectItemPrefab, this.NormalItemTrans, out this.NormalResultItem);
			if (this.NormalResultItem != null && this.goeMixedCheckItemParamNormal != null)
			{
				this.goeMixedCheckItemParamNormal.Init(this.NormalResultItem.upParamRoot);
				this.NormalResultItem.goeMixedCheckItemParam = this.goeMixedCheckItemParamNormal;
			}
			this.util.InstantiateSelectItem(this.GoeMixedSelectItemPrefab, this.DaiseikouItemTrans, out this.DaiseikouResultItem);
			if (this.DaiseikouResultItem != null && this.goeMixedCheckItemParamDaiseikou != null)
			{
				this.goeMixedCheckItemParamDaiseikou.Init(this.DaiseikouResultItem.upParamRoot);
				this.DaiseikouResultItem.goeMixedCheckItemParam = this.goeMixedCheckItemParamDaiseikou;
			}
		}
		// Results stay hidden until a recipe lookup succeeds.
		this.setResultItemActive(false);
	}

	public void RecyclingIcon()
	{
		if (this.NormalResultItem != null)
		{
			this.NormalResultItem.RecyclingIcon();
		}
		if (this.DaiseikouResultItem != null)
		{
			this.DaiseikouResultItem.RecyclingIcon();
		}
	}

	public void SetType(GoeCollectionItemPreviewInfo.Param param)
	{
		// Results are hidden on every call, even a rejected one, so a non-recipe item never shows
		// the previous recipe's results.
		this.setResultItemActive(false);
		if (param == null)
		{
			return;
		}
		// None, Max and any other out-of-range value are rejected.
		if (param.type < GoeCollectionItemPreviewInfo.Type.Def || param.type >= GoeCollectionItemPreviewInfo.Type.Max)
		{
			return;
		}
		// A repeat of the same non-recipe type skips the layout work; recipe requests always
		// proceed because each recipe id needs new data.
		if (!param.recipe && this.nowType == param.type)
		{
			return;
		}
		this.nowType = param.type;
		this.setType((int)param.type);
		this.recipe = param.recipe;
		if (param.recipe)
		{
			// If the lookup fails, the results stay hidden and a warning is logged only in debug
			// builds.
			bool flag = this.updateSelectMixedRecipeItemData(param.recieItemID);
			if (flag)
			{
				this.setResultItemActive(true);
				this.setNormalResultItem();
				this.setDaiseikouResultItem(this.goeMixedItemDataUnion);
			}
			else if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Not Recipe Data!! -> " + param.recieItemID);
			}
		}
	}

	private void setType(int type)
	{
		this.setTargetTransformUpdate(this.ItemRoot, this.DefItemPosY, type, true);
		this.setTargetTransformUpdate(this.Bg, this.DefBgScaleY, type, false);
		this.setTargetTransformUpdate(this.BgNa, this.DefBgNaScaleY, type, false);
		this.setTargetTransformUpdate(this.InfoBGTrans, this.DefInfoBgScaleY, type, false);
		this.setTargetTransformUpdate(this.InfoBGNATrans, this.DefInfoBgNAScaleY, type, false);
		this.setTargetTransformUpdate(this.ItemNameTrans, this.DefInfoNamePosY, type, true);
	}

	private void setTargetTransformUpdate(Transform target_trans, float[] tbl, int type, bool pos_flag)
	{
		if (target_trans == null)
		{
			return;
		}
		// A missing transform, or a table too short for the type, leaves that transform unchanged;
		// type 5 against a five-entry array is skipped, for instance.
		if (tbl == null || tbl.Length <= 0 || type >= tbl.Length)
		{
			return;
		}
		// pos_flag picks the y of the position or the y of the scale; x and z are kept.
		if (pos_flag)
		{
			Vector3 localPosition = target_trans.localPosition;
			localPosition.y = tbl[type];
			target_trans.localPosition = localPosition;
		}
		else
		{
			Vector3 localScale = target_trans.localScale;
			localScale.y = tbl[type];
			target_trans.localScale = localScale;
		}
	}

	public bool updateSelectMixedRecipeItemData(int recipe_item_id)
	{
		// Returns false when the union is null, which keeps the results hidden.
		return this.goeMixedItemDataUnion != null && this.goeMixedItemDataUnion.updateSelectMixedRecipeItemData(null, recipe_item_id);
	}

	private void setResultItemActive(bool sw)
	{
		if (this.ResultItemRoot != null)
		{
			this.ResultItemRoot.SetActive(sw);
		}
	}

	private void setNormalResultItem()
	{
		if (this.NormalResultItem == null || this.goeMixedItemDataUnion == null)
		{
			return;
		}
		// Shows the result item id held in the union after the recipe lookup.
		this.NormalResultItem.SetItemInfo(this.goeMixedItemDataUnion.rid, true, true);
	}

	private void setDaiseikouResultItem(GoeMixedItemDataUnion union_data)
	{
		if (this.util != null)
		{
			this.util.setDaiseikouResultItem(union_data, this.DaiseikouResultItem, GoeDynamicStatusManager.Instance.DaiseikouKoukaDoressHatenaTextID, true, true);
		}
	}

	/// <summary>
	/// Layout request sent to SetType; a new Param starts as Def with no recipe.
	/// </summary>
	public class Param
	{
		public GoeCollectionItemPreviewInfo.Type type;

		public bool recipe;

		public int recieItemID;

		public Param()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.Def, false, 0);
		}

		public void Default()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.Def, false, 0);
		}

		public void Center()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.Center, false, 0);
		}

		public void Recipe(int recipeid)
		{
			// Only Recipe sets recipe to true and carries an item id; every other preset clears
			// the id to 0.
			this.initBase(GoeCollectionItemPreviewInfo.Type.Recipe, true, recipeid);
		}

		public void PlusOne()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.PlusOne, false, 0);
		}

		public void Search()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.Search, false, 0);
		}

		public void Princess()
		{
			this.initBase(GoeCollectionItemPreviewInfo.Type.Princess, false, 0);
		}

		private void initBase(GoeCollectionItemPreviewInfo.Type _type, bool _recipe, int _recipe_item_id)
		{
			this.type = _type;
			this.recipe = _recipe;
			this.recieItemID = _recipe_item_id;
		}
	}

	/// <summary>
	/// Values from Def to Princess double as indexes into the Def* arrays, and Max equals their
	/// length, 6.
	/// </summary>
	public enum Type
	{
		None = -1,
		Def,
		Center,
		PlusOne,
		Search,
		Recipe,
		Princess,
		Max
	}
}
