/*
 * Keeps the player's option settings in memory and saves them through an encrypted prefs store,
 * with one scene object found lazily as the shared instance. At start, outside the Login scene,
 * GameStartReflection loads each stored value and pushes the audio volumes and frame rate into the
 * sound manager and Unity, and then the language setting is loaded. Most options follow a
 * Set/Get/Load pattern: Set updates the field and writes its key, Get reads only the field, and
 * Load reads the key with a default, so Get reflects stored data only after the matching Load or
 * Set. Values kept per save slot (language, target item and recipe) are three-entry arrays indexed
 * by the selected slot, falling back to the last-used slot. The class also parses BMFont text data
 * into NGUI fonts, applies screen-rotation locks, and cancels scheduled local notifications when a
 * notice option is turned off.
 */
using UnityEngine;
using System.Collections;
using System;
using NorvaLix;
public class GoeOptionSettings : MonoBehaviour {

    /// <summary>
    /// Receives freshly parsed glyph data when ChangeFont runs, and SetFont points labels at it, so
    /// every label using it changes together.
    /// </summary>
    public UIFont baseFont;
    /// <summary>
    /// Parsed from the same bytes as baseFont in ChangeFont, so both fonts always share glyph
    /// metrics and differ only in their own settings.
    /// </summary>
    public UIFont baseFontSpacingY10;
    /// <summary>
    /// ChangeFont swaps this material's main texture for the new font texture.
    /// </summary>
    public Material baseMaterial;
    /// <summary>
    /// ChangeFont touches only the first sprite in this atlas: it resizes the sprite's outer rect
    /// to the texture and renames it after the font page.
    /// </summary>
    public UIAtlas baseAtlas;

    /// <summary>
    /// This name and jpFontTextureName are what ReflectionOptionLanguage passes on.
    /// </summary>
    public string jpFontTextName;
    public string jpFontTextureName;
    public string engFontTextName;
    public string engFontTextureName;
    public string krFontTextName;
    public string krFontTextureName;
    public string ch1FontTextName;
    public string ch1FontTextureName;
    public string ch2FontTextName;
    public string ch2FontTextureName;

