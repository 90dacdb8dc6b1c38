/*
 * Animates one chip or light particle: Play picks a random start point, velocity and delay, then
 * Update moves it under constant downward acceleration, grows it, and deactivates it below a
 * cutoff height. Init must run first, since it records the scale Play restores and, for chips,
 * hands the panel mesh material to the frame animation.
 */
using UnityEngine;

public class GoeCasinoAnimHitFlyEffect : GoeCasinoAnimBase {

  public enum EFFECT_TYPE
  {
    ET_CHIP = 0,
    ET_LIGHT = 1
  };
  
  // 種別.
  public EFFECT_TYPE effectType;

  Vector2 vecPower;
  Vector3 startScale;
  public Vector2 StartPointFactor = new Vector2( 50f, 20f );     // 出現ポイントの重み.
  public Vector2 DirectionMin = new Vector2( -700f, 500f );
  public Vector2 DirectionMax = new Vector2( 700f, 1200f );
  public float scaleFactor = 0.2f;
  public float gravity = 3000f;
  public float disableHight = -1500f;
  public float delayRange = 2f;
  float startTime;

  bool isActiveResource = false;

  // 描画するオブジェクト.
  public GameObject drawObject;

  // UIPanelMesh参照用.
  public GoeCasinoUIPanelMesh panelMesh;

  public GoeCasinoFrameAnimation frameAnimation;

  // テスト用.
  public bool isDebugStartPlay = false;

  void Start () {
  
    if( isDebugStartPlay == true ) {
    
      Init();
      Play();
    }
  }


  // 初期化.
  public void Init() {

    // チップの場合、UIPanelMeshを参照する.
    if( effectType == EFFECT_TYPE.ET_CHIP ) {

      frameAnimation.materialOffsetUV = panelMesh.GetMaterial();
    }

    // 初期スケール値.
    startScale = this.transform.localScale;
  
    this.gameObject.SetActive( false );

    ActiveResource( false );
  }
  

  // 再生.
  public void Play() {

    this.gameObject.SetActive( true );

    ActiveResource( false );

    // 出現ポイントをランダムにする.
    float x = Random.Range( -StartPointFactor.x, StartPointFactor.x );
    float y = Random.Range( -StartPointFactor.y, StartPointFactor.y );

    this.transform.localPosition = new Vector3( x, y, 0 );

    // スケール値初期化.
    this.transform.localScale = new Vector3( startScale.x, startScale.y, startScale.z );

    // 向き.
    float dirx = Random.Range( DirectionMin.x, DirectionMax.x );
    float diry = Random.Range( DirectionMin.y, DirectionMax.y );
    vecPower = new Vector2( dirx, diry );

    // 再生開始時間.
    startTime = Time.time + Random.Range( 0f, delayRange );
  }


  public void Update () {

    // 再生開始時間待ち.
    if( startTime > Time.time ) {
      return;
    }

    // リソース有効化.
    if( isActiveResource == false ) {

      ActiveResource( true );
    }

    // 移動は位置値.
    Vector3 pos = this.transform.localPosition;
    pos.x += ( vecPower.x * Time.deltaTime );
    pos.y += ( vecPower.y * Time.deltaTime );

    // 上方向の力を減少値.
    vecPower.y -= ( gravity * Time.deltaTime );

    // 大きくなる.
    Vector3 scale = this.transform.localScale;
    // Growth is linear: scaleFactor 0.2 adds 20 percent of the start scale per second.
    scale += ( startScale * ( scaleFactor * Time.deltaTime ) );
    
    this.transform.localPosition = pos;
    this.transform.localScale = scale;

    // 描画期限を過ぎたら終了.
    if( disableHight > pos.y ) {
      
      this.gameObject.SetActive( false );
    }
  }

  
  // リソース有効無効.
  public void ActiveResource( bool _flag ) {

    isActiveResource = _flag;

    drawObject.SetActive( _flag );

    // Chips restart their frame animation each time the drawn object is shown.
    if( effectType == EFFECT_TYPE.ET_CHIP && _flag == true ) {
    
      frameAnimation.Play( 0 );
    }
  }
}
