/*
 * Runs an add-friend screen with three modes: ID search, Facebook/Twitter invite, and a top state
 * from which back leaves the scene. Taps slide the list tween and switch which panels are enabled,
 * while popups (ID result, SNS check, per-type results) open over a mask. SceneMove blocks the
 * hardware back key during transitions. Each back-key action clears it again 0.3s later through
 * WaitTapBackButton, or leaves it set while the scene is removed.
 */
using UnityEngine;
using System.Collections;

public class BriterenAddFriend : BriterenSceneBase
{
    public TweenPosition	ListTween;
    public TweenPosition	SNSCheckTween;
    public TweenPosition	IDResultTween;
    public TweenPosition	ResultFriendTween;
	
    public UISprite 		MaskImage;
    public BoxCollider		MaskCollider;
	
    public UIPanel			IDSearchPanel;
    public UIPanel			InvitePanel;
    public UIPanel			InviteListPanel;
	
    public UILabel			ResultFriendLabel;
    public UILabel			ResultTitleLabel;
    public UILabel			ResultLabel;
	
    public Transform		ListTransform;
    public UIPanel			ListPanel;
	
    public GoeIDSearch			IDSearch;
    public GoePopupAddFriend	AddFriend;
    public BriterenInviteList		InviteList;
    public GoePopupAddFriend	PopupAddFriend;
    public GoeBackButton		BackButton;
    public GoePopupSNS			PopupSNS;
    public GoeMaskAnimation ma;
	
    public bool isTwitter = false;
    private bool isIDPopUp = false;
    private bool isSNSPopUp = false;
    private bool isResultPopUp = false;
    /// <summary>
    /// Result category shown in the result popup; it runs from 1 to 3 and is reset to 1 by
    /// CloseSNSCheckPopUp.
    /// </summary>
    private int  NextResultType = 0;
	
    private enum SCENE_TYPE
    {
        TOP,
        IDSEARCH,
        INVITE,
    }
    private SCENE_TYPE      SceneType = SCENE_TYPE.IDSEARCH;
	
    public GameObject       FriendStatusPrefab;
    private GameObject FriendStatus;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static back-key event from calling
    /// a disabled instance.
    /// </summary>
    void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

    public override void SceneInit () 
    {
        // Back input stays blocked until StartDrawScene finishes the fade-in.
        SceneMove = true;
        UpdateMask(false);
		
        BackButton.SetTitleLabel(2014007);
        IDSearch.SetIDSearch();

        SceneType = SCENE_TYPE.IDSEARCH;
        IDSearchPanel.enabled = true;
        InvitePanel.enabled = false;
        InviteListPanel.enabled = false;

        StartCoroutine(StartDrawScene());
    }
	
