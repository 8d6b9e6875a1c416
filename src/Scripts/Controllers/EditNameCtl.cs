/*
 * Runs a rename dialog that edits the player name when the status is 0 and the city name for any
 * other status. action_open puts a title, the current name, an item and a first_open flag into the
 * parameter table and renders the view. Both button actions validate the typed name and then
 * broadcast action_real_change_name back to this controller. That action sends the rename request
 * for the current mode and, on success, fires the stored callback and closes the window. The
 * status, callback name and callback table are static, so every instance shares them and they
 * persist from one opening to the next.
 */
using UnityEngine;
using System.Collections;

public class EditNameCtl : WindowBaseCtl 
{
    /// <summary>
    /// Mode selector read by action_open, CheckNameVaild and action_real_change_name: 0 means
    /// player name, any other value means city name.
    /// </summary>
    private static int status = 0;
    /// <summary>
    /// Broadcast name fired after a successful rename; the empty string means no callback is sent.
    /// </summary>
    private static string action_name = string.Empty;
    private static Hashtable action_hash;

    /// <summary>
    /// The item chosen in action_open is handed to the view, which uses its owned count and price
    /// to pick the use or buy-and-use button.
    /// </summary>
    Item item = new Item ();

    public override IEnumerator action_open (Hashtable hash_param)
    {
        yield return StartCoroutine (base.action_open (hash_param));

        if (!gameObject.activeSelf) {
            gameObject.SetActive (true);
        }

        // Each key is written only when present, so an open without it reuses the value left by
        // the previous open in the static field.
        if (hash_param.Contains ("status")) {
            status = (int)hash_param ["status"];
        }

        if (hash_param.Contains ("callback")) {
            action_name = (string)hash_param ["callback"];
        }

        if (hash_param.Contains("callback_param")) {
            action_hash = (Hashtable)hash_param ["callback_param"];
        }

        if (status == 0) {
            string title = DocmData.GetLabel (47228);
            string player_name = PlayerModel.GetSelfPlayerDetail ().m_user_name;
            AddParam (hash_param, "title", title);
            AddParam (hash_param, "name", player_name);
            item = ItemModel.GetItemById (6);
        } else {
            string title = DocmData.GetLabel (47229);
            string city_name = UserData.GetCityName ();
            AddParam (hash_param, "title", title);
            AddParam (hash_param, "name", city_name);
            item = ItemModel.GetItemById (8);
        }

        // first_open lets the view wipe the prefilled name on the first touch after opening.
        AddParam (hash_param, "first_open", true);
        AddParam (hash_param, "item", item);

        RenderView (hash_param);
    }

    public override IEnumerator action_close (Hashtable hash_param)
    {
        ClearParam (hash_param);
        RenderView (hash_param);

        yield break;
    }

    IEnumerator action_topright_btn (Hashtable hash_param)
    {
        ClearParam (hash_param);
        RenderView (hash_param);

        yield break;
    }

    IEnumerator action_buy_use_btn (Hashtable hash_param)
    {
        string new_name = (string)hash_param ["label"];

        if (!CheckNameVaild (new_name)) {
            yield break;
        }

        Hashtable map = new Hashtable ();
        map.Add ("name", new_name);

        // The request is not sent here; it goes through the message bus to
        // action_real_change_name, so both buttons share one request path.
        MsgManager.Broadcast (MsgHelper.Action ("EditName", "action_real_change_name"), map);
    }

    IEnumerator action_use_btn (Hashtable hash_param)
    {
        string new_name = (string)hash_param ["label"];

        if (!CheckNameVaild (new_name)) {
            yield break;
        }

        Hashtable map = new Hashtable ();
        map.Add ("name", new_name);

        MsgManager.Broadcast (MsgHelper.Action ("EditName", "action_real_change_name"), map);
    }

    /// <summary>
    /// Returns true only when Util.CheckInputName with argument 3 reports none, the name is
    /// non-empty, and it differs from the comparison name for the mode (the HeroModel brief name
    /// for status 0, the city name otherwise); each failure opens the error window and returns
    /// false.
    /// </summary>
    bool CheckNameVaild (string new_name)
    {
        if (Util.CheckInputName (new_name, 3) != EnumErrType.none) {
            SetErrorWindow (DocmData.GetErrorDesc (10123));
            return false;
        }

        if (string.IsNullOrEmpty (new_name)) {
            SetErrorWindow (DocmData.GetErrorDesc (10123));
            return false;
        }
        if (status == 0) 
        {
            if (new_name.Equals (HeroModel.GetSelfHeroBrief ().m_name )) {
                SetErrorWindow (DocmData.GetErrorDesc (10032));
                return false;
            }
        } else {
            if (new_name.Equals (UserData.GetCityName ())) {
                SetErrorWindow (DocmData.GetErrorDesc (10032));
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The request built by UserData for the current mode is awaited; only an error code of 0
    /// triggers the callback and the close, so any other code leaves the window open.
    /// </summary>
    IEnumerator action_real_change_name (Hashtable hash_param)
    {
        string new_name = (string)hash_param ["name"];

        MdNetParam net_param = null;
        if (status == 0) {
            net_param = UserData.ChangePlayerName (new_name, 0);
        } else {
            net_param = UserData.ChangeBaseName (new_name);
        }

        yield return StartCoroutine (NetProtocol.SyncRequest (net_param));

        int err_code = NetProtocol.GetErrCode (net_param, true);

        if (err_code == 0) {
            if (action_name != string.Empty) {
                // A null callback table is replaced by an empty Hashtable, so listeners always
                // receive a non-null table.
                if (action_hash != null) {
                    MsgManager.Broadcast (action_name, action_hash);
                } else {
                    MsgManager.Broadcast (action_name, new Hashtable ());
                }
            }
            // Closing is broadcast to this window's action_close instead of called directly.
            MsgManager.Broadcast (MsgHelper.Action ("EditName", "action_close"), new Hashtable ());
        }

        yield break;
    }

    /// <summary>
    /// The status parameter shadows the static mode field, so the error window receives 0 unless a
    /// caller passes another value.
    /// </summary>
    void SetErrorWindow(string content, int status = 0)
    {
        Hashtable param = new Hashtable ();

        param.Add ("status", status);
        param.Add ("content", content);

        MsgManager.Broadcast (MsgHelper.Action ("Error", "action_open"), param);
    }
}
