using System.Collections;
using UnityEngine;

/// <summary>
/// トランスフォームを制御する
/// </summary>
[ExecuteInEditMode]
public class GoeTransformController : MonoBehaviour
{
    /// <summary>
    /// 開始位置
    /// </summary>
    [SerializeField]
    [Header("GoeTransformController")]
    private Vector3 m_From = Vector3.zero;

    /// <summary>
    /// 終了位置
    /// </summary>
    [SerializeField]
    private Vector3 m_To = Vector3.zero;

    /// <summary>
    /// イージングタイプ
    /// </summary>
    [SerializeField]
    private iTween.EaseType m_EaseType = iTween.EaseType.linear;

    /// <summary>
    /// アニメーションにかかる時間
    /// </summary>
    [SerializeField]
    private float m_AnimationTimeSeconds;

    /// <summary>
    /// アニメーションまでディレイする時間
    /// </summary>
    [SerializeField]
    private float m_DelayAnimationTimeSeconds;

    /// <summary>
    /// 引数
    /// </summary>
    private Hashtable m_Args = new Hashtable();

    /// <summary>
    /// 終了時に呼ぶメソッドのターゲット
    /// </summary>
    private GameObject completeTarget;

    /// <summary>
    /// 終了時に呼ぶメソッド
    /// </summary>
    private string completeMessage;

    /// <summary>
    /// 終了時に呼ぶメソッドの引数
    /// </summary>
    private Object completeParam;

    /// <summary>
    /// アタッチされているオブジェクト
    /// </summary>
    private GameObject m_MyGameObject;

    /// <summary>
    /// アタッチされているオブジェクト
    /// </summary>
    private Transform m_MyTransform;

    /// <summary>
    /// 開始時にゲームオブジェクトとTransformを取得する
    /// </summary>
    protected virtual void Awake()
    {
        this.m_MyGameObject = this.gameObject;
        this.m_MyTransform = this.gameObject.transform;
    }

    /// <summary>
    /// 開始時に初期化
    /// </summary>
    protected virtual void Start()
    {
        this.Initialize();
    }

    /// <summary>
    /// 制御の初期化
    /// </summary>
    public virtual void Initialize()
    {
        // 動かすための引数
        this.m_Args.Clear();
        // The hash code gives each tween a unique name, so EndProcess stops only this controller's
        // tween on the object.
        this.m_Args.Add("name", string.Format("{0}", GetHashCode()));
        this.m_Args.Add("from", this.m_From);
        this.m_Args.Add("to", this.m_To);
        this.m_Args.Add("time", this.m_AnimationTimeSeconds);
        this.m_Args.Add("delay", this.m_DelayAnimationTimeSeconds);
        this.m_Args.Add("easetype", this.m_EaseType);
        this.m_Args.Add("onupdate", "OnUpdate");
        // Completion callbacks are added only when SetCompleteTarget was called before Initialize.
        if (this.completeTarget != null)
        {
            this.m_Args.Add("oncomplete", this.completeMessage);
            this.m_Args.Add("oncompletetarget", this.completeTarget);
            this.m_Args.Add("oncompleteparams", this.completeParam);
        }
    }

    /// <summary>
    /// 制御を開始
    /// </summary>
    public virtual void RunProcess()
    {
        // Uses the arguments built by the last Initialize call; later changes to from or to take
        // effect only after calling Initialize again.
        iTween.ValueTo(this.m_MyGameObject, this.m_Args);
    }

    /// <summary>
    /// 制御を終了
    /// </summary>
    public virtual void EndProcess()
    {
        iTween.StopByName(this.m_MyGameObject, string.Format("{0}", GetHashCode()));
        // Stopping snaps the object to the end position rather than leaving it partway along the
        // path.
        this.m_MyTransform.position = this.m_To;
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="value">ポジション</param>
    protected virtual void OnUpdate(Vector3 value)
    {
        // Positions are applied in world space, so from and to are world coordinates.
        this.m_MyTransform.position = value;
    }

    /// <summary>
    /// 動作開始(エディット用）
    /// </summary>
    public void RunProcessByEditor()
    {
        this.Initialize();
        this.RunProcess();
    }

    /// <summary>
    /// オブジェクトのトランスフォームを開始位置にリセットする(エディット用）
    /// </summary>
    public void ResetPositionByEditor()
    {
        this.m_MyTransform.position = this.m_From;
    }

    /// <summary>
    /// アタッチされているゲームオブジェクトの位置を終了位置にセットした後に開始位置までトランスフォームを戻す（エディット用）
    /// </summary>
    public void SetToPositionByEditor()
    {
        this.m_To = this.gameObject.transform.position;
        this.m_MyTransform.position = this.m_From;
    }

    /// <summary>
    /// アタッチされているゲームオブジェクトの位置を開始位置にセットする（エディット用）
    /// </summary>
    public void SetFromPositionByEditor()
    {
        this.m_From = this.gameObject.transform.position;
    }

    /// <summary>
    /// 開始位置と終了位置を決定する
    /// </summary>
    /// <param name="fpos">開始位置</param>
    /// <param name="tpos">終了位置</param>
    public void SetFromAndToPosition(Vector3 fpos, Vector3 tpos)
    {
        m_From = fpos;
        m_To = tpos;
    }

    /// <summary>
    /// 終了時に呼ぶ
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="message"></param>
    public void SetCompleteTarget(GameObject obj, string message)
    {
        completeTarget = obj;
        completeMessage = message;
        // The parameter is the cached object from Awake, so this must be called after Awake has
        // run.
        completeParam = m_MyGameObject;
    }
}