	public override void SceneRelease() 
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}

    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        if (FriendStatus != null)
        {
            GoeFrinedStatus fs = FriendStatus.GetComponent<GoeFrinedStatus>();
            fs.ChangeScreenRotation(screenAspect);
        }
    }

    /// <summary>
    /// Clears SceneMove only after waiting the full fade time, so the back key is ignored while the
    /// screen fades in.
    /// </summary>
    public System.Collections.IEnumerator StartDrawScene()
    {
        DrawAddScene();
        yield return new WaitForSeconds(0.01f);

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

        SceneMove = false;
    }

    public void TapIDButton()
    {
        IDSearch.SetIDSearch();

        SceneType = SCENE_TYPE.IDSEARCH;

        MoveScene(true);
        BackButton.StartChangeEffect(2014007);

        IDSearchPanel.enabled = true;
        InvitePanel.enabled = false;
        InviteListPanel.enabled = false;
    }

    public void TapFacebookButton()
    {
        // SceneType becomes INVITE in both branches, so a back press while the SNS check popup is
        // open is routed through the INVITE case, which checks isSNSPopUp first.
        SceneType = SCENE_TYPE.INVITE;
        isTwitter = false;
        // A non-empty Facebook name opens the invite list; an empty one shows the SNS check popup
        // under the mask instead.
        if (GoeUserStatusManager.Instance.GetMyFaceBookName().CompareTo(string.Empty) != 0)
        {
            IDSearchPanel.enabled = false;
            InvitePanel.enabled = true;
            InviteListPanel.enabled = true;

            InviteList.CreateinviteList(isTwitter);

            MoveScene(true);
            BackButton.StartChangeEffect(2014016);
        }
        else
        {
            isSNSPopUp = true;
            PopupSNS.UpdateSNSPopUp();

            SNSCheckTween.Play(true);
            UpdateMask(true);
        }
    }

    public void TapTwitterButton()
    {
        SceneType = SCENE_TYPE.INVITE;
        isTwitter = true;
        if (GoeUserStatusManager.Instance.GetMyTwitterScreenName().CompareTo(string.Empty) != 0)
        {
            IDSearchPanel.enabled = false;
            InvitePanel.enabled = true;
            InviteListPanel.enabled = true;

            InviteList.CreateinviteList(isTwitter);

            MoveScene(true);
            BackButton.StartChangeEffect(2014017);
        }
        else
        {
            isSNSPopUp = true;
            PopupSNS.UpdateSNSPopUp();

            SNSCheckTween.Play(true);
            UpdateMask(true);
        }
    }

    /// <summary>
    /// Builds the result popup for one result type. ResultList and the SNS friend list are paired
    /// by index, stopping at the shorter one, and names whose entry equals type are collected.
    /// </summary>
    private void UpdateFriendResultList(int type)
    {
        if (isTwitter)
        {
            ResultTitleLabel.text = GoeDataTableManager.Instance.GetText(2014036);
        }
        else
        {
            ResultTitleLabel.text = GoeDataTableManager.Instance.GetText(2014037);
        }

        ArrayList SNSFriendList = null;
        if (isTwitter)
        {
            SNSFriendList = GoeUserStatusManager.Instance.GetOtherTwitterScreenName();
        }
        else
        {
            SNSFriendList = GoeUserStatusManager.Instance.GetFaceBookFriendName();
        }

        ArrayList ResultList = GoeDynamicStatusManager.Instance.FriendResultList;
        int resultType = 0;

        string friendName = string.Empty;

        if (ResultList != null)
        {
            for (int i = 0; i < ResultList.Count; i++)
            {
                // Stops when the SNS friend list is shorter than ResultList.
                if (i >= SNSFriendList.Count)
                {
                    break;
                }
                if ((int)ResultList[i] == type)
                {
                    // Each matched name is wrapped in NGUI color tags and followed by a text
                    // suffix and a newline.
                    friendName += "[0a6eff]" + (string)SNSFriendList[i] + "[-]";

                    friendName += GoeDataTableManager.Instance.GetText(2014041);
                    friendName += "\n";

                    resultType++;
                }
            }

            // The text ID is offset by type, so type 2 reads text 2014039.
            ResultLabel.text = GoeDataTableManager.Instance.GetText(2014037 + type);
        }

        if (resultType != 0)
        {
            ResultFriendLabel.text = friendName;
            ResultFriendTween.Play(true);
        }
        else
        {
            // When nothing matched, this recurses to the next type, up to 3, then closes. Example:
            // ResultList [1,3] shows the first name for type 1. After OK, type 2 finds nothing and
            // falls through to type 3. A null ResultList steps through all three types and closes.
            NextResultType++;
            if (NextResultType <= 3)
            {
                UpdateFriendResultList(NextResultType);
            }
            else
            {
                EraseResultFriendTween();
            }
        }

        // Resets the list position and clip region on every call.
        ListTransform.localPosition = new Vector3(0, 0, -100);
        ListPanel.clipRange = new Vector4(0, 60, 500, 240);
    }

    public void MoveScene(bool _play)
    {
        ListTween.Play(_play);
    }

    public void DrawIDResultPopUp()
    {
        isIDPopUp = true;
        PopupAddFriend.SetFriendData();
        IDResultTween.Play(true);
        UpdateMask(true);
    }

    public void CloseIDResultPopUp()
    {
        // The back key was blocked by inputBackButtonEvent; it is released 0.3s later.
        Invoke("WaitTapBackButton", 0.3f);
        isIDPopUp = false;
        IDResultTween.Play(false);
        UpdateMask(false);
    }

    public void CloseSNSCheckPopUp()
    {
        Invoke("WaitTapBackButton", 0.3f);
        isSNSPopUp = false;
        // isResultPopUp is set before building the list, so EraseResultFriendTween can clear it
        // again if no type has entries.
        isResultPopUp = true;
        NextResultType = 1;
        UpdateFriendResultList(NextResultType);
        SNSCheckTween.Play(false);
    }

    public void UpdateMask(bool _state)
    {
        if (_state)
        {
            GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
        }
        else
        {
            GoeMaskManager.Instance.CloseMask(ma, 0.2f);
        }
    }

    public void TapOkButton()
    {
        Invoke("WaitTapBackButton", 0.3f);
        ResultFriendTween.Play(false);
        // For types below 3, the next type is built after a 0.3s delay. At type 3 the popup
        // sequence ends.
        if (NextResultType < 3)
        {
            NextResultType++;
            Invoke("WaitResultFriendTween", 0.3f);
        }
        else
        {
            EraseResultFriendTween();
        }
    }

    /// <summary>
    /// Ends the result sequence. Setting TOP means the next back press leaves the scene.
    /// </summary>
    private void EraseResultFriendTween()
    {
        isResultPopUp = false;
        SceneType = SCENE_TYPE.TOP;
        UpdateMask(false);
    }

    private void WaitResultFriendTween()
    {
        UpdateFriendResultList(NextResultType);
    }

    public void TapBackButton()
    {
        // TOP and IDSEARCH both fade out and remove the scene. INVITE slides the list back,
        // disables the invite list colliders and drops to TOP.
        switch (SceneType)
        {
            case SCENE_TYPE.TOP:
                StartCoroutine(ChangeScene());
                break;
            case SCENE_TYPE.IDSEARCH:
                StartCoroutine(ChangeScene());
                break;
            case SCENE_TYPE.INVITE:
                SceneType = SCENE_TYPE.TOP;

                MoveScene(false);
                BackButton.StartChangeEffect(2014035);
                InviteList.UpdateCollider(false);

                Invoke("WaitTapBackButton", 0.3f);
                break;
        }
    }

    private System.Collections.IEnumerator ChangeScene()
    {
        // SceneMove is never reset here, so input stays blocked until the scene is removed.
        SceneMove = true;

        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

        GoeSceneManager.Instance.RemoveScene();
    }

    public void DrawFriendStatus()
    {
        // Only one status view may exist. While it does, the back key and this method do nothing.
        if (FriendStatus != null)
        {
            return;
        }

        FriendStatus = Instantiate(FriendStatusPrefab);

        if (FriendStatus != null)
        {
            FriendStatus.transform.parent = transform;
            FriendStatus.transform.localScale = Vector3.one;
            GoeFrinedStatus fs = FriendStatus.GetComponent<GoeFrinedStatus>();
            // Hands over this transform and the name of EraseFriendStatus, which is the method
            // that destroys the view.
            fs.StartDrawFriendStatus(GoeDynamicStatusManager.Instance.SearchFriendCode, transform, "EraseFriendStatus", new Vector3(0, 0, -700));
        }
    }

    private void EraseFriendStatus()
    {
        DestroyObject(FriendStatus);
        // Nulling FriendStatus lets DrawFriendStatus create a new view and re-enables the back
        // key.
        FriendStatus = null;
    }

    private void inputBackButtonEvent()
    {
        // Guards run before SceneMove is set, so an ignored press leaves no block behind.
        if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		if (SceneMove)
		{
			return;
		}
		if (IDResultTween.enabled)
		{
			return;
		}
        if (FriendStatus != null)
        {
            return;
        }
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		SceneMove = true;

        switch (SceneType)
        {
            // Priority order: SNS check popup, then result popup, then message input, and finally
            // leaving the invite list.
            case SCENE_TYPE.INVITE:
                if (isSNSPopUp)
                {
                    CloseSNSCheckPopUp();
                }
                else if (isResultPopUp)
                {
                    TapOkButton();
                }
                else if (InviteList.DrawMessageInput)
                {
                    InviteList.TapCancelButton();
                    Invoke("WaitTapBackButton", 0.3f);
                }
                else
                {
                    TapBackButton();
                }
                break;
            case SCENE_TYPE.IDSEARCH:
                // isIDPopUp is set by DrawIDResultPopUp, so back closes that popup before leaving
                // the ID search.
                if (!isIDPopUp)
                {
                    TapBackButton();
                }
                else
                {
                    CloseIDResultPopUp();
                }
                break;
            case SCENE_TYPE.TOP:
                TapBackButton();
                break;
        }
    }
    /// <summary>
    /// Invoked by name from several methods, so renaming it breaks those delayed calls.
    /// </summary>
    private void WaitTapBackButton()
    {
        SceneMove = false;
    }
}
