/*
 * Holds the scene references and per-step lookup tables that the equip tutorial controller reads.
 * Every table has one row per TUTORIAL_STEP, in that enum's order, and is looked up by the step as
 * a plain integer. ArrowPos and ArrowType hold a further pair of entries chosen by GUIType. The
 * collider and cross tables store COLLIDER_INDEX values, so ButtonList and CrossImage must be laid
 * out in that enum's order.
 */
using UnityEngine;

// 装備画面のチュートリアル

public class GoeItemEquipUpGradeTutorialControllerParamater : MonoBehaviour
{
    public GoeItemEquipUpgrade EquipScene;
    /// <summary>
    /// Indexed by ColliderState values. Since Equip is 19, the array needs at least 20 colliders.
    /// </summary>
    public BoxCollider[] ButtonList;
    /// <summary>
    /// Indexed by CrossState values. Since EquipSort is 10, the array needs at least 11 sprites.
    /// </summary>
    public UISprite[] CrossImage;
    public GoeTutorialsArrow TutorialsArrow;
	public UIAnchor ArrowAnchor;
	public UIAnchor LeftAnchor;    

    public bool JobChanging;    

	// 非公開変数
	protected int TutorialsStep;
    /// <summary>
    /// The screen-aspect enum cast to int, used as the second index of ArrowPos and ArrowType.
    /// </summary>
    protected int GUIType;
    protected bool isChangeRotation;
    
    public UILabel Title;
    public UILabel Text;
    
    public TweenPosition tPosition;
    public GameObject MessageMask;
    /// <summary>
    /// Passed to OpenMask and CloseMask around the message box.
    /// </summary>
    public GoeMaskAnimation ma;

    /// <summary>
    /// Starts true, so the controller counts as in a tutorial until EraseTutorials runs.
    /// </summary>
    protected bool isTutorial = true;
   // 切り替えたときに矢印の位置を変更する
	protected Vector3[][] ArrowPos = {
	new Vector3[] { new Vector3(-150.0f, -40.0f, -2600.0f),//Left              //WeaponButton
                        new Vector3(	-80.0f, -340.0f, -4600.0f)},//Right
	new Vector3[] { new Vector3(-280.0f, -30.0f, -4000.0f),                     //WeaponSelect
                        new Vector3(	-150.0f, 40.0f, -6000.0f)},
	new Vector3[] { new Vector3(-170.0f, -230.0f, -4000.0f),                    //WeaponEquip
						new Vector3(	-170.0f, -150.0f, -6000.0f) },
    new Vector3[] { new Vector3(-150.0f, -160.0f, -2600.0f),                    //AccseButton
                        new Vector3(	190.0f, -340.0f, -2600.0f) },
    new Vector3[] { new Vector3(-280.0f, -30.0f, -4000.0f),                     //AccseSelect
						new Vector3(	-150.0f, 40.0f, -6000.0f) },
    new Vector3[] { new Vector3(-170.0f, -230.0f, -4000.0f),                    //AccseEquip
						new Vector3(	-170.0f, -150.0f, -6000.0f)},
	new Vector3[] { new Vector3(125.0f, 60.0f, -2600.0f),                       //ChangePrincess
                        new Vector3(	30.0f, -200.0f, -2600.0f)},
    new Vector3[] { new Vector3(-150.0f, 100.0f, -2600.0f),                     //PrincessButton
                        new Vector3(	50.0f, -320.0f, -2600.0f)},
    new Vector3[] { new Vector3(-280.0f, -30.0f, -4000.0f),                     //PrincessSelect
						new Vector3(	-150.0f, 40.0f, -6000.0f) },
    new Vector3[] { new Vector3(-170.0f, -230.0f, -4000.0f),                    //PrincessEquip
						new Vector3(	-170.0f, -150.0f, -6000.0f) },
    new Vector3[] { new Vector3(-5000.0f, -5000.0f, -4000.0f),
						new Vector3(	-5000.0f, -5000.0f, -6000.0f) },
    };

