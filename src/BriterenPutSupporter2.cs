/*
 * Spawns a supporter unit at a stage marker from the enemys table and registers it with the battle
 * manager. CreateSupporterAvatar loads an asset-bundle avatar at the marker position with x set to
 * 0 and scales it. It applies the serialized rotation through SetRotation, then sets rank-based
 * stats, the attribute and a name filled in with the level. The avatar's name, position and scale
 * are kept, so later calls reuse it without loading again.
 */
using UnityEngine;
using System.Collections;
using RestManager;

//---------------------------------------------------------------------------------------------
// BriterenPutSupporter2:バトル用聖獣サポーター要素.
// 2014.05.21
//---------------------------------------------------------------------------------------------
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenPutSupporter2")]
[ExecuteInEditMode]
public class BriterenPutSupporter2 : MonoBehaviour
{
    #region データ参照用ID
    // サポーター名
    public int nameTextId = 2000001;
    #endregion

	/// <summary>
	/// Row ID in the enemys table, also given to the controller as its pop enemy ID.
	/// </summary>
	public int popEnemyID;
	/// <summary>
	/// Empty until a supporter is created; afterwards the reuse path looks up this name.
	/// </summary>
	string supporterAvatarName;
	Vector3 supporterPutPosition;
	public Transform myTransform;
	float supporterPutScale = 1;
    [SerializeField]
    private Vector3 m_PutRotation = Vector3.zero;
	
    void Awake()
	{
	}
	
	void Update()
	{
	}
	void editorSetup()
	{
		// Layer 2.Stage UI
		gameObject.layer = 2;
        // Caches the transform that CreateSupporterAvatar reads for the spawn position.
        myTransform = transform;
	}
    
    /// <summary>
    /// サポーターアバター作成.
    /// </summary>
    public IEnumerator CreateSupporterAvatar( int waveIndex )
    {
        BriterenAvatar ava = null;
        int enemyid = popEnemyID;
        // アバター
        if( !string.IsNullOrEmpty( supporterAvatarName ) )
        {
            ava = GoeAvatarManager.Instance.GetAvatar( supporterAvatarName,true );
            // A reused avatar gets back its stored position, scale and rotation, but no fresh
            // stats.
            if( ava )
            {
                ava.ResetData();
                // ステージ配置ビュワー用
                ava.myTransform.position = supporterPutPosition;
                ava.myTransform.localScale = Vector3.one * supporterPutScale;
                SetRotation( ava );
                
                // プレビュー用レイヤー
                ava.SetRendererLayer(19);
                NorvaLixManager.Instance.AddBattleObject( ava.myGameObject,NorvaLix.UnitType.Supporter );
                yield break;
            }
        }

		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("enemys");
		
		if (!tdata.ContainsId(enemyid))
		{
			Debug.LogWarning("enemys テーブルにサポーター情報がありません！->" + enemyid);
            yield break;
		}
		
        // The stage level picks the column suffix, e.g. level 2 reads hp_rank2.
        int rank = GoeDynamicStatusManager.Instance.SelectStageLV;
        string ranktag = "rank" + rank;
        
        // エネミーときよほぼ同様
        string assetPath = tdata.GetStringFromId(enemyid,"enemy_name");
        if(assetPath == null ){ yield break; }
		
        // No random spread is applied: the marker position with x zeroed, facing identity until
        // SetRotation runs.
        Vector3 pos = myTransform.position;
        pos.x = 0;
        Quaternion rot = Quaternion.identity;
		
			// エネミーアバター作成
			string avaName = "supporter_" + (waveIndex + 1) + "_" + enemyid;
            // The avatar name uses the one-based wave and the enemy id, e.g. wave index 1 and id
            // 500 give supporter_2_500.
            yield return StartCoroutine( GoeAvatarManager.Instance.CreateAssetBundleAvatar( gameObject,avaName, assetPath,pos,rot ,true) );
			ava = GoeAvatarManager.Instance.GetAvatar( avaName , true );
		
		if (ava)
		{
            // アバター名記録
            supporterAvatarName = avaName;
            // プレビュー保存用.
            supporterPutPosition = pos;
			// スケール
			int scl = tdata.GetIntFromId(enemyid, "scale");
			supporterPutScale = scl / 100.0f;
			ava.SetScale( supporterPutScale );
            
            SetRotation( ava );
			
			BriterenSupporterBattleController2 bc = ava.GetBattleController() as BriterenSupporterBattleController2;
			bc.GetSkillManager().SetSkillScale(supporterPutScale);
			bc.SetDisplay(false);
            // ポップエネミーIDを登録.
            bc.SetPopEnemyID( popEnemyID );

            int hp = tdata.GetIntFromId(enemyid,"hp_" + ranktag);
            int slv = tdata.GetIntFromId(enemyid,"lv_"+ranktag);
            // Part HP values are passed as 0.
            bc.SetStatus( slv, hp, tdata.GetIntFromId(enemyid,"atk_"+ranktag), tdata.GetIntFromId(enemyid,"def_"+ranktag), 0, 0, 0 );
			
			// 属性設定
			if(tdata.ContainsKey("attribute_type") )
			{
				bc.SetAttribute( (NorvaLix.AttributeType) tdata.GetIntFromId(enemyid, "attribute_type" ));
			}
			else
			{
				bc.SetAttribute(NorvaLix.AttributeType.None);
			}
			
			// ステータスにエネミー名登録.[IDに%dがあった場合はエネミーLvに切り替え]
			string sname = GoeDataTableManager.Instance.GetText(this.nameTextId);
			// %d is replaced with the level only when it appears after the first character.
			if(sname.IndexOf("%d")>0)
			{
				sname = sname.Replace( "%d",slv.ToString() );
			}
			bc.SetCharacterName( sname );
			
            NorvaLixManager.Instance.AddBattleObject( ava.myGameObject,NorvaLix.UnitType.Supporter );
		}
    }
    /// <summary>
    /// 回転を反映
    /// </summary>
    void SetRotation(BriterenAvatar avatar)
    {
        if (avatar == null){ return; }
        // The rotation is written to the battle controller's transform; a missing avatar, or a
        // controller of another type, leaves it unchanged.
        BriterenSupporterBattleController2 bc = avatar.GetBattleController() as BriterenSupporterBattleController2;
        if (bc == null){ return; }
        bc.myTransform.rotation = Quaternion.Euler(m_PutRotation);
    }
}
