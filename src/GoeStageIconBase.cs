/*
 * Holds the world-map layout of stage icons, areas, search points and panels, and indexes them at
 * run time. The collector methods fill the serialized arrays from child objects, and GetAtlasFont
 * also strips their atlases and fonts. SetAtlasFont later stores the stage-select manager and
 * reassigns its shared atlas and font. Init builds lookup tables from object names, and area
 * shading uses gray levels between EraseColor and DrawColor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renderers for one area of the map; their material gray level shows the area as locked or open.
/// </summary>
[Serializable]
public class AreaMaterialEntry
{
	public Renderer[] Matrrial;
}

//　エディタ上でプレハブを編集できるようにした
[ExecuteInEditMode]
public class GoeStageIconBase : MonoBehaviour
{
	private GoeStageSelectManager sManager;


	public BriterenSkillManager2[] SkillManager;
	public  ArrayList EventAreaIconController = new ArrayList();

	public  Hashtable StageIconTable;
	public  Hashtable EventStageIconTable;

	public GameObject EventBase;

	public GameObject[] AreaTrans;

	public GameObject[] EventAreaTrans;

	public Transform IconBase;

	public GoeStageIcon[] mStageIcon;

	public GoeAreaIconController[] AreaIconController;

	public List<GoeSearchPoint> SearchPoint;
	public Dictionary<int, GoeSearchPoint> SearchPointDic;

	private float TapStartTime = -1f;
	public float JudgeTapSecond = 0.5f;

	public AreaMaterialEntry[] AreaMatrrial;

	public UIPanel BasePanel;
	public UIPanel[] ChildPanel;
	public UISprite[] Sprites;
	public UILabel[] Labels;

	public GameObject[] TutorialEraseObject;


	/// <summary>
	/// Gray levels for locked and open areas; GoeStageIcon fades a newly opened area from the first
	/// value to the second.
	/// </summary>
	public float EraseColor = 0.11f;
	public float DrawColor = 0.59f;

	/// <summary>
	/// Keys icons by object name without "StageIcon", as strings: StageIcon101 gives "101". Search
	/// points are keyed by the number after "SearchPoint", skipping names that do not parse. A
	/// repeated key keeps the last object.
	/// </summary>
	public void Init ()
	{
		this.StageIconTable = null;
		this.StageIconTable = new System.Collections.Hashtable ();

		for (int i = 0; i < this.mStageIcon.Length; ++i) {
			GoeStageIcon stageIcon = this.mStageIcon [i];

			string key = stageIcon.gameObject.name;
			key = key.Replace ("StageIcon", string.Empty);

			this.StageIconTable [key] = stageIcon;
		}

		this.EventStageIconTable = null;
		this.EventStageIconTable = new System.Collections.Hashtable ();

		this.EventAreaIconController.Clear ();
		this.SearchPointDic = new Dictionary<int, GoeSearchPoint> ();

		for (int i = 0; i < this.SearchPoint.Count; ++i) {
			string key = this.SearchPoint [i].name;
			key = key.Replace ("SearchPoint", string.Empty);

			int SPN = 0;
			if (int.TryParse (key, out SPN)) {
				this.SearchPointDic [SPN] = this.SearchPoint [i];
			}
		}
	}

	/// <summary>
	/// Must run before the tap, press and area-controller methods, all of which use the stored
	/// manager.
	/// </summary>
	public void SetAtlasFont (GoeStageSelectManager _sManager)
	{
		this.sManager = _sManager;

		if (this.Sprites != null && this.Sprites.Length > 0) {
			for (int i = 0; i < this.Sprites.Length; ++i) {
				this.Sprites [i].atlas = this.sManager.GUI16bit;
			}
		}
		if (this.Labels != null && this.Labels.Length > 0) {
			for (int i = 0; i < this.Labels.Length; ++i) {
				this.Labels [i].font = this.sManager.JpnFont;
			}
		}
	}

	/// <summary>
	/// Rebuilds the manager's table keyed by each controller's AreaNO; if two controllers share an
	/// AreaNO, the later one wins.
	/// </summary>
	public void SetAreaIconController ()
	{
		this.sManager.AllAreaIconController.Clear ();
		for (int i = 0; i < this.AreaIconController.Length; ++i) {
			this.sManager.AllAreaIconController [this.AreaIconController [i].AreaNO] = this.AreaIconController [i];
		}
	}

	public GoeStageIcon[] StageIcon {
		get { return this.mStageIcon; }
		set {
			if (this.mStageIcon != value) {
				this.mStageIcon = value;
			}
		}
	}

	/// <summary>
	/// Uses the same timing as GoeStageIcon. A release within JudgeTapSecond of PressScreen opens
	/// the stage, and a longer one goes to TapHitArea; either way the press is used up.
	/// </summary>
	public void TapStageButton (GameObject gameObject)
	{
		if (this.TapStartTime < 0.0f) {
			return;
		}

		if (Time.realtimeSinceStartup - this.TapStartTime <= this.JudgeTapSecond) {
			this.sManager.sBattle.TapStageButton (gameObject);
            this.sManager.StageIconBaseMoveManager.ClearMoveStageIcon();
		} else {
			this.sManager.StageIconBaseMoveManager.TapHitArea ();
		}
		
		this.TapStartTime = -1.0f;
	}

	public void PressScreen ()
	{
		this.TapStartTime = Time.realtimeSinceStartup;
		this.sManager.StageIconBaseMoveManager.PressScreen ();
	}

	/// <summary>
	/// Area j+1 uses AreaMatrrial[j]. Unopened areas get EraseColor and opened ones get DrawColor,
	/// except an area being opened now, which stays at EraseColor as the fade's start. Example:
	/// OpenStageID 402 with type AREA gives ins 4, so index 3 stays dark.
	/// </summary>
	public void ChangeStageAreaColor ()
	{
		int ins = -1;

		if (GoeDynamicStatusManager.Instance.OpenStageType == GoeDynamicStatusManager.OPEN_STAGE_TYPE.AREA) {
			ins = GoeDynamicStatusManager.Instance.OpenStageID / 100;
		}

		for (int j = 0; j < GoeDynamicStatusManager.Instance.MaxAreaNum; ++j) {
			if (GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf (j + 1) == -1) {
				//描画無しの状態にする
				AreaMaterialEntry ame = this.AreaMatrrial [j];

				for (int i = 0; i < ame.Matrrial.Length; ++i) {
					Material cloneMaterial = ame.Matrrial [i].material;

					cloneMaterial.color = new Color (this.EraseColor, this.EraseColor, this.EraseColor, 1.0f);
				}
			} else {
				AreaMaterialEntry ame = this.AreaMatrrial [j];

				for (int i = 0; i < ame.Matrrial.Length; ++i) {
					Material cloneMaterial = ame.Matrrial [i].material;

					if (j == ins - 1) {
						cloneMaterial.color = new Color (this.EraseColor, this.EraseColor, this.EraseColor, 1.0f);
					} else {
						cloneMaterial.color = new Color (this.DrawColor, this.DrawColor, this.DrawColor, 1.0f);
					}
				}
			}
		}

	}

	public void ChangeStageAreaColor (int area)
	{
		if (GoeDynamicStatusManager.Instance.OpenAreaList.IndexOf (area) != -1) {
		}
	}

	public void UpdateAreaDrawState (bool _state)
	{
		// Shows or hides the listed objects together with all their children.
		for (int i = 0; i < this.TutorialEraseObject.Length; ++i) {
			if (this.TutorialEraseObject [i] != null) {
				this.TutorialEraseObject [i].SetActiveRecursively (_state);
			}
		}
	}

	public void UpdateBasePanel (bool _state)
	{
		this.BasePanel.enabled = _state;

		for (int i = 0; i < this.ChildPanel.Length; ++i) {
			this.ChildPanel [i].enabled = _state;
		}
	}

	public void SetChildPanel ()
	{
		UIPanel[] P = this.gameObject.GetComponentsInChildren<UIPanel> ();

		if (P != null) {
			this.ChildPanel = P;
		}
	}

	/// <summary>
	/// Collects child sprites and labels, then clears their atlas and font; SetAtlasFont reassigns
	/// them.
	/// </summary>
	public void GetAtlasFont ()
	{
		UISprite[] Us = this.gameObject.GetComponentsInChildren<UISprite> ();

		if (Us != null) {
			this.Sprites = Us;
		}

		UILabel[] Uls = this.gameObject.GetComponentsInChildren<UILabel> ();

		if (Uls != null) {
			this.Labels = Uls;
		}

		if (this.Sprites != null && this.Sprites.Length > 0) {
			for (int i = 0; i < this.Sprites.Length; ++i) {
				this.Sprites [i].atlas = null;
			}
		}
		if (this.Labels != null && this.Labels.Length > 0) {
			for (int i = 0; i < this.Labels.Length; ++i) {
				this.Labels [i].font = null;
			}
		}
	}

	public void SetGoeAreaIconController ()
	{
		GoeAreaIconController[] AIC = this.gameObject.GetComponentsInChildren<GoeAreaIconController> ();

		if (AIC != null) {
			this.AreaIconController = AIC;
		}
	}

	/// <summary>
	/// Appends without clearing, so a second run lists each point twice; Init then maps both copies
	/// to the same key.
	/// </summary>
	public void SetSearchPoint ()
	{
		GoeSearchPoint[] GSP = this.gameObject.GetComponentsInChildren<GoeSearchPoint> ();

		if (GSP != null) {
			for (int i = 0; i < GSP.Length; ++i) {
				string key = GSP [i].gameObject.name;

				if (key.IndexOf ("SearchPoint") != -1) {
					this.SearchPoint.Add (GSP [i]);
				}
			}
		}
	}

	/// <summary>
	/// Event stage icons sit 1100 apart to the left: index 0 gives (-1100, 90, 0) and index 2 gives
	/// (-3300, 90, 0).
	/// </summary>
	public Vector3 GetEventStageIconPosition (int index)
	{
		Vector3 p = new Vector3 (-1100.0f, 90.0f, 0.0f);

		p.x -= index * 1100;

		return p;
	}
}
