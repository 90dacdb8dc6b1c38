/// <summary>
/// スキル拡張用データクラス.
/// </summary>
public class GoeSpecialSkillData
{
    /// <summary>
    /// ジョブID.
    /// </summary>
    public int JobId {get;private set;}

    /// <summary>
    /// 装備武器ID.
    /// </summary>
    public int ItemWeaponId {get;private set;}

    /// <summary>
    /// パワーアップ倍率.
    /// </summary>
    public float PowerUpRate {get;private set;}

    /// <summary>
    /// スキルプレビュータイプ.
    /// </summary>
    public string SkillPreviewType {get;private set;}

    /// <summary>
    /// スキルのアイコンファイル名.
    /// </summary>
    public string SkillIconName {get;private set;}

    /// <summary>
    /// 360表示テキストID.
    /// </summary>
    public int TextIdForRSS {get;private set;}

    /// <summary>
    /// 武器モデルタイプ.
    /// </summary>
    public int WeaponModelType {get;private set;}

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public GoeSpecialSkillData(int jobId,int itemWeaponId,int powerUpRate,string skillPreviewType,string skillIconName,int textIdForRSS,int weaponModelType)
    {
        JobId = jobId;
        ItemWeaponId = itemWeaponId;
        // The table value is a percentage, so for example 150 becomes a rate of 1.5 and 100
        // becomes 1.0.
        PowerUpRate = powerUpRate*0.01f;
        SkillPreviewType = skillPreviewType;
        SkillIconName = skillIconName;
        TextIdForRSS = textIdForRSS;
        WeaponModelType = weaponModelType;
    }
}
