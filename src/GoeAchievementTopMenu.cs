/*
 * Builds the achievement-type menu with one row per type from AchievementIndexList, each wired to
 * call TapTopMenuListContents back by name. It shows a row's New sprite when ListBase.NewList
 * holds a non-empty list for that type. Init must run before UpdateTopCategoryNew, because that
 * method reads the rows Init stores.
 */
using UnityEngine;
using System.Collections;

public class GoeAchievementTopMenu : MonoBehaviour {

    //ダブルテンプレートリスト。
    public UIDraggablePanel MainPanel;
    public GameObject       ContentPrefab;
    public GameObject       ListRoot;
    public GoeAchievementListBase ListBase;

    public float            intervalHeight;

    private Hashtable TopMenuList = new Hashtable();
    /// <summary>
    /// Sets the order of rows by type number. The loops start at 1, so the 0 entry never gets a
    /// row.
    /// </summary>
    private int[] AchievementIndexList = new int[]{ 0,1,2,3,10,4,5,6,7,9,8,11,50,51 };

    public void Init(){
        TopMenuList.Clear();
        for(int i=1;i<14;i++){
            GameObject _pref = Instantiate(ContentPrefab);
            if(_pref != null) {
                GoeAchievementTopObject _obj = _pref.GetComponent<GoeAchievementTopObject>();
                _obj.SetAchievemeneType(AchievementIndexList[i], MainPanel, this.gameObject,"TapTopMenuListContents");
                TopMenuList[AchievementIndexList[i]] = _obj;
                _pref.transform.parent = ListRoot.transform;
                // Rows stack downward from y = 140. With intervalHeight 100, the third row (i = 3)
                // sits at y = -60.
                _pref.transform.localPosition = new Vector3(0, 140 +(-intervalHeight *(i-1)),0);
                _pref.transform.localRotation = Quaternion.identity;
                _pref.transform.localScale = Vector3.one;
            }
        }
        UpdateTopCategoryNew();
    }

    public void UpdateTopCategoryNew(){
        for(int i=1;i<14;i++){
            GoeAchievementTopObject _obj = (GoeAchievementTopObject)TopMenuList[AchievementIndexList[i]];
            // A missing entry, a null list or an empty list all hide the marker.
            if(!ListBase.NewList.ContainsKey(AchievementIndexList[i])){
                _obj.New.enabled = false;
                continue;
            }
            ArrayList _list = (ArrayList)ListBase.NewList[AchievementIndexList[i]];
            if(_list == null || _list.Count <=0){
                _obj.New.enabled = false;
            }else{
                _obj.New.enabled = true;
            }
        }
    }

    public void TapTopMenuListContents(int type)
    {
        ListBase.TapTopMenuListContentsButton(type);
    }
}