    //-------------------------------------------------------------               
    // プロパティ
    //-------------------------------------------------------------
    private static GoeOptionSettings instance = null;
    /// <summary>
    /// Returns null outside play mode. In play mode the first call searches the scene and caches
    /// the result; if no object exists, the search repeats on every later call and null is returned
    /// each time.
    /// </summary>
    public static GoeOptionSettings Instance
    {
        get
        {
            if (!Application.isPlaying) return null;
            else if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoeOptionSettings)) as GoeOptionSettings;

            }

            return instance;
        }
    }

    #region VARIABLE_MEMBER
    // Awake中はメッセージを出力しないので、Startを使う

    private const int COMMON_SLOT_MAX = 3;

    /// <summary>
    /// Holds 1 for on and 0 for off; the getters treat only exactly 1 as on, so any other stored
    /// value reads as off.
    /// </summary>
    private int BGM{get;set;}
    private int SE{get;set;}
    private int VOICE{get;set;}
    /// <summary>
    /// Volume in percent, 0 to 100 by default use; the ReflectionOption*VOL methods divide it by
    /// 100 for the sound manager.
    /// </summary>
    private int BGMVOL{get;set;}
    private int SEVOL{get;set;}
    private int VOICEVOL{get;set;}
    private int RSS{get;set;}
    /// <summary>
    /// Slot used whenever GoeUserStatusManager's SelectSlot is -1. It indexes the three-entry
    /// per-slot arrays, so it must stay within 0 to 2, and unlike the other options it lives in
    /// plain PlayerPrefs.
    /// </summary>
    private int LastSlot;
    /// <summary>
    /// Nonzero means 60 fps, zero means 30. Awake sets 0 here and 1 for battle, the same defaults
    /// that LoadOptionFrameRate uses.
    /// </summary>
    private int System60FPS;
    private int Battle60FPS;
    private int noticeUnionItem;
    
    /// <summary>
    /// Login bonus notice flags, 1 on and 0 off. Turning one off cancels login bonus category 0, 1,
    /// 2 or 3, in the order declared here.
    /// </summary>
    private int noticeLoginBonusPremiumTicket;
    private int noticeLoginBonusChallengeTicket;
    private int noticeLoginBonusStrengthStone;
    private int noticeLoginBonusSupporter;
    
    /// <summary>
    /// Event stage notice flags. Turning one off cancels event stage category 0 to 5, in the order
    /// declared here.
    /// </summary>
    private int noticeTreasureBoxAttack;
    private int noticeNightMareHalloween;
    private int noticeTreasureHouse;
    private int noticeIceLand;
    private int noticePurpleFlame;
    private int noticeGuerrillaBoss;
    /// <summary>
    /// Other notice flags. Turning one off cancels other-notification category 0 to 2, in the order
    /// declared here.
    /// </summary>
    private int noticeOtherSearchEnd;
    private int noticeTreasureChallenge;
    private int noticeCPFull;
    private int ItemMasterNotice;
    private int ExpGrantConfirmation;

    /// <summary>
    /// One language per save slot. The size 3 is written out here and in the language methods
    /// rather than taken from COMMON_SLOT_MAX, so all of them must change together.
    /// </summary>
    NorvaLix.LanguageType[] LanguageType = new NorvaLix.LanguageType[3];
    /// <summary>
    /// Target item and mixed recipe IDs per save slot. Every write saves the whole array, so one
    /// slot's change rewrites all three entries.
    /// </summary>
    private int[] targetItemId = new int[COMMON_SLOT_MAX];
    private int[] targetMixedRecipeId = new int[COMMON_SLOT_MAX];
    private NorvaLix.ScreenRotationType ScreenRotationType{get;set;}
    
    
    public Texture saveTexture;
    /// <summary>
    /// True only while LoadFontAsset runs, from its start to the end of its single end-of-frame
    /// wait.
    /// </summary>
    private bool loadingFont = false;
    public bool LodingFontAsset { get { return loadingFont; } set { loadingFont = value; } }
    #endregion

    #region UNITY_METHOD
    /// <summary>
    /// Gives the frame-rate flags usable values before any load: GetOptionFrameRate reports 30 fps
    /// outside battle and 60 in battle until GameStartReflection replaces them.
    /// </summary>
    void Awake(){
        System60FPS = 0;
        Battle60FPS = 1;
    }

    void Start(){
        // In the Login scene nothing is loaded here, so the option fields keep their defaults
        // until GameStartReflection and GameStartSettingLanguage are called some other way.
        if (Application.loadedLevelName != "Login")
        {
            GameStartReflection();
            GameStartSettingLanguage();
        }
        

    }
    #endregion

    public void GameStartReflection(){
        // Volumes must load before the on/off reflections, because ReflectionOptionBGM(true)
        // applies whatever BGMVOL holds. In the reverse order a stored volume of 80 would be
        // applied as the field's initial 0, which is silence.
        LoadOptionBGMVOL ();
        LoadOptionSEVOL ();
        LoadOptionVOICEVOL ();
        ReflectionOptionBGM (LoadOptionBGM ());
        ReflectionOptionSE (LoadOptionSE());
        ReflectionOptionVOICE (LoadOptionVOICE ());
        LoadOptionRSS();
        // Loads both frame-rate flags and then applies the non-battle one; with the defaults,
        // System60FPS 0 gives a target of 30 fps.
        LoadOptionFrameRate();
        ReflectionOptionFrameRate(false);
        // LastSlot is read here, before Start calls GameStartSettingLanguage, whose slot lookup
        // falls back to it when no slot is selected.
        LastSlot = PlayerPrefs.GetInt ("LastSlot", 0);
        LoadOptionNoticeUnionItem();
        LoadLoginBonusSettings();
        LoadEventStageSettings();
        LoadOtherSettings();
        LoadItemMasterNotice();
        LoadExpGrantConfirmation();
        LoadTargetItemAndMixedRecipeId ();
    }
    //-------------------------------------------------------------               
    // public methods
    //-------------------------------------------------------------
    public void GameStartScreenRotation(){
        // The horizontal lock disables both portrait autorotate directions. Setting AutoRotation
        // right after lets the device turn only between the two landscape orientations.
        ReflectionOptionScreenRotation (NorvaLix.ScreenRotationType.Horizontal_Lock);
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    //言語設定を読み込んで反映します
    public void GameStartSettingLanguage(){
        // Loading fills all three slot languages; only the one for the current slot is applied.
        ReflectionOptionLanguage (LoadOptionLaungage ());
    }
    //ゲーム中に設定を反映する為に使用します
    public void ReflectionOptionBGM(bool flag)
    {
        // On means the stored volume is applied, not full volume. Off zeroes the BGM master volume
        // and also stops the current BGM.
        if (flag){
            ReflectionOptionBGMVOL(BGMVOL);
        }else{
        	GoeSoundManager2.Instance.bgmMasterVolume=0;
            GoeSoundManager2.Instance.StopBgm(0f);
		}
    }
    public void ReflectionOptionSE(bool flag)
    {
        // Turning SE off only zeroes the master volume; nothing is stopped, unlike BGM.
        if (flag){
            ReflectionOptionSEVOL(SEVOL);
        }else{
			GoeSoundManager2.Instance.seMasterVolume=0;
        }
    }
    public void ReflectionOptionVOICE(bool flag)
    {
        // Turning voice off only zeroes the master volume, the same as SE.
        if (flag){
            ReflectionOptionVOICEVOL(VOICEVOL);
        }else{
			GoeSoundManager2.Instance.voiceMasterVolume=0;
        }
    }
    /// <summary>
    /// Converts percent to the sound manager's 0 to 1 scale: 75 gives 0.75 and the default 100
    /// gives 1.0.
    /// </summary>
    public void ReflectionOptionBGMVOL(int vol) {
		// 0.0 ～ 1.0
		GoeSoundManager2.Instance.bgmMasterVolume=vol/100f;
    }	
    public void ReflectionOptionSEVOL(int vol) {
		// 0.0 ～ 1.0
		GoeSoundManager2.Instance.seMasterVolume=vol/100f;
	}	
    public void ReflectionOptionVOICEVOL(int vol) {
		// 0.0 ～ 1.0
		GoeSoundManager2.Instance.voiceMasterVolume=vol/100f;
    }
    /// <summary>
    /// Corrects the current orientation first and then sets which autorotate directions are
    /// allowed. Auto allows all four, Horizontal_Lock disables both portrait ones and Vertical_Lock
    /// disables both landscape ones. Any other value only goes through CorrectionOrientation.
    /// </summary>
    public void ReflectionOptionScreenRotation(NorvaLix.ScreenRotationType type){
        CorrectionOrientation(type);
       switch(type){
            case NorvaLix.ScreenRotationType.Auto:
                ExecScreenLockHorizontal(false);
                ExecScreenLockVertical(false);
                break;
            case NorvaLix.ScreenRotationType.Horizontal_Lock:
                ExecScreenLockVertical(true);
                ExecScreenLockHorizontal(false);
                break;
            case NorvaLix.ScreenRotationType.Vertical_Lock:
                ExecScreenLockHorizontal(true);
                ExecScreenLockVertical(false);
                break;
        }
    }
    
    /// <summary>
    /// isBattle defaults to true, so a call with no argument applies the battle flag. For example,
    /// Battle60FPS 1 gives 60 and 0 gives 30; any value above 0 counts as 60.
    /// </summary>
    public void ReflectionOptionFrameRate(bool isBattle = true)
    {
        int targetFrameRate = 60;
        
        if (isBattle) targetFrameRate = (Battle60FPS > 0)? 60 : 30;
        else targetFrameRate = (System60FPS > 0)? 60 : 30;
        
        Application.targetFrameRate = targetFrameRate;
    }
    
    /// <summary>
    /// Reports the same flag that ReflectionOptionFrameRate would use, without touching
    /// Application.targetFrameRate.
    /// </summary>
    public bool GetOptionFrameRate (bool isBattle)
    {
        if (isBattle) return Battle60FPS > 0;
        else return System60FPS > 0;
    }
    
    /// <summary>
    /// true disables both landscape autorotate directions, and false enables them again.
    /// </summary>
    private void ExecScreenLockHorizontal(bool flag){
        Screen.autorotateToLandscapeLeft = !flag;
        Screen.autorotateToLandscapeRight = !flag;
    }
	
    /// <summary>
    /// true disables both portrait autorotate directions, and false enables them again.
    /// </summary>
    private void ExecScreenLockVertical(bool flag){
        Screen.autorotateToPortrait = !flag;
        Screen.autorotateToPortraitUpsideDown = !flag;
    }
    /// <summary>
    /// When the requested lock disagrees with the current aspect, forces an allowed orientation and
    /// after 0.5 s switches back to AutoRotation, so the device can still turn within the allowed
    /// pair. Auto sets AutoRotation at once with no delay. If the aspect already matches, the
    /// orientation is left as is.
    /// </summary>
    private void CorrectionOrientation(NorvaLix.ScreenRotationType type){
        if (type == NorvaLix.ScreenRotationType.Auto) Screen.orientation = ScreenOrientation.AutoRotation;
        if ((type == NorvaLix.ScreenRotationType.Vertical_Lock)&&
            (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)){
                Screen.orientation = ScreenOrientation.Portrait;
                Invoke("ExecAfterAutoRotation",0.5f);
            
        }
        if ((type == NorvaLix.ScreenRotationType.Horizontal_Lock)&&
                    (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL))
        {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                Invoke("ExecAfterAutoRotation",0.5f);
        }
    }

    /// <summary>
    /// Called only through Invoke by its string name, so renaming it would leave those calls doing
    /// nothing without a compile error.
    /// </summary>
    private void ExecAfterAutoRotation(){
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    //言語を変更する
    public void ReflectionOptionLanguage(NorvaLix.LanguageType languageType){
        StartLoadFontAsset(jpFontTextName,jpFontTextureName);
    }
    
    void StartLoadFontAsset(string fontTextName , string fontTextureName){
        loadingFont = false;
    }
    /// <summary>
    /// Coroutine that keeps loadingFont true across one WaitForEndOfFrame and logs Time.time before
    /// and after. It has to be started with StartCoroutine to get past its first yield.
    /// </summary>
    private IEnumerator LoadFontAsset(string fontTextName , string fontTextureName){
        loadingFont = true;
        Debug.Log("Font set Start->"+Time.time);
        yield return new WaitForEndOfFrame();
        Debug.Log("Font set End->"+Time.time);
        loadingFont = false;
    }
    
    /// <summary>
    /// Returns with a log if either asset is null or the atlas has no sprites. Otherwise it sets
    /// the material texture, sizes the first atlas sprite to the texture (a 1024x512 texture gives
    /// xMax 1024 and yMax 512) and names that sprite after the parsed page. Both fonts are then
    /// reloaded from the same bytes and marked dirty so labels using them redraw.
    /// </summary>
    void ChangeFont(TextAsset textAsset,Texture texture)
    {
        if(textAsset == null || texture == null)
        {
            Debug.Log("ChangeLanguageError NoneFontData");
            return;
        }
        BetterList<string> List = baseAtlas.GetListOfSprites();
        if(List.size==0)
        {
            Debug.Log("ChangeLanguageError NoneSprite");
            return;
        }
        // A null sprite ends the method before anything has been changed.
        UIAtlas.Sprite sprite = baseAtlas.GetSprite(List[0]);
        if(sprite == null)return;
        // The texture is replaced before parsing, so a parse that stops early leaves the new
        // texture paired with partly loaded glyph data.
        baseMaterial.mainTexture  = texture;
        sprite.outer.xMax = texture.width;
        sprite.outer.yMax = texture.height;
        // Only the first parse's return value is used. It is the page file name, so the sprite
        // name matches the font's spriteName.
        sprite.name = this.FontLoad(baseFont.bmFont ,  NGUITools.GetHierarchy(baseFont.gameObject) , textAsset.bytes );
        baseFont.MarkAsDirty();
        this.FontLoad(baseFontSpacingY10.bmFont ,  NGUITools.GetHierarchy(baseFontSpacingY10.gameObject) , textAsset.bytes );
        baseFontSpacingY10.MarkAsDirty();
    }
    /// <summary>
    /// Load the font.
    /// </summary>
    private string FontLoad (BMFont font , string name, byte[] bytes)
    {
        // The font is cleared even when bytes is null, so null input leaves it with no glyphs.
        font.Clear();

        if (bytes != null)
        {
            ByteReader reader = new ByteReader(bytes);
            char[] sep = new char[] {' '};

            // Parsing stops at the first empty line; anything after it is ignored.
            while (reader.canRead)
            {
                string line = reader.ReadLine();
                if (string.IsNullOrEmpty(line)) break;

                // Splitting on spaces, with empty entries removed, gives key=value tokens. Fields
                // are read by position, so attributes written in another order would be misread.
                string[] split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                int split_count = split.Length;
                
                if (split[0] == "char")
                {
                    // Example: "char id=65 x=10 y=20 width=8 height=12 xoffset=0 yoffset=2
                    // xadvance=9 page=0 chnl=15" splits into 11 tokens. Since 11 > 10, the channel
                    // comes from split[10] and is 15; the page token split[9] is 0, so that check
                    // passes; glyph 65 gets x 10, y 20, size 8x12, offset 0,2 and advance 9. Lines
                    // without a channel token get 15.
                    int channel = (split_count > 10) ? GetInt(split[10]) : 15;

                    // A page index above 0 means a second texture, which these fonts cannot use,
                    // so parsing stops and the glyphs read so far remain.
                    if ((split_count > 9) && (GetInt(split[9]) > 0))
                    {
                        Debug.LogError("Your font was exported with more than one texture. Only one texture is supported by NGUI.\n" +
                            "You need to re-export your font, enlarging the texture's dimensions until everything fits into just one texture.");
                        break;
                    }
                    // Needs at least nine tokens, through xadvance; a shorter char line logs an
                    // error and stops parsing.
                    if (split_count > 8)
                    {
                        int id = GetInt(split[1]);
                        BMGlyph glyph = font.GetGlyph(id, true);
                        if (glyph != null)
                        {
                            glyph.x = GetInt(split[2]);
                            glyph.y = GetInt(split[3]);
                            glyph.width = GetInt(split[4]);
                            glyph.height = GetInt(split[5]);
                            glyph.offsetX = GetInt(split[6]);
                            glyph.offsetY = GetInt(split[7]);
                            glyph.advance = GetInt(split[8]);
                            glyph.channel = channel;		//★channel情報登録
                        }
                        else
                        {
                            Debug.Log("Char: " + split[1] + " (" + id + ") is NULL");
                        }
                    }
                    else
                    {
                        Debug.LogError("Unexpected number of entries for the 'char' field (" +
                            name + ", " + split.Length + "):\n" + line);
                        break;
                    }
                }
                else if (split[0] == "kerning")
                {
                    // Example: "kerning first=65 second=86 amount=-2" stores on glyph 86 a kerning
                    // of -2 when it follows glyph 65. The amount is kept on the second glyph,
                    // keyed by the first.
                    if (split_count > 3)
                    {
                        int first = GetInt(split[1]);
                        int second = GetInt(split[2]);
                        int amount = GetInt(split[3]);

                        BMGlyph glyph = font.GetGlyph(second, true);
                        if (glyph != null) glyph.SetKerning(first, amount);
                    }
                    else
                    {
                        Debug.LogError("Unexpected number of entries for the 'kerning' field (" +
                            name + ", " + split.Length + "):\n" + line);
                        break;
                    }
                }
                else if (split[0] == "common")
                {
                    // Positions follow BMFont's common line: lineHeight goes to charSize, base to
                    // baseOffset, scaleW and scaleH to the texture size, then pages, which must be
                    // 1.
                    if (split_count > 5)
                    {
                        font.charSize = GetInt(split[1]);
                        font.baseOffset = GetInt(split[2]);
                        font.texWidth = GetInt(split[3]);
                        font.texHeight = GetInt(split[4]);
                        int pages = GetInt(split[5]);
                        
                        if (pages != 1)
                        {
                            Debug.LogError("Font '" + name + "' must be created with only 1 texture, not " + pages);
                            break;
                        }
                    }
                    else
                    {
                        Debug.LogError("Unexpected number of entries for the 'common' field (" +
                            name + ", " + split.Length + "):\n" + line);
                        break;
                    }
                }
                else if (split[0] == "page")
                {
                    if (split_count > 2)
                    {
                        // Example: the token file="font.png" gives the value "font.png" with its
                        // quotes. Removing the quotes and then ".png" leaves font as spriteName;
                        // ".tga" is removed the same way.
                        font.spriteName = GetString(split[2]).Replace("\"", string.Empty);
                        font.spriteName = font.spriteName.Replace(".png", string.Empty);
						font.spriteName = font.spriteName.Replace(".tga", string.Empty);
                    }
                }
                else if (split[0] == "symbol")
                {
                    if (split_count > 5)
                    {
                        // A symbol line gives a sequence name and a rectangle in the texture;
                        // lines with fewer than six tokens are skipped without an error.
                        BMSymbol sym = font.GetSymbol(GetString(split[1]), true);
                        sym.x = GetInt(split[2]);
                        sym.y = GetInt(split[3]);
                        sym.width = GetInt(split[4]);
                        sym.height = GetInt(split[5]);
                    }
                }
            }
        }
		return font.spriteName;
    }
    
    /// <summary>
    /// Returns the text after the first '=': "x=10" gives "10", and a token with no '=' gives an
    /// empty string.
    /// </summary>
    private string GetString(string s)
    {
        int idx = s.IndexOf('=');
        return (idx == -1) ? string.Empty : s.Substring(idx + 1);
    }

    /// <summary>
    /// A missing or unparsable value gives 0, because TryParse sets val to 0 when it fails; "x="
    /// and "x=abc" both give 0.
    /// </summary>
    private int GetInt(string s)
    {
        int val = 0;
        string str = GetString(s);
        int.TryParse(str, out val);
        return val;
    }

	//--------------------------------------------------------------------
	//フォント関連関数

    public void SetFontAll(UILabel Text, int ID, ArrayList param){
        // Example: table text "Get %p0 x%p1" with param ["Potion", 3] becomes "Get Potion x3".
        // With a null param the placeholders stay in the text.
        String data = GoeDataTableManager.Instance.GetText(ID);
        if (param!=null) {
            for (int i=0; i<param.Count; i++) {
                    data = data.Replace("%p"+i, param[i].ToString());
                }
        }
        Text.text = data;
    }

    public void SetFont(UILabel Text) {
        // A null label is ignored; only the font is changed, not the text.
        if( Text == null ){ return; }
        Text.font = baseFont;
    }
    #region LOAD&SAVE
    public void SetOptionBGM(bool _bgm){
        if (_bgm) {
            BGM = 1;
        }else{
            BGM = 0;
        }

        // Written to the encrypted store with no Flash call, unlike the language and target
        // setters.
        GoeCryptPlayerPrefs.Instance.SetInt("OptionBGM" , BGM);
    }
    public bool GetOptionBGM(){
        bool flag = false;
        // Reads only the field, so before LoadOptionBGM or SetOptionBGM it reports off.
        if (BGM == 1) {
            flag = true;
        }
        return flag;
    }
    public bool LoadOptionBGM(){
        
        // A missing key gives 1, so BGM is on for a new install.
        BGM = GoeCryptPlayerPrefs.Instance.GetInt("OptionBGM", 1);
        bool flag = false;
        if (BGM == 1) {
            flag = true;
        }
        return flag;
    }
    
    //-------------------------------------------------------------               
    public void SetOptionBGMVOL(int _vol){
        BGMVOL = _vol;
        GoeCryptPlayerPrefs.Instance.SetInt("OptionBGMVOL" , BGMVOL);
    }
    public int GetOptionBGMVOL(){
        return BGMVOL;
    }
    public int LoadOptionBGMVOL(){
        
        
        // A missing key gives 100, which is full volume.
        BGMVOL = GoeCryptPlayerPrefs.Instance.GetInt("OptionBGMVOL", 100);
        return BGMVOL;
    }
    
    //-------------------------------------------------------------               
    public void SetOptionSE(bool _se){
        if (_se) {
            SE = 1;
        }else{
            SE = 0;
        }

        GoeCryptPlayerPrefs.Instance.SetInt("OptionSE" , SE);
    }
    public bool GetOptionSE(){
        bool flag = false;
        if (SE == 1) {
            flag = true;
        }
        return flag;
    }
    public bool LoadOptionSE(){
        
        
        // A missing key gives 1, so SE is on by default.
        SE = GoeCryptPlayerPrefs.Instance.GetInt("OptionSE", 1);
        bool flag = false;
        if (SE == 1) {
            flag = true;
        }
        return flag;
    }
    
    //-------------------------------------------------------------               
    public void SetOptionSEVOL(int _vol){
        SEVOL = _vol;
        GoeCryptPlayerPrefs.Instance.SetInt("OptionSEVOL" , SEVOL);
    }
    public int GetOptionSEVOL(){
        return SEVOL;
    }
    public int LoadOptionSEVOL(){
        
        
        SEVOL = GoeCryptPlayerPrefs.Instance.GetInt("OptionSEVOL", 100);
        return SEVOL;
    }
    
    //-------------------------------------------------------------               
    public void SetOptionVOICE(bool _voice){
        if (_voice) {
            VOICE = 1;
        }else{
            VOICE = 0;
        }

        GoeCryptPlayerPrefs.Instance.SetInt("OptionVOICE" , VOICE);
    }
    public bool GetOptionVOICE(){
        bool flag = false;
        if (VOICE == 1) {
            flag = true;
        }
        return flag;
    }
    public bool LoadOptionVOICE(){
        
        
        // A missing key gives 1, so voice is on by default.
        VOICE = GoeCryptPlayerPrefs.Instance.GetInt("OptionVOICE", 1);
        bool flag = false;
        if (VOICE == 1) {
            flag = true;
        }
        return flag;
    }
    
    //VOICEVOL-------------------------------------------------------               
    public void SetOptionVOICEVOL(int _vol){
        VOICEVOL = _vol;
        GoeCryptPlayerPrefs.Instance.SetInt("OptionVOICEVOL" , VOICEVOL);

    }
    public int GetOptionVOICEVOL(){
        return VOICEVOL;
    }
    public int LoadOptionVOICEVOL(){
        
        
        VOICEVOL = GoeCryptPlayerPrefs.Instance.GetInt("OptionVOICEVOL", 100);
        return VOICEVOL;
    }
    
    //RSS-------------------------------------------------------               
    public void SetOptionRSS(bool _rss){
        if (_rss) {
            RSS = 1;
        }else{
            RSS = 0;
        }
        GoeCryptPlayerPrefs.Instance.SetInt("OptionRSS" , RSS);
    }
    public bool GetOptionRSS(){
        bool flag = false;
        if (RSS == 1) {
            flag = true;
        }
        return flag;
    }
    public bool LoadOptionRSS(){
        // A missing key gives 1, so RSS is on by default.
        RSS = GoeCryptPlayerPrefs.Instance.GetInt("OptionRSS", 1);
        bool flag = false;
        if (RSS == 1) {
            flag = true;
        }
        return flag;
    }
    
    //FrameRate-------------------------------------------------------               
    public void SetOptionFrameRateSystem(bool systemHiFrameRate){
        System60FPS = (systemHiFrameRate==true)?1:0;
        
        // Only stores the flag; the frame rate changes when ReflectionOptionFrameRate is called
        // next.
        GoeCryptPlayerPrefs.Instance.SetInt("System60FPS" , System60FPS);
    }
    public void SetOptionFrameRateBattle(bool battleHiFrameRate){
        Battle60FPS = (battleHiFrameRate==true)?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("Battle60FPS" , Battle60FPS);
    }
    public void LoadOptionFrameRate(){
        // Defaults 0 and 1, the same values Awake sets, so a new install gets 30 fps outside
        // battle and 60 in battle.
        System60FPS = GoeCryptPlayerPrefs.Instance.GetInt("System60FPS", 0);
        Battle60FPS = GoeCryptPlayerPrefs.Instance.GetInt("Battle60FPS", 1);
    }
    
    //ScreenRotation-------------------------------------------------------               
    public void SetOptionScreenRotation(NorvaLix.ScreenRotationType type){
        ScreenRotationType = type;
        GoeCryptPlayerPrefs.Instance.SetInt("OptionScreenRotation" , (int)type);
    }
    public NorvaLix.ScreenRotationType GetOptionScreenRotation(){
        return ScreenRotationType ;
    }
    
    public NorvaLix.ScreenRotationType LoadOptionScreenRotation(){
        // The stored int is cast straight back to the enum, with 0 for a missing key. The result
        // is only kept here and is not applied.
        ScreenRotationType = (NorvaLix.ScreenRotationType)GoeCryptPlayerPrefs.Instance.GetInt("OptionScreenRotation", 0);
        return ScreenRotationType;
    }
    
    //Laungage-------------------------------------------------------               
    public void SetOptionLaungage(NorvaLix.LanguageType type , int slot){
        // slot must be 0 to 2. The whole three-entry array is rewritten, so other slots keep their
        // values, and Flash is called after the write.
        LanguageType[slot] = type;
        int[] LanguageTypeIntArray = new int[3];
        for (int index=0; index<3; index++) {
            LanguageTypeIntArray[index] = (int)LanguageType[index];
        }
        GoeCryptPlayerPrefs.Instance.SetIntArray("OptionLaungage" , LanguageTypeIntArray);
        GoeCryptPlayerPrefs.Instance.Flash();
    }
    public void SetOptionLaungage(NorvaLix.LanguageType type){
        int slot = 0;
        // Uses the selected slot, or LastSlot when none is selected; for example SelectSlot -1
        // with LastSlot 2 writes slot 2.
        if (GoeUserStatusManager.Instance.SelectSlot!=-1) {
            slot = GoeUserStatusManager.Instance.SelectSlot;
        }else{
            slot = LastSlot;
        }

        LanguageType[slot] = type;
        int[] LanguageTypeIntArray = new int[3];
        for (int index=0; index<3; index++) {
            LanguageTypeIntArray[index] = (int)LanguageType[index];
        }
        GoeCryptPlayerPrefs.Instance.SetIntArray("OptionLaungage" , LanguageTypeIntArray);
        GoeCryptPlayerPrefs.Instance.Flash();
    }

    public NorvaLix.LanguageType GetOptionLaungage(int slot){
        // Does no slot lookup; the caller must pass 0 to 2.
        return LanguageType[slot] ;
    }
    public NorvaLix.LanguageType GetOptionLaungage(){
        if (GoeUserStatusManager.Instance.SelectSlot!=-1) {
            return LanguageType[GoeUserStatusManager.Instance.SelectSlot] ;
        }else{
            return LanguageType[LastSlot] ;
        }
        
    }  
    public NorvaLix.LanguageType LoadOptionLaungage(){
        int[] LanguageTypeIntArray;
        // Requested as three entries with 1 as the fallback. The loop copies as many entries as
        // are returned, so a shorter array leaves the remaining slots with their earlier values.
        LanguageTypeIntArray = GoeCryptPlayerPrefs.Instance.GetIntArray("OptionLaungage", 1, 3);
        for (int i = 0; i <  LanguageTypeIntArray.Length; i++) {
            LanguageType[i] = (NorvaLix.LanguageType)LanguageTypeIntArray[i];
        }
        
        //slotが-1となっている所を暫定対応
        //SceneManager.ChangeScene(SCENE_LIST.LOGIN) で選択情報をクリアする処理が入ったため、-1になってしまう
        if (GoeUserStatusManager.Instance.SelectSlot!=-1) {
            return LanguageType[GoeUserStatusManager.Instance.SelectSlot] ;
        }else{
            return LanguageType[LastSlot] ;
        }
    }
    public void SetLastSlot(int _slot){
        LastSlot = _slot;
        // Uses plain PlayerPrefs and an explicit Save, so the slot is written at once.
        PlayerPrefs.SetInt ("LastSlot", LastSlot);
        
        PlayerPrefs.Save ();
    }	
    
    //ユニオンアイテム通知-------------------------------------------------------               
    public void SetOptionNoticeUnionItem(bool flg){
        
        //ONになったらリセット
        if(noticeUnionItem == 0 && flg)GoeUserStatusManager.Instance.SetItemsCreatedAppealPopupDisplayTime(0);
        
        
        // The reset check above reads the old value, so it must run before this line overwrites
        // it; only an off-to-on change resets the popup time.
        noticeUnionItem = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("OptionNoticeUnionItem" , noticeUnionItem);
    }
    public bool GetOptionNoticeUnionItem(){
        return noticeUnionItem==1?true:false;
    }  
    private void LoadOptionNoticeUnionItem(){
        // A missing key gives 1, so this notice is on by default.
        noticeUnionItem = GoeCryptPlayerPrefs.Instance.GetInt("OptionNoticeUnionItem" , 1);
    }
    //----------------------------------------------------------------
    //通知-------------------------------------------------------               
    private void LoadLoginBonusSettings(){
        
        // Defaults: premium ticket and supporter on, challenge ticket and strength stone off.
        noticeLoginBonusPremiumTicket = GoeCryptPlayerPrefs.Instance.GetInt("LoginBonusPremiumTicket" , 1);
        noticeLoginBonusChallengeTicket = GoeCryptPlayerPrefs.Instance.GetInt("LoginBonusChallengeTicket" , 0);
        noticeLoginBonusStrengthStone = GoeCryptPlayerPrefs.Instance.GetInt("LoginBonusStrengthStone" , 0);
        noticeLoginBonusSupporter = GoeCryptPlayerPrefs.Instance.GetInt("LoginBonusSupporter" , 1);
        
    }
    private void LoadEventStageSettings(){
        // Defaults: the first three event notices off, ice land, purple flame and guerrilla boss
        // on.
        noticeTreasureBoxAttack = GoeCryptPlayerPrefs.Instance.GetInt("noticeTreasureBoxAttack" , 0);
        noticeNightMareHalloween = GoeCryptPlayerPrefs.Instance.GetInt("noticeNightMareHalloween" , 0);
        noticeTreasureHouse = GoeCryptPlayerPrefs.Instance.GetInt("noticeTreasureHouse" , 0);
        noticeIceLand = GoeCryptPlayerPrefs.Instance.GetInt("noticeIceLand" , 1);
        noticePurpleFlame = GoeCryptPlayerPrefs.Instance.GetInt("noticePurpleFlame" , 1);
        noticeGuerrillaBoss = GoeCryptPlayerPrefs.Instance.GetInt("noticeGuerrillaBoss" , 1);
    }
    private void LoadOtherSettings(){
        // All three other notices default to on.
        noticeOtherSearchEnd = GoeCryptPlayerPrefs.Instance.GetInt("noticeOtherSearchEnd" , 1);
        noticeTreasureChallenge = GoeCryptPlayerPrefs.Instance.GetInt("noticeTreasureChallenge" , 1);
        noticeCPFull = GoeCryptPlayerPrefs.Instance.GetInt("noticeCPFull" , 1);
    }
    
    public void SetNoticeLoginBonusPremiumTicket(bool flg){
        noticeLoginBonusPremiumTicket = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("LoginBonusPremiumTicket" , noticeLoginBonusPremiumTicket);
        // Turning it off cancels every pending notification in login bonus category 0; turning it
        // on schedules nothing here.
        if(noticeLoginBonusPremiumTicket==0){
            //通知がOFFになったら通知は全て消す
            DeleateNotification(0);
        }
    }
    public void SetNoticeLoginBonusChallengeTicket(bool flg){
        noticeLoginBonusChallengeTicket = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("LoginBonusChallengeTicket" , noticeLoginBonusChallengeTicket);
        if(noticeLoginBonusChallengeTicket==0){
            //通知がOFFになったら通知は全て消す
            DeleateNotification(1);
        }
    }
    public void SetNoticeLoginBonusStrengthStone(bool flg){
        noticeLoginBonusStrengthStone = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("LoginBonusStrengthStone" , noticeLoginBonusStrengthStone);
        if(noticeLoginBonusStrengthStone==0){
            //通知がOFFになったら通知は全て消す
            DeleateNotification(2);
        }
    }
    public void SetNoticeLoginBonusSupporter(bool flg){
        noticeLoginBonusSupporter = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("LoginBonusSupporter" , noticeLoginBonusSupporter);
        if(noticeLoginBonusSupporter==0){
            //通知がOFFになったら通知は全て消す
            DeleateNotification(3);
        }
    }
    
    
    public bool GetNoticeLoginBonusPremiumTicket(){
        
        return noticeLoginBonusPremiumTicket==1?true:false;
    }
    public bool GetNoticeLoginBonusChallengeTicket(){
        return noticeLoginBonusChallengeTicket==1?true:false;
    }
    public bool GetNoticeLoginBonusStrengthStone(){
        return noticeLoginBonusStrengthStone==1?true:false;
    }
    public bool GetNoticeLoginBonusSupporter(){
        return noticeLoginBonusSupporter==1?true:false;
    }
    
    
    //イベントガチャ----------------------------------------------------
    //宝箱撃退作戦
    public void SetNoticeTreasureBoxAttack(bool flg){
        noticeTreasureBoxAttack = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeTreasureBoxAttack" , noticeTreasureBoxAttack);
        if(noticeTreasureBoxAttack==0){
            // Event stage categories follow the field order: 0 treasure box attack through 5
            // guerrilla boss.
            DeleateEventStageNotification(0);
        }
    }
    //魔界のハロウィン
    public void SetNoticeNightMareHalloween(bool flg){
        noticeNightMareHalloween = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeNightMareHalloween" , noticeNightMareHalloween);
        if(noticeNightMareHalloween==0){
            DeleateEventStageNotification(1);
        }
    }
    //トレジャーハウス
    public void SetNoticeTreasureHouse(bool flg){
        noticeTreasureHouse = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeTreasureHouse" , noticeTreasureHouse);
        if(noticeTreasureHouse==0){
            DeleateEventStageNotification(2);
        }
    }
    //穴だらけの氷上
    public void SetNoticeIceLand(bool flg){
        noticeIceLand = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeIceLand" , noticeIceLand);
        if(noticeIceLand==0){
            DeleateEventStageNotification(3);
        }
    }    
    //古の焰
    public void SetNoticePurpleFlame(bool flg){
        noticePurpleFlame = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticePurpleFlame" , noticePurpleFlame);
        if(noticePurpleFlame==0){
            DeleateEventStageNotification(4);
        }
    }   
     //ゲリラボス
    public void SetNoticeGuerrillaBoss(bool flg){
        noticeGuerrillaBoss = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeGuerrillaBoss" , noticeGuerrillaBoss);
        if(noticeGuerrillaBoss==0){
            DeleateEventStageNotification(5);
        }
    }   
    
    public bool GetnoticeTreasureBoxAttack(){
        return noticeTreasureBoxAttack==1?true:false;
    }
    public bool GetnoticeNightMareHalloween(){
        return noticeNightMareHalloween==1?true:false;
    }
    public bool GetnoticeTreasureHouse(){
        return noticeTreasureHouse==1?true:false;
    }
    public bool GetnoticeIceLand(){
        return noticeIceLand==1?true:false;
    }
    public bool GetnoticePurpleFlame(){
        return noticePurpleFlame==1?true:false;
    }
    public bool GetnoticeGuerrillaBoss(){
        return noticeGuerrillaBoss==1?true:false;
    }
    //その他----------------------------------------------------
    //クエスト探索終了
    public void SetNoticeOtherSearchEnd(bool flg){
        noticeOtherSearchEnd = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeOtherSearchEnd" , noticeOtherSearchEnd);
        if(noticeOtherSearchEnd==0){
            // Other categories: 0 search end, 1 treasure challenge, 2 CP full.
            DeleateOtherNotification(0);
        }
    }    
    public bool GetNoticeOtherSearchEnd(){
        return noticeOtherSearchEnd==1?true:false;
    }
    //トレジャー挑戦開始
    public void SetNoticeTreasureChallenge(bool flg){
        noticeTreasureChallenge = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeTreasureChallenge" , noticeTreasureChallenge);
        if(noticeTreasureChallenge==0){
            DeleateOtherNotification(1);
        }
    }    
    public bool GetNoticeTreasureChallenge(){
        return noticeTreasureChallenge==1?true:false;
    }
    //ＣＰ満杯
    public void SetNoticeCPFull(bool flg){
        noticeCPFull = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("noticeCPFull" , noticeCPFull);
        if(noticeCPFull==0){
            DeleateOtherNotification(2);
        }
    }    
    public bool GetNoticeCPFull(){
        return noticeCPFull==1?true:false;
    }
    
    /// <summary>
    /// Cancels each stored ID, and each entry must be a string because of the cast. The list is
    /// then cleared even when it was null or empty, so no cancelled IDs are kept.
    /// </summary>
    private void DeleateNotification(int type){
        
        ArrayList loginbonusId = GoeUserStatusManager.Instance.GetLoginBonusNotificationID(type);
        if(loginbonusId!=null && loginbonusId.Count > 0){
            for (int i = 0; i < loginbonusId.Count; i++) {
                GoeNotificationManager.CancelLocalNotification((string)loginbonusId[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearLoginBonusNotificationID(type);
    }
    private void DeleateEventStageNotification(int type){
        
        // Same cancel-then-clear steps as DeleateNotification, for the event stage lists.
        ArrayList eventStageId = GoeUserStatusManager.Instance.GetEventStageNotificationID(type);
        if(eventStageId!=null && eventStageId.Count > 0){
            for (int i = 0; i < eventStageId.Count; i++) {
                GoeNotificationManager.CancelLocalNotification((string)eventStageId[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearEventStageNotificationID(type);
    }
    private void DeleateOtherNotification(int type){
        
        // Same cancel-then-clear steps as DeleateNotification, for the other-notification lists.
        ArrayList otherId = GoeUserStatusManager.Instance.GetOtherNotificationID(type);
        if(otherId!=null && otherId.Count > 0){
            for (int i = 0; i < otherId.Count; i++) {
                GoeNotificationManager.CancelLocalNotification((string)otherId[i]);
            }
        }
        GoeUserStatusManager.Instance.ClearOtherNotificationID(type);
    }
    
    //アイテム図鑑新規アイテムのお知らせ
    private void LoadItemMasterNotice(){
        // A missing key gives 1, so this notice is on by default.
        ItemMasterNotice = GoeCryptPlayerPrefs.Instance.GetInt("ItemMasterNotice" , 1);
    }
    public bool GetItemMasterNotice(){
        return ItemMasterNotice==1?true:false;
    }
    public void SetItemMasterNotice(bool flg){
        ItemMasterNotice = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("ItemMasterNotice" , ItemMasterNotice);
    }
        
    //討伐報酬の経験値付与確認
    private void LoadExpGrantConfirmation(){
        // A missing key gives 1, so confirmation is on by default.
        ExpGrantConfirmation = GoeCryptPlayerPrefs.Instance.GetInt("ExpGrantConfirmation" , 1);
    }
    public bool GetExpGrantConfirmation(){
        return ExpGrantConfirmation==1?true:false;
    }
    public void SetExpGrantConfirmation(bool flg){
        ExpGrantConfirmation = flg==true?1:0;
        GoeCryptPlayerPrefs.Instance.SetInt("ExpGrantConfirmation" , ExpGrantConfirmation);
    }
    
    public bool IsShownTotalDamageGUI() {
        // Always false, whatever the stored options are.
        return false;
    }
    
    /// <summary>
    /// slot must be 0 to 2. The whole array is copied and saved under one key, followed by a Flash.
    /// </summary>
    private void SetTargetItemId(int id, int slot){
        targetItemId[slot] = id;
        int[] tmpIds = new int[COMMON_SLOT_MAX];
        for (int index=0; index<COMMON_SLOT_MAX; ++index) {
            tmpIds[index] = targetItemId[index];
        }
        GoeCryptPlayerPrefs.Instance.SetIntArray("TargetItemId" , tmpIds);
        GoeCryptPlayerPrefs.Instance.Flash();
    }

    private void SetTargetMixedRecipeId(int id, int slot){
        // slot must be 0 to 2; this works the same way as SetTargetItemId, under its own key.
        targetMixedRecipeId[slot] = id;

        int[] mixedRecipeIds = new int[COMMON_SLOT_MAX];
        for (int index=0; index<COMMON_SLOT_MAX; ++index) 
        {
            mixedRecipeIds[index] = targetMixedRecipeId[index];
        }
        GoeCryptPlayerPrefs.Instance.SetIntArray("TargetMixedRecipeId" , mixedRecipeIds);
        GoeCryptPlayerPrefs.Instance.Flash();
    }

    private void SetTargetItemId(int id){
        int slot = 0;
        // Resolves the slot the same way as the language setter: the selected slot, or LastSlot
        // when SelectSlot is -1.
        if (GoeUserStatusManager.Instance.SelectSlot != -1) 
        {
            slot = GoeUserStatusManager.Instance.SelectSlot;
        }
        else
        {
            slot = LastSlot;
        }
        SetTargetItemId(id, slot);
    }

    private void SetTargetMixedRecipeId(int id){
        int slot = 0;
        if (GoeUserStatusManager.Instance.SelectSlot != -1) 
        {
            slot = GoeUserStatusManager.Instance.SelectSlot;
        }
        else
        {
            slot = LastSlot;
        }
        SetTargetMixedRecipeId(id, slot);
    }

    /// <summary>
    /// Two separate writes, each with its own Flash, so the item ID is saved before the recipe ID.
    /// </summary>
    public void SetTargetItemAndMixedRecipeId(int itemId , int mixedRecipeId, int slot){
        SetTargetItemId(itemId, slot);
        SetTargetMixedRecipeId(mixedRecipeId, slot);
    }

    public void SetTargetItemAndMixedRecipeId(int itemId, int mixedRecipeId){
        SetTargetItemId(itemId);
        SetTargetMixedRecipeId(mixedRecipeId);
    }

    public void LoadTargetItemAndMixedRecipeId(){
        int[] targetItemIdIntArray,mixedRecipeIdIntArray;

        // Both arrays are requested as COMMON_SLOT_MAX entries with 0 as the fallback; the loops
        // copy as many entries as are returned.
        targetItemIdIntArray = GoeCryptPlayerPrefs.Instance.GetIntArray("TargetItemId", 0, COMMON_SLOT_MAX);
        for (int i = 0; i <  targetItemIdIntArray.Length; i++) 
        {
            targetItemId[i] = targetItemIdIntArray[i];
        }

        mixedRecipeIdIntArray = GoeCryptPlayerPrefs.Instance.GetIntArray("TargetMixedRecipeId" , 0 , COMMON_SLOT_MAX);
        for (int i = 0; i <  mixedRecipeIdIntArray.Length; i++) 
        {
            targetMixedRecipeId[i] = mixedRecipeIdIntArray[i];
        }
    }

    public int GetTargetItemId(){
        int slot = 0;
        // Uses the same slot lookup as the setters, so a value read here matches the slot the last
        // no-slot set call wrote.
        if (GoeUserStatusManager.Instance.SelectSlot != -1) 
        {
            slot = GoeUserStatusManager.Instance.SelectSlot;
        } 
        else 
        {
            slot = LastSlot;
        }
        return targetItemId[slot];
    }

    public int GetTargetMixedRecipeId(){
        int slot = 0;
        if (GoeUserStatusManager.Instance.SelectSlot != -1) 
        {
            slot = GoeUserStatusManager.Instance.SelectSlot;
        } 
        else 
        {
            slot = LastSlot;
        }
        return targetMixedRecipeId[slot];
    }

    #endregion

}
