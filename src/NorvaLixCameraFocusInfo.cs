using System;
using UnityEngine;

/// <summary>
/// カメラ制御(バトル画面用)クラス(スキル用データフォーマット)
/// </summary>
[Serializable]
public class NorvaLixCameraFocusInfo
{
    public enum CameraMode
    {
        // 無視
        None,

        // All + キャラクター
        AllAndCharacter,
        // キャラクター追従
        CharacterLock,
        // キャラクター + 選択リスト
        CharacterAndSelectList,
        // All敵
        AllEnemy,
        // All敵 + キャラクター
        AllEnemyAndCharacter,
        // Allサポーター + キャラクター
        AllSupporterAndCharacter,
        // Allサポーター
        AllSupporter,
        // キャラクターの座標を自分の範囲の限界値 + 敵の最大スケールまでに制御
        CharacterPosition,
        // キャラクター + ターゲット
        CharacterAndTarget,
        // キャラクター + キャラクターの前にある選択リスト
        CharacterAndFrontAllCharacter,
        // キャラクター + キャラクターの前にある選択リスト
        CharacterAndFrontAllEnemys,
        // キャラクター + キャラクターの前にある選択リスト
        CharacterAndFrontAllPlayers,
        // ターゲット
        Target,
        // All味方
        AllPlayer,
        // All味方 + キャラクター
        AllPlayerAndCharacter,
    }

    public CameraMode cameraMode;                                   /** カメラ制御状態 */
    /// <summary>
    /// Seconds the camera takes to move to its new framing.
    /// </summary>
    public float cameraHokanTime = 0.3f;                            /** カメラ移動補完の時間 */
    /// <summary>
    /// Orthographic size used while the skill runs. Per the field's note it works out to half the
    /// screen height over 100; e.g. a 720-pixel screen gives 3.6.
    /// </summary>
    public float cameraSize;                                        /** スキルで使用するカメラの大きさ(視野 : Screen.Height / 2.0f / 100.0f) */
    /// <summary>
    /// When true, the camera framing stays after the skill ends.
    /// </summary>
    public bool keep;                                               /** スキル終了後もカメラ状況を継続するか否かのフラグ */
}
