/*
 * Runs an NPC collection list screen: Init loads the list from CollectionNpcSrc, builds the frame
 * and shows the count, and ProcessStart slides the frame in or restores an open preview. Picking
 * an entry goes through EnablePreview to StartPreview, which hides the list and shows the preview.
 * The chosen item and progress are stored on CollectionNpcSrc so a later ProcessStart can reopen
 * that preview without a fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenCollectionNpcListControl : GoeCollectionListControl 
{
    public GoeCollectionNpc srcCollectionNpc;
    public GameObject listRoot;
    public TweenPosition tweenFrame;

    public float tweenFrameTrueTime;
    public float tweenFrameFalseTime;
    
    public GoeCollectionNpc         CollectionNpcSrc;
    public UILabel                  labelNpcCount;
    
    public GameObject               objectNpcPreview;

    public UIAnchor anchorPreviewBackButton;

    public override void Init()
    {
        itemList = CollectionNpcSrc.GetNpcList();


        CreateFrame( false );

        SetNpcCountLabel();

        anchorPreviewBackButton.uiCamera = Camera.main;
    }

    public override void ProcessStart()
    {
        base.ProcessStart();
        // The slide-in plays only on the first start, because InitMove is then set. Later starts
        // snap the frame to the tween's end and disable the tween.
        if(CollectionNpcSrc.InitMove == false)
        {
            tweenFrame.duration = tweenFrameTrueTime;
            tweenFrame.Play( true );
            tweenFrame.Reset();
            CollectionNpcSrc.InitMove = true;
        }
        else
        {
            tweenFrame.gameObject.transform.localPosition = tweenFrame.to;
            tweenFrame.enabled = false;
        }
        
        // CNP_LIST means no preview was open. Any other progress reopens the stored item with
        // layoutChange true.
        if(CollectionNpcSrc.NowProgress == GoeCollectionNpc.COLLECTION_NPC_PROGRESS.CNP_LIST)
        {
            objectNpcPreview.SetActiveRecursively( false );
        }
        else
        {
            StartPreview( CollectionNpcSrc.NowItemInventoryInfo, true );
        }
    }
    /// <summary>
    /// Clearing ObjectSkillPreview after destroying it makes a repeated call do nothing.
    /// </summary>
    void EndLayout()
    {
        BriterenCollectionNpcPreview prev = objectNpcPreview.GetComponent<BriterenCollectionNpcPreview>();
        
        if(prev != null)
        {
            if(prev.ObjectSkillPreview != null)
            {
                NorvaLixManager.Instance.DestroyBattle( true );
                Object.Destroy( prev.ObjectSkillPreview );
                prev.ObjectSkillPreview = null;
            }
        }
    }

    public override void ProcessEnd()
    {
        tweenFrame.duration = tweenFrameFalseTime;
        // Playing in reverse with its own duration slides the frame back out.
        tweenFrame.Play( false );
        tweenFrame.Reset();
    }

    public void SetNpcCountLabel()
    {
        // For example, 12 owned of 50 shows "12/50".
        labelNpcCount.text = CollectionNpcSrc.GetNpcCount().ToString() + "/" + CollectionNpcSrc.GetMaxNpcCount().ToString();
    }

    public void EnablePreview( GoeInventoryInfo inventoryInfo)
    {
        if(srcCollectionNpc.IsPlayPerform() == true)
        {
            return;
        }
        
        StartPreview( inventoryInfo, false );
    }
    void StartPreview( GoeInventoryInfo inventoryInfo, bool layoutChange )
    {       
        // False is a user choice, so it fades and records state. True restores state that is
        // already stored.
        if(layoutChange == false)
        {
            StartCoroutine( FadePreviewStart( inventoryInfo ) );
            
            // StartCoroutine runs the coroutine until its first yield, so the list is already
            // hidden and the blackout begun when state is saved here.
            CollectionNpcSrc.NowItemInventoryInfo = inventoryInfo;
            CollectionNpcSrc.NowProgress = GoeCollectionNpc.COLLECTION_NPC_PROGRESS.CNP_NPC_PREVIEW;
        }
        else
        {
            srcCollectionNpc.HideBackButton();
            listRoot.SetActiveRecursively( false );
            IsStop = true;
            objectNpcPreview.SetActiveRecursively( true );
            objectNpcPreview.SendMessage( "SettingNpcPreview", inventoryInfo );
        }
    }
    
    IEnumerator FadePreviewStart( GoeInventoryInfo inventoryInfo )
    {
        srcCollectionNpc.HideBackButton();
        listRoot.SetActiveRecursively( false );
        IsStop = true;

        GoeFadeSingleton.Instance.BlackOut( GoeDynamicStatusManager.Instance.FadeTime );
        // Waiting the full fade time lets the preview swap in while the screen is black.
        yield return new WaitForSeconds( GoeDynamicStatusManager.Instance.FadeTime );

        objectNpcPreview.SetActiveRecursively( true );
        objectNpcPreview.SendMessage( "SettingNpcPreview", inventoryInfo );

        GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
    }
}
