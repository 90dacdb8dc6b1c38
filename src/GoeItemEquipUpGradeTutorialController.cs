/*
 * Drives the equip screen's step-by-step tutorial. CheckTutorials starts it at step 0 when the
 * saved EquipChange flag is 0, and SetTutorialsStep moves it on; each of these calls
 * UpdateTutorials, which redraws from the per-step tables in the base class. GUIType selects the
 * entry for the current screen aspect and is refreshed on rotation. The class also shows one-off
 * help popups for pet change and pet upgrade, and marks each one as seen and saves it when it is
 * closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 装備画面のチュートリアル

public class GoeItemEquipUpGradeTutorialController : GoeItemEquipUpGradeTutorialControllerParamater {

    void Awake()
    {

        // GUIType must end up 0 or 1, because it indexes the two-entry inner arrays of ArrowType
        // and ArrowPos.
        GUIType = (int)GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {

            GUIType = (int)GoeSceneManager.SCREEN_ACPECT.VERTICAL;
        }
        MessageMask.SetActive(false);

    }

    // 縦か横かを変更したときにGUITypeを取得する
    public void ChangeScreenRotation()
    {
        GUIType = (int)GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {

            GUIType = (int)GoeSceneManager.SCREEN_ACPECT.VERTICAL;
        }

        // The redraw runs only while a tutorial is active. Setting isChangeRotation first makes
        // UpdateTutorials move the arrow without reopening the message box.
        if (isTutorial)
        {

            isChangeRotation = true;
            UpdateTutorials();
        }
    }



    // Tutorialのチェックをする

    public void CheckTutorials()
    {
        // 0 means the equip tutorial was never completed, so it restarts from the first step. Any
        // other value removes the overlay and restores every button.
        if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.EquipChange) == 0)
        {
            TutorialsStep = 0;
            UpdateTutorials();
        }
        else
        {
            // チュートリアルが終了している場合
            isTutorial = false;
            EraseTutorials();
        }

    }

    //ペットチェンジのチュートリアルを表示する
    public void DrawPetTutorial()
    {

        // The popup appears only when the main tutorial is finished (1), the Supporter flag is
        // still 0 and at least one pet is listed.
        if ((GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1) && (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.Supporter) == 0) && EquipScene.PetChange.GetItemDataListCount() > 0)
        {
            CallBack.TutorialCallBack CallBack = new CallBack.TutorialCallBack(CloseTutorial);
            GoePopUpManager.Instance.DrawHelp((int)GoePopUp.HELP_CONTENTS.PET_CHANGE, CallBack);

        }
    }

    private void CloseTutorial()
    {
        // Setting Supporter makes DrawPetTutorial's check fail from now on; the whole tutorial
        // list is then saved over the network.
        GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.Supporter);
        CallBack.NetWorkCallBack FinSaveTutorial = new CallBack.NetWorkCallBack(FinSaveUserTutorial2);
        GalreBexVariable.Instance.SaveUserTutorial(FinSaveTutorial);
    }

    //ペットアップグレードのチュートリアルを表示する
    public void DrawPetUpGradeTutorial()
    {
        if ((GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1) && (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.SupporterUpGrade) == 0) && EquipScene.PetChange.GetItemDataListCount() > 0)
        {
            CallBack.TutorialCallBack CallBack = new CallBack.TutorialCallBack(ClosePetUpGradeTutorial);
            GoePopUpManager.Instance.DrawHelp((int)GoePopUp.HELP_CONTENTS.PET_UPGRADE, CallBack);
        }
    }

    private void ClosePetUpGradeTutorial()
    {
        GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.SupporterUpGrade);
        CallBack.NetWorkCallBack FinSaveTutorial = new CallBack.NetWorkCallBack(FinSaveUserTutorial2);
        GalreBexVariable.Instance.SaveUserTutorial(FinSaveTutorial);
    }

    //WebApiの戻り値
    private void FinSaveUserTutorial2(GalreBex.ErrorCode eCode)
    {
        if (eCode == GalreBex.ErrorCode.s_OK)
        {

        }
    }

    //Tutorialを更新する
    public void UpdateTutorials()
    {
        isTutorial = true;

        // ボタンの切り替え
        for (int i = 0; i < ButtonList.Length; i++)
        {
            ButtonList[i].enabled = false;
        }
        if (ColliderState[TutorialsStep] != -1)
        {
            ButtonList[ColliderState[TutorialsStep]].enabled = true;
        }

        // バツ印の切り替え
        for (int j = 0; j < CrossImage.Length; j++)
        {
            CrossImage[j].enabled = true;
        }
        if (CrossState[TutorialsStep] != -1)
        {
            CrossImage[CrossState[TutorialsStep]].enabled = false;
        }


        // アンカーの位置を変更して矢印の位置を変える
        if (TutorialsStep == (int)TUTORIAL_STEP.ChangePrincess)
        {
            TutorialsArrow.gameObject.transform.transform.parent = LeftAnchor.transform;
        }
        else
        {
            TutorialsArrow.gameObject.transform.transform.parent = ArrowAnchor.transform;
        }
        TutorialsArrow.SetArrow(ArrowType[TutorialsStep][GUIType], ArrowPos[TutorialsStep][GUIType]);

        // 切り替わったときにメッセージの更新を行わない
        if (!isChangeRotation)
        {
            //メッセージBOXを更新する
            if (TutorialsStep == (int)TUTORIAL_STEP.AccseButton ||
                TutorialsStep == (int)TUTORIAL_STEP.ChangePrincess ||
                TutorialsStep == (int)TUTORIAL_STEP.Finish)
            {

                UpdateMessage();
            }
        }
        isChangeRotation = false;
    }

    /// <summary>
    /// Sets the title and body for the three message steps, then plays the tween forward. Any other
    /// step would keep the last text shown.
    /// </summary>
    private void UpdateMessage()
    {


        EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MESSAGE);
        GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);

        if (TutorialsStep == (int)TUTORIAL_STEP.AccseButton)
        {
            Title.text = GoeDataTableManager.Instance.GetText(2002146);
            Text.text = GoeDataTableManager.Instance.GetText(2002147);
        }
        else if (TutorialsStep == (int)TUTORIAL_STEP.ChangePrincess)
        {            
            Title.text = GoeDataTableManager.Instance.GetText(2002148);
           Text.text = GoeDataTableManager.Instance.GetText(2002149);
        }
        else if (TutorialsStep == (int)TUTORIAL_STEP.Finish)
        {            
            Title.text = GoeDataTableManager.Instance.GetText(2002150);
           Text.text = GoeDataTableManager.Instance.GetText(2002151);
        }

        tPosition.Play(true);

    }

    private void TapOKButton()
    {
        //連続押し対策
        if (tPosition.enabled)
            return;

        GoeMaskManager.Instance.CloseMask(ma, 0.2f);

        tPosition.Play(false);
        // At Finish, the tutorial also sets the global CheckTutorials flag and leaves through the
        // top back button.
        if (TutorialsStep == (int)TUTORIAL_STEP.Finish)
        {
            //決定ボタンを押したときにユーザーのステータスを確認する
            GoeDynamicStatusManager.Instance.CheckTutorials = true;
            EquipScene.TapTopBackButton();
        }
        StartCoroutine(WaitCloseMessage());
    }

    /// <summary>
    /// Hides the MESSAGE panel 0.32 seconds after the tap rather than at once, which leaves the
    /// reverse tween time to play.
    /// </summary>
    IEnumerator WaitCloseMessage()
    {
        yield return new WaitForSeconds(0.32f);
        EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.MESSAGE);
    }


    //Tutorialを消去する
    public void EraseTutorials()
    {
        // Reverses what UpdateTutorials set up, then refreshes the status view.
        isTutorial = false;
        // アローを非表示にする
        TutorialsArrow.DisabledArrow();

        // ボタンの非表示
        for (int i = 0; i < ButtonList.Length; i++)
        {
            ButtonList[i].enabled = true;
        }

        // バツ印の非表示
        for (int j = 0; j < CrossImage.Length; j++)
        {
            CrossImage[j].enabled = false;
        }

        EquipScene.Status.UpdateStatusScene();

    }



    public int GetTutorialsStep()
    {
        return TutorialsStep;
    }


    /// <summary>
    /// step must be a TUTORIAL_STEP value from 0 to 10, because it indexes every per-step table.
    /// </summary>
    public void SetTutorialsStep(int step)
    {
        TutorialsStep = step;
        UpdateTutorials();
    }

    //Tutorialかどうかを取得する
    public bool GetisTutorial()
    {
        return isTutorial;
    }
}
