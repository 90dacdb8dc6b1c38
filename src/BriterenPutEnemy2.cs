/*
 * Places one enemy, or a skill-preview unit, at a stage marker and registers it with the battle
 * manager. CreateEnemyAvatar looks the enemy up in the enemys table and picks a spawn point inside
 * the marker's collider with choisePopPosition. It waits for the asset-bundle avatar to load, then
 * pushes rank-specific stats, resistances, change settings, drops and a name into the avatar's
 * battle controller. The avatar name, position and scale are kept in fields, so a later call on
 * the same marker reuses that avatar instead of loading it again. The two SkillPreView coroutines
 * build invulnerable preview units for the skill viewer, and OverwriteHP caches HP overrides read
 * from text data on first use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RestManager;

//---------------------------------------------------------------------------------------------
// BriterenPutEnemy2:
// 2014.05.21
// 2014.10.14:データインベントリ対応
//---------------------------------------------------------------------------------------------
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenPutEnemy2")]
[ExecuteInEditMode]
public class BriterenPutEnemy2 : MonoBehaviour
{
    #region データ参照用ID
    // キャラクター名
    private const int LevelNameTextId = 2000001;
    // 体力上書き用
    private const int OVERWRITE_HP_ENEMYS_ID = 800001500;
    /// <summary>
    /// Both override texts are $-separated lists read by OverwriteHP; the entry at position i of
    /// one list pairs with the entry at position i of the other.
    /// </summary>
    private const int OVERWRITE_HP_VALUE_ID = 800001501;
    #endregion

	/// <summary>
	/// Used both to find this marker's EnemyPopInfo2 in the wave data and as the pop ID given to
	/// the spawned controller.
	/// </summary>
	public int popID;		//<! ポップ識別ID
    /// <summary>
    /// Empty until an avatar is created; once set, both enemy creation coroutines reuse the named
    /// avatar instead of loading a new one.
    /// </summary>
    public string enemyAvatarName;	
	// 攻撃優先順位
	public int attackOrder;
	/// <summary>
	/// Filled with the chosen spawn point after creation, and reapplied when the avatar is reused.
	/// </summary>
	public Vector3 enemyPutPosition = Vector3.zero;
	/// <summary>
	/// Holds the table scale divided by 100, e.g. a scale of 150 is stored as 1.5.
	/// </summary>
	public float enemyPutScale = 1;
	
	//--------------------------------------------
	// スキルビューワステージ専用
	//--------------------------------------------
	[SerializeField]
	[Header("スキルプレビュー時、スタンバイ時に実行するスキル")]
	private string stanbySkillName = string.Empty;
	[Header("スキルプレビュー用エネミーID.マイナスの場合はその数値の味方NPCを配置.")]
	public int directEnemyId = 0;
	[Header("スキルプレビューでの配置状態")]
	public DirectPutStatus directPutStatus = DirectPutStatus.None;
	public enum DirectPutStatus
	{
		None,
		PlayerDead,		// プレイヤー死亡
		StandbySkill,	// スタンバイスキル実行
	}
	public string StandbySkillName
	{
		get
		{
			return stanbySkillName;
		}
	}

	/// <summary>
	/// Set by editorSetup; the box and sphere branches of choisePopPosition read it to map
	/// collider-local points to world space.
	/// </summary>
	public Transform myTransform;
	/// <summary>
	/// Only BoxCollider and SphereCollider shapes change the spawn point; any other shape, or no
	/// collider, uses the marker's own position.
	/// </summary>
	public Collider myCollider;
    //--------------------------------------------
    // [KH-1480]ワールドボス専用、HP上書き対応
    //--------------------------------------------
    Dictionary<int, int> overwriteEnemyID2HP = null;
    /// <summary>
    /// Awake。
    /// </summary>
    void Awake()
	{
	}
	/// <summary>
	/// Update。
	/// </summary>
	void Update()
	{
	}
	/// <summary>
	/// Editor初期化
	/// </summary>
	void editorSetup()
	{
		// Layer 2.Stage UI
		gameObject.layer = 2;
		// Caches the transform and collider and makes the collider a trigger, so the marker volume
		// only defines a spawn area and does not physically block units.
		myTransform = transform;
		myCollider = GetComponent<Collider>();
		if (myCollider) { myCollider.isTrigger = true; }
	}
	/// <summary>
	/// アセットバンドルパスを取得.
	/// </summary>
	public string[] GetAssetBundleNames()
	{
		// Returns a single-element array holding the standby skill name.
		return new string[]{stanbySkillName};
	}
    /// <summary>
    /// エネミーアバター作成。
    /// </summary>
    public IEnumerator CreateEnemyAvatar(int waveIndex,int popid,int enemyid)
    {
        BriterenAvatar ava = null;
        // NPCアバター
        if( !string.IsNullOrEmpty( enemyAvatarName ) )
        {
            // Reuse path: an avatar made by an earlier call is reset, moved back to the stored
            // position and scale with a 180-degree turn about Y, and registered again; its battle
            // stats are not set again here.
            ava = GoeAvatarManager.Instance.GetAvatar(enemyAvatarName,true);
            if( ava )
            {
                ava.ResetData();
                // ステージ配置ビュワー用
                ava.myTransform.position = enemyPutPosition;
                ava.myTransform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                ava.myTransform.localScale = Vector3.one * enemyPutScale;
                // プレビュー用レイヤー : 19 プレイヤーバトル１
                ava.SetRendererLayer(19);
                NorvaLixManager.Instance.AddBattleObject( ava.myGameObject, NorvaLix.UnitType.Enemy );
                yield break;
            }
        }

        // If there is no row for enemyid, or no enemy_name value, creation ends after at most a
        // warning and no avatar is registered.
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("enemys");

        if (!tdata.ContainsId(enemyid))
        {
            Debug.LogWarning("enemys テーブルにモンスター情報がありません！->" + enemyid);
            yield break;
        }
        // Stat columns are chosen by the selected stage level, e.g. level 3 gives the suffix rank3
        // and columns such as hp_rank3 and atk_rank3.
        int rank = GoeDynamicStatusManager.Instance.SelectStageLV;
        string ranktag = "rank" + rank;

        // Drop counts come from the wave's pop info for this marker's popID field, not from the
        // popid argument.
        EnemyPopInfo2 popinfo = GoeDynamicStatusManager.Instance.BattleData.GetEnemyPopInfo(waveIndex, popID);
        if (popinfo == null)
        {
            Debug.LogWarning("ポップID[" + popID + "]の配置情報 enemyPopInfo2 がありません！->" + enemyid);
            yield break;
        }
        string assetPath = tdata.GetStringFromId(enemyid,"enemy_name");
        if(assetPath == null ){ yield break; }
		
        // Random point inside the marker collider with x forced to 0; the enemy faces 180 degrees
        // about Y.
        Vector3 pos = choisePopPosition();
        Quaternion rot = Quaternion.AngleAxis(180, Vector3.up);
		
        // エネミーアバター作成
        string avaName = "enemy_" + (waveIndex + 1) + "_" + popid;
        // The name is built from the one-based wave and the popid argument, e.g. wave index 0 and
        // popid 2 give enemy_1_2; once the load coroutine finishes, the avatar is fetched back by
        // that name.
        yield return StartCoroutine( GoeAvatarManager.Instance.CreateAssetBundleAvatar( gameObject,avaName, assetPath,pos,rot,true ) );
        ava = GoeAvatarManager.Instance.GetAvatar( avaName , true );
		
        // If the load produced no avatar, nothing is recorded, so the next call attempts a fresh
        // load.
        if (ava)
        {
            // アバター名記録
            enemyAvatarName = avaName;
            // プレビュー保存用.
            enemyPutPosition = pos;
            // スケール
            int scl = tdata.GetIntFromId(enemyid, "scale");
            enemyPutScale = scl / 100.0f;
            ava.SetScale(enemyPutScale,1.0f,1.0f);
            // エネミーコンポーネント取得
            GoeEnemyBattleController2 bc = ava.GetBattleController() as GoeEnemyBattleController2;
            // Skill effects are scaled by the same factor as the body.
            bc.GetSkillManager().SetSkillScale(enemyPutScale);
			
            // The unit is kept hidden at creation; no display call follows in this coroutine.
            bc.SetDisplay(false);
            // ポップIDを登録.
            bc.SetPopID(popID);
            // ポップエネミー様IDを登録.
            bc.popEnemyID = enemyid;
            // 攻撃優先順位登録
            bc.SetAttackOrder( attackOrder );

            // エネミー特有機能追加
            bc.AddFeature(NorvaLix.UnitFeature.Enemy);

			// 新テーブルリロード時に
			// HP値・攻撃力・防御力を取得するように変更
			int hp = tdata.GetIntFromId(enemyid,"hp_" + ranktag);
			int enelv = tdata.GetIntFromId(enemyid,"lv_" + ranktag);
			// Level, HP, attack, defence and three part HP values all come from the rank columns;
			// reflect_rate has no rank suffix.
			bc.SetStatus(enelv,
							hp,
							tdata.GetIntFromId(enemyid, "atk_" + ranktag),
							tdata.GetIntFromId(enemyid, "def_" + ranktag),
							tdata.GetIntFromId(enemyid, "parts_hp_01_" + ranktag),
							tdata.GetIntFromId(enemyid, "parts_hp_02_" + ranktag),
							tdata.GetIntFromId(enemyid, "parts_hp_03_" + ranktag),
							tdata.GetIntFromId( enemyid,"reflect_rate" ) );

			// 属性設定
			if (tdata.ContainsKey("attribute_type"))
			{
				// A missing attribute_type column falls back to AttributeType.None; the column
				// value is cast straight to the enum.
				bc.SetAttribute((NorvaLix.AttributeType)tdata.GetIntFromId(enemyid, "attribute_type"));
			}
			else
			{
				bc.SetAttribute(NorvaLix.AttributeType.None);
			}

			// アンデット
			if (tdata.ContainsKey("undead_flag") && tdata.GetIntFromId(enemyid, "undead_flag") > 0)
			{
				// アンデットアビリティ
				bc.AddFeature(NorvaLix.UnitFeature.Undead);
			}

			// レジストデータ
			if (tdata.ContainsKey("poison_resist"))
			{
				// When a resist column is absent, poison resistance defaults to 1 and stun
				// resistance to 0.
				bc.poisonResistNo = tdata.GetIntFromId(enemyid, "poison_resist");
			}
			else{
				bc.poisonResistNo = 1;
			}
			if (tdata.ContainsKey("stun_resist"))
			{
				bc.stunResistNo = tdata.GetIntFromId(enemyid, "stun_resist");
			}
			else
			{
				bc.stunResistNo = 0;
			}

			// ペットかどうか
			if (tdata.ContainsKey("change_type"))
			{
				int t = tdata.GetIntFromId(enemyid, "change_type");
				// Only values 1 to 4 are cast to ChangeStateType; for example, both 0 and 5 give
				// None.
				if (0 < t && t <= 4)
				{
					bc.changeType = (NorvaLix.ChangeStateType)t;
				}
				else
				{
					bc.changeType = NorvaLix.ChangeStateType.None;
				}
			}
			else
			{
				bc.changeType = NorvaLix.ChangeStateType.None;
			}
			// A missing change_value or change_point column leaves that value at 0.
			if (tdata.ContainsKey("change_value"))
			{
				bc.changeValue = tdata.GetIntFromId(enemyid, "change_value");
			}
			else
			{
				bc.changeValue = 0;
			}
			if (tdata.ContainsKey("change_point"))
			{
				bc.changePoint = tdata.GetIntFromId(enemyid, "change_point");
			}
			else
			{
				bc.changePoint = 0;
			}
		
            // ドロップ設定
            bc.SetDrops(popinfo.hpDropCount,popinfo.deadDropCount,popinfo.coinValue);

            // ステータスにエネミー名登録.[IDに%dがあった場合はエネミーLvに切り替え]
            string ename = GoeDataTableManager.Instance.GetText(LevelNameTextId);
            // The %d placeholder is replaced with the rank level only when it sits after the first
            // character, e.g. Lv.%d at level 12 becomes Lv.12.
            if (ename.IndexOf("%d") > 0)
            {
                ename = ename.Replace("%d", enelv.ToString());
            }
            bc.SetCharacterName(ename);

            int rare = tdata.GetIntFromId(enemyid, "rare");
            // The rare value is narrowed to a byte.
            bc.SetRare((byte)rare);
            // [KH-1480]ワールドボス専用、HP上書き対応
            OverwriteHP(bc);

            // Registration comes last, after all stats and the HP override are in place.
            NorvaLixManager.Instance.AddBattleObject( ava.myGameObject, NorvaLix.UnitType.Enemy );
        }
    }

    /// <summary>
    /// OverwriteHP
    /// </summary>
    /// <param name="ebc">Ebc.</param>
    void OverwriteHP (GoeEnemyBattleController2 ebc)
    {
        if (ebc == null)
        {
            return;
        }

        // The table is built once per component; if either text is empty, the dictionary stays
        // empty and is not reread on later calls.
        if (overwriteEnemyID2HP == null)
        {
            overwriteEnemyID2HP = new Dictionary<int, int>();
            string enemyIdString = GoeDataTableManager.Instance.GetText(OVERWRITE_HP_ENEMYS_ID);
            if (string.IsNullOrEmpty(enemyIdString))
            {
                return;
            }

            string [] enemyIds = enemyIdString.Split('$');

            string overwriteValue = GoeDataTableManager.Instance.GetText(OVERWRITE_HP_VALUE_ID);
            if (string.IsNullOrEmpty(overwriteValue))
            {
                return;
            }

            string [] overwriteValues = overwriteValue.Split('$');

            int enemyId = 0;
            int hpValue = 0;
            // For example, ids 101$102 with values 5000$8000 map 101 to 5000 and 102 to 8000; a
            // pair is skipped when either side does not parse as an integer.
            for( int i = 0; i < enemyIds.Length; i++ )
            {
                if( !int.TryParse (enemyIds[i], out enemyId) ) { continue; }
                if( !int.TryParse (overwriteValues[i], out hpValue) ) { continue; }
                // Each enemy id may appear only once, since Dictionary.Add throws on a repeated
                // key.
                overwriteEnemyID2HP.Add(enemyId, hpValue);
            }
        }

        // Matched on popEnemyID, which CreateEnemyAvatar sets before calling here.
        if (overwriteEnemyID2HP.ContainsKey (ebc.popEnemyID))
        {
            ebc.OverwriteNowHP(overwriteEnemyID2HP [ebc.popEnemyID]);
        }
    }

    /// <summary>
    /// プレイヤーアバター作成SkillPreView.
    /// </summary>
    public IEnumerator CreateNpcAvatarSkillPreView(int job,bool npc ,int index)
    {
        string avatarName = GoeAvatarManager.Instance.CreateAutoAvatarName();
        // プリセット名から取得。
        string avatarPresetName = NorvaLixManager.Instance.bchara.GetPresetFromJob(job) + "_PreViewNPC";
        // アバター作成
        BriterenAvatar ava = GoeAvatarManager.Instance.CreatePresetAvatar( avatarName,avatarPresetName,transform.position,transform.rotation,true );
        if(ava == null){
            Debug.LogWarning("アバターがおかしい");
            yield break;
        }
        // プレイヤーアバターロード
        // ボディ
        string avatarBodyAssetName = string.Empty;
        if (!npc) {
            // The body asset name embeds the job as two digits, e.g. job 3 gives P_10300000.
            avatarBodyAssetName = string.Format("P_1{0:D2}00000", job);
        } else {
            avatarBodyAssetName = string.Format("P_1{0:D2}00000", job);
        }

        // 装備
        string []playerEquipAssetNames = new string[3];
        // The slot 0 asset depends on npc: job 3 gives P_10310000 for a player and P_10320000 for
        // an NPC.
        if (!npc) {
            playerEquipAssetNames[0] = string.Format("P_1{0:D2}10000", job);
        } else {
            playerEquipAssetNames[0] = string.Format("P_1{0:D2}20000", job);
        }
        string label = "npc_weapon_" + job;
        int lv = 1;
        int weaponID = 0;
        // The weapon ID comes from the levelups table at level 1 under the label npc_weapon_ plus
        // the job. It fills slot 1 as a six-digit name only when positive, e.g. 1234 gives
        // P_001234. Slot 2 is left null.
        if( GoeDataTableManager.Instance.ContainsKey( "levelups", label ) ){
            weaponID = GoeDataTableManager.Instance.GetIntFromLabel("levelups", lv, label);
        }
        if (weaponID > 0) {
            playerEquipAssetNames[1] = string.Format("P_{0:D6}", weaponID);
        }

        ava.LoadAvatar(avatarBodyAssetName, playerEquipAssetNames);

        // BriterenPlayerBattleController2を取得
        BriterenPlayerBattleController2 bc = ava.GetBattleController() as BriterenPlayerBattleController2;
        // The unit is hidden, invulnerable and flagged as a preview before it is registered.
        bc.SetDisplay(false);
        bc.SetMuteki(true);
        // プレビュー
        bc.AddFeature(NorvaLix.UnitFeature.Preview);
        
        NorvaLixManager.Instance.AddBattleObject( bc.myGameObject, NorvaLix.UnitType.Player );
        // 初期設定
        bc.SetNowMode(NorvaLix.CharaMode.Standby);
        bc.SetDirMode(NorvaLix.DirMode.Right, true);
        bc.SetSkillLevel( 1 );
        bc.SetAttackOrder( attackOrder );

        // The index argument is stored as the camera zoom size.
        bc.cameraZoomSize = index;
        // Parented to the marker so it moves with it.
        ava.myTransform.parent = transform;

        // ロード待ち
        while( !bc.CheckLoading() )
        {
            // Polls at each frame end until loading finishes; only then is the unit shown.
            yield return new WaitForEndOfFrame();
        }
        // For PlayerDead, the unit is put into dead mode and its death skill is started, with one
        // frame passing before display.
        if( directPutStatus == DirectPutStatus.PlayerDead ){
            bc.SetDeadMode();
            bc.GoDeadSkill();
            yield return null;
        }

        // プレイヤー２描画
        bc.SetDisplay(true);
    }

    /// <summary>
    /// エネミーアバター作成SkillPreView.
    /// </summary>
    public IEnumerator CreateEnemyAvatarSkillPreView(int enemyid)
    {
        BriterenAvatar ava = null;
        // NPCアバター
        if( !string.IsNullOrEmpty( enemyAvatarName ) )
        {
            // Same reuse path as CreateEnemyAvatar: a stored avatar is repositioned and registered
            // without reloading.
            ava = GoeAvatarManager.Instance.GetAvatar(enemyAvatarName,true);
            if( ava )
            {
                ava.ResetData();
                // ステージ配置ビュワー用
                ava.myTransform.position = enemyPutPosition;
                ava.myTransform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                ava.myTransform.localScale = Vector3.one * enemyPutScale;
                // プレビュー用レイヤー : 19 プレイヤーバトル１
                ava.SetRendererLayer(19);
                NorvaLixManager.Instance.AddBattleObject( ava.myGameObject, NorvaLix.UnitType.Enemy );
                yield break;
            }
        }
        // No pop info or stage level is read here; stats always come from the rank1 columns.
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("enemys");

        if (!tdata.ContainsId (enemyid)) {
            Debug.LogWarning("enemys テーブルにモンスター情報がありません！->" + enemyid);
            yield break;
        }

        string assetPath = tdata.GetStringFromId (enemyid, "enemy_name");
        if(assetPath == null ){ yield break; }
		
        Vector3 pos = choisePopPosition();
        Quaternion rot = Quaternion.AngleAxis(180, Vector3.up);
		
        // エネミーアバター作成
        string avaName = GoeAvatarManager.Instance.CreateAutoAvatarName();
        yield return StartCoroutine( GoeAvatarManager.Instance.CreateAssetBundleAvatar( gameObject,avaName, assetPath,pos,rot,true ) );
        ava = GoeAvatarManager.Instance.GetAvatar( avaName , true );

        if (ava)
        {
            // アバター名記録
            enemyAvatarName = avaName;
            // プレビュー保存用.
            enemyPutPosition = pos;
            // スケール
            int scl = tdata.GetIntFromId(enemyid, "scale");
            enemyPutScale = scl / 100.0f;
            ava.SetScale(enemyPutScale,1.0f,1.0f);
            // エネミーコンポーネント取得
            GoeEnemyBattleController2 bc = ava.GetBattleController() as GoeEnemyBattleController2;
            bc.GetSkillManager().SetSkillScale(enemyPutScale);
			
            bc.SetDisplay(false);
            // ポップIDを登録.
            bc.SetPopID(popID);
			
            // 新テーブルリロード時に
            // HP値・攻撃力・防御力を取得するように変更
            int hp = tdata.GetIntFromId (enemyid, "hp_rank1");
            bc.SetStatus(tdata.GetIntFromId(enemyid, "lv_rank1"),
                         hp,
                         tdata.GetIntFromId(enemyid, "atk_rank1"),
                         tdata.GetIntFromId(enemyid, "def_rank1"),
                         tdata.GetIntFromId(enemyid,"parts_hp_01_rank1"),
                         tdata.GetIntFromId(enemyid,"parts_hp_02_rank1"),
                         tdata.GetIntFromId(enemyid,"parts_hp_03_rank1"),
                         tdata.GetIntFromId( enemyid,"reflect_rate" ) );
			
            // 属性設定   *show NorvaLix.AttributeType
            if(tdata.ContainsKey("attribute_type") )
            {
                bc.SetAttribute( (NorvaLix.AttributeType) tdata.GetIntFromId(enemyid, "attribute_type" ));
            }
            else
            {
                // 属性なし
                bc.SetAttribute(NorvaLix.AttributeType.None);
            }

            // プレビュー専用.
            bc.SetMuteki(true);
            // Marked as an invulnerable preview unit with the placeholder name none; unlike battle
            // enemies, it gets no resistances, change settings, drops or HP override.
            bc.AddFeature(NorvaLix.UnitFeature.Preview);
            // ステータスにエネミー名登録.
            bc.SetCharacterName("none");

            int rare = tdata.GetIntFromId(enemyid, "rare");
            bc.SetRare((byte)rare);

            NorvaLixManager.Instance.AddBattleObject( ava.myGameObject, NorvaLix.UnitType.Enemy );
            // スタンバイモード
            bc.SetNowModeWithParts( NorvaLix.CharaMode.Standby );
            // After registration, the unit enters standby mode together with its parts and its
            // direction lock timer is reset.
            bc.ResetDirLockTime();
        }
    }

    /// <summary>
    /// ポップ座標を選定.
    /// </summary>
    Vector3 choisePopPosition()
    {
        // Starts from the marker position. A box collider gives a uniform random point in its
        // local box, e.g. size (4,2,6) with a zero center gives offsets within 2, 1 and 3 either
        // way, before TransformPoint applies the marker's scale and rotation.
        Vector3 putpos = transform.position;
        if (myCollider) {
            if( myCollider is BoxCollider ){
                BoxCollider bcon = myCollider as BoxCollider;
                Vector3 rand = bcon.center + new Vector3(UnityEngine.Random.Range(-bcon.size.x / 2.0f, bcon.size.x / 2.0f),
                                                         UnityEngine.Random.Range(-bcon.size.y / 2.0f, bcon.size.y / 2.0f),
                                                         UnityEngine.Random.Range(-bcon.size.z / 2.0f, bcon.size.z / 2.0f));
                putpos = myTransform.TransformPoint(rand);
            } else if( myCollider is SphereCollider ){
                SphereCollider scon = myCollider as SphereCollider;
                Vector3 randcenter = myTransform.TransformPoint(scon.center);
                // The sphere case picks a point on a circle around the world-space center:
                // Vector3.up turned about the X axis by a random angle, times the unscaled radius;
                // angle 0 gives the center plus (0, radius, 0).
                Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f,360.0f),Vector3.right);
                Vector3 rand = rot * Vector3.up * scon.radius;
                putpos = randcenter + rand;
            }
        }
        // x is always zeroed, so every result lies in the x = 0 plane whatever the collider.
        putpos.x = 0;
        return putpos;
    }
}