     /// <summary>
     /// Paired with ArrowPos through the same [step][GUIType] index. Both entries in each row are
     /// equal, so a rotation moves the arrow but keeps its style.
     /// </summary>
     protected GoeTutorialsArrow.ARROW_TYPE[][] ArrowType = {
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.WEAPON_SELECT,             //WeaponButton
                        		GoeTutorialsArrow.ARROW_TYPE.WEAPON_SELECT},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_DOUBLE,              //WeaponSelect
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_DOUBLE},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL,     		   //WeaponEquip
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL},
    new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.ACCSE_SELECT,              //AccseButton
                        		GoeTutorialsArrow.ARROW_TYPE.ACCSE_SELECT},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_DOUBLE,              //AccseSelect
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_DOUBLE},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL,              //AccseEquip
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.ARROW_R,                   //ChangePrincess
                        		GoeTutorialsArrow.ARROW_TYPE.ARROW_R},
    new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.CLASS_CHANGE_BA_MAIN_COLOR, //PrincessButton
                        		GoeTutorialsArrow.ARROW_TYPE.CLASS_CHANGE_BA_MAIN_COLOR},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL,              //PrincessSelect
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL},
	new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL,              //PrincessEquip
                        		GoeTutorialsArrow.ARROW_TYPE.TOUCH_SCROLL},
     new GoeTutorialsArrow.ARROW_TYPE[] {GoeTutorialsArrow.ARROW_TYPE.ARROW_R,             //Finish
                        		GoeTutorialsArrow.ARROW_TYPE.ARROW_R},

    };

	// 有効にするボタンの対応表
	protected int[] ColliderState = {
		(int)COLLIDER_INDEX.Weapon,	//WeaponButton
		-1,	//WeaponSelect
		(int)COLLIDER_INDEX.Equip,	//WeaponEquip
		(int)COLLIDER_INDEX.Accse,	//AccseButton
		-1,	//AccseSelect
		(int)COLLIDER_INDEX.Equip,	//AccseEquip
		(int)COLLIDER_INDEX.ChangePrincess,	//ChangePrincess
		(int)COLLIDER_INDEX.Princess,	//PrincessButton
		-1,	//PrincessSelect
		(int)COLLIDER_INDEX.Equip,	//PrincessEquip
		-1	//Finish
    };

	// バツ印の位置対応表
	protected int[] CrossState = {
		-1,	//WeaponButton
		-1,	//WeaponSelect
		(int)COLLIDER_INDEX.EquipSort,	//WeaponEquip
		-1,	//AccseButton
		-1,	//AccseSelect
		(int)COLLIDER_INDEX.EquipSort,	//AccseEquip
		-1,	//ChangePrincess
		-1,	//PrincessButton
		-1,	//PrincessSelect
		(int)COLLIDER_INDEX.EquipSort,	//PrincessEquip
		-1	//Finish
    };

	/// <summary>
	/// ColliderState and CrossState store these values as ints. For example, Weapon is 4, EquipSort
	/// is 10 and Equip is 19, and -1 in those tables means no entry.
	/// </summary>
	public enum COLLIDER_INDEX
	{
		TopBack,
		SecondBack,
		ChangePlayer,
		ChangePrincess,
		Weapon,
		Accse,
		Skill,
		Princess,
		ArrowL,
		ArrowR,
		EquipSort,
		Category,
		EquipSlider,
		UpGradeSort,
		Omakase,
		Reset,
		UpGrade,
		gotoUpGrade,
		Chancel,
        Equip,
        MaterialOK,
        MaterialCancel,
        MaterialArrowR,
        MaterialArrowL,
        MaterialSlider,
        MaterialDrum,
        UpGradeCancel,
        PrincessAccseMain,
        PrincessAccseSub,
        PetButton,
	};

    /// <summary>
    /// Uses a numbering separate from COLLIDER_INDEX, so the same name has different values in
    /// each. EquipSort, for example, is 2 here and 10 there.
    /// </summary>
    public enum BUTTON_INDEX
    {
        TopBack,
        SecondBack,
        EquipSort,
        Category,
        UpGradeSort,
        Omakase,
        Reset,
        UpGrade,
        gotoUpGrade,
        Chancel,
        Equip,
        MaterialCancel,
        UpGradeCancel,
        PetButton,
    };

	/// <summary>
	/// Sets the row order of all four per-step tables, so adding or reordering a step means editing
	/// every table together. Finish (10) is the last row.
	/// </summary>
	public enum TUTORIAL_STEP
	{
		WeaponButton,
		WeaponSelect,
		WeaponEquip,
		AccseButton,
		AccseSelect,
		AccseEquip,
        ChangePrincess,
        DressButton,
		DressSelect,
		DressEquip,
		Finish,
	};

}
