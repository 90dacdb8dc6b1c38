/*
 * Summoned ship unit. Awake shifts it by offsetPosition, marks it as a Bullet in Standby, and
 * hides it if startup frames are set. Start fires the entry skill, keeps it hidden for
 * startInvisibleFrame frames, and schedules its destruction after maxLifeTime seconds. Setup,
 * called with the summoner, copies the summoner's equipment mesh and material onto the first
 * weapon nodes according to skillLevel. It then starts the normal skill at index skillLevel − 1,
 * immediately or after normalSkillDelayTime. The Update, ResetData, editorSetup and
 * getAssetBundleNames overrides only call the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 召喚される船のバトルコントローラ.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeShipBattleController2")]
public class GoeShipBattleController2 : NorvaLixController2
{
	/// <summary>
	/// レンダラのスタート無効フレーム数.
	/// </summary>
	public int startInvisibleFrame = 0;

    /// <summary>
    /// 初期位置.
    /// </summary>
    private Vector3 targetPosition;

    /// <summary>
    /// 位置の補正.
    /// </summary>
    public Vector3 offsetPosition = Vector3.zero;

	/// <summary>
	/// 武器のノード情報.
	/// </summary>
	public Transform[] weaponNodes = null;

	/// <summary>
	/// レベルによる（表示する武器の数）.
	/// </summary>
	public int[] skillLevelWeaponCounts = null;

    /// <summary>
    /// 攻撃開始までのディレイ.
    /// </summary>
    public float normalSkillDelayTime = 0;

    /// <summary>
    /// 生存時間.この時間が経過すれば、GameObjectは削除される。
    /// </summary>
    public float maxLifeTime = 10.0f;

	/// <summary>
	/// 武器レベル.
	/// </summary>
	public int skillLevel = 1;

    /// <summary>
    /// Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // 位置の補正.
        targetPosition = myTransform.position;
        // targetPosition keeps the spawn point without the offset; the offset is applied once
        // here.
        myTransform.position = targetPosition + offsetPosition;

        if (startInvisibleFrame > 0)
        {
            SetDisplay(false, false);
        }

        myUnitType = NorvaLix.UnitType.Bullet;
        // Set after base.Awake, so these values replace whatever the base assigned.
        nowMode = NorvaLix.CharaMode.Standby;
    }

    /// <summary>
    /// Start.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        GoEnterSkill();

        if (startInvisibleFrame > 0)
        {
            SetDisplay(false, false);
            // The coroutine shows the renderers again once the frame count is reached.
            StartCoroutine(startInvisible());
        }

        // 生存時間経過後に削除.
        Destroy(gameObject, maxLifeTime);
    }

    /// <summary>
    /// Update.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// データのリセット.
    /// </summary>
    public override void ResetData()
    {
        base.ResetData();
    }

    /// <summary>
    /// エディタ用のセットアップ.
    /// </summary>
    protected override void editorSetup()
    {
        base.editorSetup();
    }

    /// <summary>
    /// アセットバンドル名を取得.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
    }

    /// <summary>
    /// 指定フレーム数の間は非表示にする.
    /// </summary>
    private IEnumerator startInvisible()
    {
        int frame = 0;
        while (frame < startInvisibleFrame)
        {
            yield return new WaitForEndOfFrame();
            // Counts frame ends; with startInvisibleFrame 3, the ship becomes visible after the
            // third frame end.
            frame++;
        }

        SetDisplay(true, false);
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup(NorvaLixController2 pbc)
    {
        attachWeapon(pbc);

        // Level 1 selects skill index 0.
        SetNormalSkillNowIndex(skillLevel - 1);

        // Delays of 0.001 seconds or less count as no delay.
        if (normalSkillDelayTime > 0.001f)
        {
            StartCoroutine(startNormalSkill());
        }
        else
        {
            GoNormalSkillNowIndex();
        }
    }

    /// <summary>
    /// ディレイ後に攻撃開始.
    /// </summary>
    private IEnumerator startNormalSkill()
    {
        yield return new WaitForSeconds(normalSkillDelayTime);

        GoNormalSkillNowIndex();
    }

    /// <summary>
    /// 親の装備の見た目を武器ノードに反映する.
    /// </summary>
    private void attachWeapon(NorvaLixController2 pbc)
    {
        if (pbc == null)
        {
            return;
        }

        // 親の装備情報を取得.
        BriterenAvatar avatar = pbc.GetAvatar();
        Renderer equipRenderer = null;
        MeshFilter equipMeshFilter = null;
        if (avatar)
        {
            GameObject equipObj = avatar.GetNormalEquipObject();
            if (equipObj)
            {
                equipRenderer = equipObj.GetComponent<Renderer>();
                equipMeshFilter = equipObj.GetComponent<MeshFilter>();
            }
        }

        // Without both a renderer and a mesh filter on the summoner's equipment, the weapon nodes
        // are left unchanged.
        if (equipRenderer == null || equipMeshFilter == null)
        {
            return;
        }

        // レベルによる表示数.
        int weaponCount = 0;
        // A level outside 1 to the array length gives a count of 0, which hides every weapon. For
        // example, counts {1, 2, 4} at level 2 show the first two nodes.
        if (skillLevelWeaponCounts != null && skillLevel <= skillLevelWeaponCounts.Length && skillLevel >= 1)
        {
            weaponCount = skillLevelWeaponCounts[skillLevel - 1];
        }

        if (weaponNodes == null)
        {
            return;
        }

        for (int i = 0; i < weaponNodes.Length; i++)
        {
            Transform node = weaponNodes[i];
            if (node)
            {
                Renderer weaponRenderer = node.GetComponentInChildren<Renderer>();
                MeshFilter weaponMeshFilter = node.GetComponentInChildren<MeshFilter>();
                if (weaponRenderer && weaponMeshFilter)
                {
                    // The count applies to node positions in the array, so an empty or incomplete
                    // node still uses up one of the slots.
                    if (i < weaponCount)
                    {
                        weaponRenderer.enabled = true;
                        // Reading .material and .mesh from the summoner's equipment gives Unity
                        // per-object copies, which are then assigned to this weapon.
                        weaponRenderer.material = equipRenderer.material;
                        weaponMeshFilter.mesh = equipMeshFilter.mesh;
                    }
                    else
                    {
                        weaponRenderer.enabled = false;
                    }
                }
            }
        }
    }
}
