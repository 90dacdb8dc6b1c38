/*
 * Helpers for the mix screens. The three Instantiate methods follow one pattern: on a null input
 * they return a null out value. Otherwise they clone the prefab, parent it with a reset local
 * pose, and fetch the wanted component. setDaiseikouResultItem hides or fills a result item from
 * the big-success data, depending on whether none, some or all of it is active.
 * CreateDialogParamSet rewires a dialog's OK button message to call a given function on a target.
 * It returns false at the first missing piece.
 */
using UnityEngine;
using DRABETRO.PXmlrpc;


public class GoeMixedUtil : MonoBehaviour
{
    /// <summary>
    /// 合成<ー＞選択アイテムのインスタンス化
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="parent_trans"></param>
    /// <param name="out_select_item"></param>
    public void InstantiateSelectItem(GameObject prefab, Transform parent_trans, out GoeMixedSelectItem out_select_item)
    {
        // The out value is set first so every early return leaves it null.
        out_select_item = null;

        if (prefab == null)
        {
            return;
        }

        //プレハブからインスタンスを作成
        GameObject create_game_object = GameObject.Instantiate(prefab);

        if (create_game_object == null)
        {
            return;
        }

        //選択アイテム用の座標に移動。
        create_game_object.transform.parent = parent_trans;
        create_game_object.transform.localPosition = Vector3.zero;
        create_game_object.transform.localRotation = Quaternion.identity;
        create_game_object.transform.localScale = Vector3.one;

        // GetComponent gives null if the prefab lacks GoeMixedSelectItem, even though the clone
        // still exists under the parent.
        out_select_item = create_game_object.GetComponent<GoeMixedSelectItem>();


    }

    /// <summary>
    /// 大成功エフェクトの設定
    /// </summary>
    /// <param name="union_data"></param>
    /// <param name="DaiseikouResultItem"></param>
    /// <param name="sub_param_textid">主文章の横に付く文章 (合成中は転生を付ける) </param>
    public void setDaiseikouResultItem(GoeMixedItemDataUnion union_data, GoeMixedSelectItem DaiseikouResultItem, int sub_param_textid, bool new_flag_force, bool isSlotPreView)
    {
        if (DaiseikouResultItem == null || union_data == null)
        {
            return;
        }

        GoeMixedDaiseikouDataList data_list = union_data.daiseikouDataList;

        if (data_list == null)
        {
            return;
        }


        // With no big success active, the whole result item is hidden.
        if (!data_list.isDaiseikouActive())
        {
            //全て非表示
            DaiseikouResultItem.setNone(true);
        }
        else
        {



            DaiseikouResultItem.setNone(false);

            //レアリティ等の表示を作成
            //生成アイテムを深生の結果で更新

            


            int result_mixed_item_id = data_list.getFirstTypeAndKoukaResultItem();
            
            // With only part of the big success active, the result id is shown alone.
            // new_flag_force picks the overload that also passes the new flag and isSlotPreView.
            if (!data_list.isDaiseikouDataAllActive())
            {
                if (!new_flag_force)
                {
                    DaiseikouResultItem.SetItemInfo(result_mixed_item_id);
                }
                else
                {
                    DaiseikouResultItem.SetItemInfo(result_mixed_item_id, true,isSlotPreView);
                }
            }
            else
            {
                ///// タイプ、効果が全て発動。







                int  daiseikou_text_id = data_list.daiseikou_text_id;
                // With everything active, the display also gets the big-success text id and the
                // sub text id beside the main text.
                DaiseikouResultItem.SetItemInfo(true, daiseikou_text_id, result_mixed_item_id, sub_param_textid);



            }
        }
    }
    #region 生成・インスタンス系


    public void InstantiateDialog(GameObject prefab, Transform parent_trans, out GoeMixedDialog out_)
    {
        out_ = null;

        if (prefab == null)
        {
            return;
        }

        GameObject create_game_object = GameObject.Instantiate(prefab);

        if (create_game_object == null)
        {
            return;
        }

        create_game_object.transform.parent = parent_trans;
        create_game_object.transform.localPosition = Vector3.zero;
        create_game_object.transform.localRotation = Quaternion.identity;
        create_game_object.transform.localScale = Vector3.one;

        out_ = create_game_object.GetComponent<GoeMixedDialog>();

    }

    /// <summary>
    /// 詳細画面の生成
    /// </summary>
    /// <param name="prefab"></param>
    /// <param name="parent_trans"></param>
    /// <param name="out_"></param>
    public void InstantiateItemInfo(GameObject prefab, Transform parent_trans, out GoeMixedItemInfo out_)
    {
        out_ = null;

        if (prefab == null)
        {
            return;
        }
        // Unlike the other two helpers, this one also refuses a null parent and creates nothing.
        if (parent_trans == null)
        {
            return;
        }

        //プレハブからインスタンスを作成
        GameObject create_game_object = GameObject.Instantiate(prefab);

        if (create_game_object == null)
        {
            return;
        }

        //用の座標に移動。
        create_game_object.transform.parent = parent_trans;
        create_game_object.transform.localPosition = Vector3.zero;
        create_game_object.transform.localRotation = Quaternion.identity;
        create_game_object.transform.localScale = Vector3.one;

        out_ = create_game_object.GetComponent<GoeMixedItemInfo>();
    }

    #endregion

    #region ダイアログ系

    /// <summary>
    /// ダイアログOKのdisable対応。
    /// </summary>
    /// <param name="create_dialog_game_object"></param>
    public bool CreateDialogParamSet(GameObject create_dialog_game_object, out BriterenDialogOK out_error_popup_dialog_ok, GameObject target, string function_name)
    {
        out_error_popup_dialog_ok = null;

        if (create_dialog_game_object == null)
        {
            return false;
        }

        BriterenDialogOK temp_dialog_ok = create_dialog_game_object.GetComponent<BriterenDialogOK>();

        if (temp_dialog_ok == null)
        {
            return false;
        }

        // The dialog is handed out before the button checks, so a false result can still come with
        // a non-null dialog.
        out_error_popup_dialog_ok = temp_dialog_ok;

        //targetと呼ぶ関数名
        GameObject ok_button = out_error_popup_dialog_ok.OKButton;

        if (ok_button == null)
        {
            return false;
        }

        UIButtonMessage disable_button_message = ok_button.GetComponent<UIButtonMessage>();

        if (disable_button_message == null)
        {
            return false;
        }

        //動的 呼び出す関数名
        disable_button_message.target = target;
        disable_button_message.functionName = function_name;

        return true;
    }

    #endregion
}
