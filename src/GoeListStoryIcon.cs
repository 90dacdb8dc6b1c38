/*
 * Represents one story icon in the list: SettingIconList fills its title from the stage table and
 * stores the story prefab name it opens, while press and release messages decide whether a real
 * tap happened. A release counts only when both the elapsed time and the pointer distance since
 * the press are under their thresholds; TapStoryIcon then records the selection and, unless a
 * transition, open story or fade blocks it, starts the story controller and plays a sound effect.
 */
using UnityEngine;

public class GoeListStoryIcon : MonoBehaviour {

    public string sePath;

    public float volume = 1.0f;
    public float pitch = 1.0f;

    public float tapApprovalTime;
    public float tapApprovalDistance;

    private Vector3 pressPosition;

    public UIButtonMessage TapTarget;		//Tapを受けてアイコンを大きくする

    private GoeStoryController storyControl;
    private GoeListStoryCollection ListStoryCollection;

    private float pressTime
    {
        get;
        set;
    }

    private string PrefabName = string.Empty;

    public UILabel labelTitle;

    public void SettingIconList(GoeCollectionObjectInfo objectInfo, GameObject parent, GoeStoryController _storyCntrol, GoeListStoryCollection _ListStoryCollection)
    {
        storyControl = _storyCntrol;
        ListStoryCollection = _ListStoryCollection;

        GoeTableData stageData = GoeDataTableManager.Instance.GetTableData("stagedatas");
        // dataObject holds the stage id, as stored by the list when it built the entries.
        int stageID = (int)objectInfo.dataObject;

        if(!stageData.ContainsId(stageID))
        {
            // For an unknown stage, the title, PrefabName and TapTarget are left unset.
            return;
        }

        PrefabName = string.Empty;
        int titleID = 0;

        // storyFlag false selects the before columns, true the after ones; if the table lacks
        // them, PrefabName stays empty and titleID stays 0.
        if(!objectInfo.storyFlag)
        {
            if(stageData.ContainsKey("story_before") && stageData.ContainsKey("story_before_title_id"))
            {
                PrefabName = stageData.GetStringFromId(stageID, "story_before");
                titleID = stageData.GetIntFromId(stageID, "story_before_title_id");
            }
        }
        else
        {
            if(stageData.ContainsKey("story_after") && stageData.ContainsKey("story_after_title_id"))
            {
                PrefabName = stageData.GetStringFromId(stageID, "story_after");
                titleID = stageData.GetIntFromId(stageID, "story_after_title_id");
            }
        }

        labelTitle.text = GoeDataTableManager.Instance.GetText(titleID);

        TapTarget.target = parent;
    }

    void TapStoryIcon()
    {
        // Written before the checks below, so the selection changes even when the tap is then
        // ignored.
        GoeDynamicStatusManager.Instance.SelectStory = PrefabName;

        if (ListStoryCollection.ListScene.WaitTween)
        {     //アイコンタップ時に一回でも押されると、そのシーン中は遷移しない
            return;
        }

        if (storyControl == null)
        {     //BGがなければ遷移しない
            return;
        }

        if (storyControl.BGCollider.enabled)
        {     //BGがストーリー表示中は画面タップで非表示
            return;
        }

        if (GoeFadeSingleton.Instance.isFade)
        {
            return;
        }

        storyControl.SceneInit();

        GoeSoundManager2.Instance.PlayAssetSe(sePath, volume, pitch);
    }

    void TapPress()
    {
        pressPosition = Input.mousePosition;
        pressTime = Time.time;
    }

    void TapRelease()
    {
        //時間と距離の両方の許容範囲内
        if (Time.time - pressTime < tapApprovalTime && Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance)
        {
            TapStoryIcon();
        }
    }
}
