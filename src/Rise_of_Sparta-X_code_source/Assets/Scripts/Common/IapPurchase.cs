/*
 * Runs in-app gem purchases on Android through the store plugin, confirms each one with the game's
 * server, and keeps an encrypted JSON file of orders for later resend. InitIapUtil and Purchase
 * each register callbacks on IapUtil, start the store call, then poll a local flag every frame
 * until a callback sets it or a real-time deadline passes. Purchase moves m_purchase_step from the
 * store stages to the server stages and resets m_error_code to 0 only when the server succeeds.
 * DelayServerPuchase resends one stored order, and DeleteLocalData removes entries by transaction
 * id once the server answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;

public class IapPurchase
{

    /// <summary>
    /// Set true only while Purchase waits for the server reply. The periodic resend loop skips
    /// DelayServerPuchase while it is true, so a live order and its stored copy are not sent at the
    /// same time.
    /// </summary>
    private static bool m_is_regular_sending = false;

    //结束原因标示
    private static int m_error_code = 0;

    //状态――正在发送
    public enum IAP_PURCHASE_STEP
    {
        /// <summary>
        /// Declared in step order, so casting to int gives 0 through 3. SEND_SERVER_BEGIN is 2, the
        /// m_step value that DelayServerPuchase requires before it resends.
        /// </summary>
        SEND_APPLE_BEGIN,
        SEND_APPLE_END,
        SEND_SERVER_BEGIN,
        SEND_SERVER_END,
    }

    //Purchase状态记录
    static IAP_PURCHASE_STEP m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_BEGIN;

    //延迟数据结构
    public struct IapLocalBrief
    {
        //时间
        public long m_time;
        //用户ID
        public int user_id;
        //订单号
        public long m_seq_no;
        //购买宝石数量
        public int m_gem_num;
        //产品ID
        public string m_product_id;
        //凭证
        public string m_transaction_id;
        //苹果回复的收条
        public string m_receipt;
        //宣传来源
        public long m_promotion_id;
        //post的项目号
        public long m_project_id;
        //是否重试
        public bool m_is_retry;
        //错误号
        public int m_error_code;
        //进度
        public int m_step;
        //金额
        public string m_amount;
        //是否为沙盒验证，0 是 1否
        public int m_sand_box;
        //token
        public string m_purchase_token;
        //packageName
        public string m_package_name;
    }

    //用于购买的item
    static GooglePurchase m_cur_transaction;

    /// <summary>
    /// Set false when the helper starts InitIapUtil and true when that coroutine ends, whether it
    /// finished, failed or timed out, so it does not mean the product list is valid.
    /// </summary>
    public static bool m_init_over = false;

    /// <summary>
    /// Cleared and set by the helper around Purchase, so it turns true on every exit path,
    /// including failures and early exits.
    /// </summary>
    public static bool m_last_purchase_over = false;

    public static bool IsRegularSending
    {
        get
        {
            return m_is_regular_sending;
        }
        set
        {
            m_is_regular_sending = value;
        }
    }

    /// <summary>
    /// Returns 0 after a successful server confirmation. Otherwise it returns the code set at the
    /// last stage that Purchase or InitIapUtil reached, which a failed or timed-out call leaves in
    /// place.
    /// </summary>
    public static int GetLastErrorCode()
    {
        return m_error_code;
    }

    /// <summary>
    /// Purchase itself also exits at once when the product list is not valid.
    /// </summary>
    public static bool CanPurchase()
    {
        return IapUtil.IsProductListValid();
    }

    /// <summary>
    /// Reuses the helper component on the manager object and adds it if absent. The periodic resend
    /// loop starts only when this method adds the component, so repeated calls don't start extra
    /// loops.
    /// </summary>
    public static void AsyncInitIapUtil()
    {
        IOSPurchaseHelper helper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
        if (helper == null)
        {
            helper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
            helper.StartCoroutine(helper.CheckExceptionPurchase());
        }
        helper.InitIapUtil();
    }

    public static bool GetInitOver()
    {
        return m_init_over;
    }

    //IapUtil初始化
    public static IEnumerator InitIapUtil()
    {
        // When the product list is already valid, nothing happens beyond this reset.
        m_error_code = 0;
		if (!IapUtil.IsProductListValid())
        {
			// 0 while waiting, 1 when the plugin reports its data, -1 on failure. The lambdas
			// below capture this local, so the wait loop sees their writes.
			int has_init_finish = 0;

            // Assigning replaces any callback set earlier on IapUtil, so only the latest run is
            // notified.
            IapUtil.receivedEventCallBack = (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) =>
            {
                Debug.Log("[purchases:]" + skus);
                has_init_finish = 1;
            };

			IapUtil.receivedFailEventCallBack = (string error) =>
			{
				has_init_finish = -1;
			};

			IapUtil.Initialize();

			// Waits at most 15 seconds of real time, which Time.timeScale does not affect. For
			// example, started at 100.0 s, polling stops at 115.0 s even if no callback arrived.
			float apple_end_time = Time.realtimeSinceStartup + 15f;
			while (Time.realtimeSinceStartup < apple_end_time && has_init_finish == 0) {
				yield return null;
			}
			// On failure the coroutine ends. A timeout leaves the flag at 0 and falls through to
			// the reset below, just as success does.
			if (has_init_finish == -1) {
				yield break;
			}
            m_error_code = 0;
        }
    }

    /// <summary>
    /// Unlike AsyncInitIapUtil, adding the helper here does not start the resend loop.
    /// </summary>
    public static void AsyncPurchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false)
    {
        IOSPurchaseHelper helper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
        if (helper == null)
        {
            helper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
        }
        // Running through the helper makes m_last_purchase_over false before the coroutine and
        // true after it.
        helper.Purchase(product_id, instant_id, project_id, retry);
    }

    public static bool GetLastPurchaseStatus()
    {
        return m_last_purchase_over;
    }

    //进行购买
    public static IEnumerator Purchase(string product_id, long instant_id = 0, long project_id = 0, bool retry = false)
    {
		Debug.LogError ("[IAP]Purchase id" + product_id + "instant_id" + instant_id + "project_id" + project_id);
        //开始调整状态
        m_error_code = 10102;

        //防止商品清单过期
		if (!IapUtil.IsProductListValid())
        {
            // Exits before the mask opens, so no close message is needed, and the error code stays
            // 10102.
            yield break;
        }

        Hashtable param = new Hashtable();
        // Opens the mask. Every later exit path broadcasts the matching close.
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), param);

        //这部分是为了补单使用的
        if (retry == false)
        {
            //发送至苹果的过程
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // In the editor no store call is made: the step goes straight to SEND_APPLE_END,
                // m_cur_transaction becomes a purchase built from an empty dictionary, and the
                // coroutine waits 2 seconds.
                m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_END;
                Dictionary<string, object> dic = new Dictionary<string, object>();
                m_cur_transaction = new GooglePurchase(dic);

                yield return new WaitForSeconds(2.0f);
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                // 0 while waiting, 1 on consume success, -1 on failure.
                int apple_result = 0;
                m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_BEGIN;
				// A cancel message gets its own code, 10110, so GetLastErrorCode can tell it apart
				// from other store failures, which get 10104.
				IapUtil.consumeFailedCallBack = (string error) => 
				{
					Debug.LogError("[IAP_TRACK]error:" + error);

                    m_error_code = 10104;
                    apple_result = -1;
					if(error.Contains("User canceled"))
					{
						m_error_code = 10110;
					}

					LogUtil.OperateLog("[IAP_TRACK]purchaseFailedCallBack:"+error);
				};

                // On success the transaction is stored in m_cur_transaction, which the server step
                // below reads.
                IapUtil.consumeSuccessCallBack = (GooglePurchase transaction) => 
				{
					
					Debug.LogError("[IAP_TRACK]consumeSuccessCallBack2");
                    m_purchase_step = IAP_PURCHASE_STEP.SEND_APPLE_END;
					m_cur_transaction = transaction;
                    apple_result = 1;

					LogUtil.OperateLog("[IAP_TRACK]purchaseSuccessCallBack:"+transaction.productId);
				};

                // The second argument joins the ids with an underscore; for example, instant_id 7
                // and project_id 3 give "7_3".
                IapUtil.Purchase(product_id, instant_id + "_" + project_id);

                // Waits up to 600 seconds of real time for either callback.
                float apple_end_time = Time.realtimeSinceStartup + 600;
                while (Time.realtimeSinceStartup < apple_end_time && apple_result == 0)
                {
                    Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
                    yield return null;
                }
                // On failure or timeout the mask closes and the coroutine ends without contacting
                // the server.
                if (apple_result != 1)
                {
                    Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
                    MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
                    yield break;
                }
            }
        }

        // With retry true the store step is skipped, and the request below uses whatever
        // m_cur_transaction holds from the last store purchase.
        Debug.LogError("[IAP_TRACK]send to service");
        //向我们的服务器发送确认消息
        int server_result = 0;
        m_purchase_step = IAP_PURCHASE_STEP.SEND_SERVER_BEGIN;
        // m_seq_no is never set here, so the request sends 0 for it. Only DelayServerPuchase fills
        // it.
        IapLocalBrief ilb = new IapLocalBrief();
        ilb.user_id = UserData.GetUserId();
        ilb.m_promotion_id = instant_id;
        ilb.m_project_id = project_id;
        // The purchase token serves as transaction id, receipt and token alike. DeleteLocalData
        // matches file entries by this id.
        ilb.m_transaction_id = m_cur_transaction.purchaseToken;
        ilb.m_gem_num = IapUtil.GetGemByProductId(m_cur_transaction.productId);
        ilb.m_product_id = m_cur_transaction.productId;
        ilb.m_receipt = m_cur_transaction.purchaseToken;
        m_error_code = 10105;
        ilb.m_error_code = m_error_code;
        ilb.m_step = (int)m_purchase_step;
        ilb.m_is_retry = retry;
        ilb.m_purchase_token = m_cur_transaction.purchaseToken;
        ilb.m_package_name = m_cur_transaction.packageName;
        // The sandbox flag is 0 when the purchase has an order id, and 1 when orderId is null or
        // empty.
        ilb.m_sand_box = (string.IsNullOrEmpty(m_cur_transaction.orderId) == false) ? 0 : 1;

        // Keeps the resend loop out until the wait below ends.
        m_is_regular_sending = true;
        MdNetParam mdnp = ServerPurchase(ilb);
        // On success the step advances, any stored entry with this transaction id is removed, the
        // error code resets to 0, and the gem count goes to the trackers.
        mdnp.m_suc_callback = (NetParam arg1) =>
            {
                m_purchase_step = IAP_PURCHASE_STEP.SEND_SERVER_END;
                ilb.m_step = (int)m_purchase_step;
                DeleteLocalData(ilb);
                
                m_error_code = 0;
                server_result = 1;
                trackPurchase(ilb.m_gem_num);
            };
        // Failure only ends the wait, leaving m_error_code at 10105.
        mdnp.m_fail_callback = (NetParam arg1) =>
            {
                server_result = -1;
            };

        NetProtocol.AsyncRequest(mdnp);

        // Waits up to 120 seconds. A timeout is only logged and leaves m_error_code at 10105.
        float server_end_time = Time.realtimeSinceStartup + 120;
        while (Time.realtimeSinceStartup < server_end_time && server_result == 0)
        {
            yield return null;
        }
        // Cleared on success, failure and timeout alike.
        m_is_regular_sending = false;
        if (server_result == 0)
        {
            LogUtil.OperateLog("[IAP_TRACK]purchase svr timeout");
        }

        // Promotion data is requested whatever the server result, and then the mask closes.
        mdnp = IapPromoteModel.RequestIapPromote();
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
    }

    //服务器已经返回订单号码，所有的状态都在这里记录
    private static MdNetParam PostPurchase(IapLocalBrief ilb)
    {
        // Builds the resend request. It carries the same fields as ServerPurchase but uses the
        // operate_gem_recharge action.
        MdNetParam mdnp = new MdNetParam(Const.s_iap_url, "operate_gem_recharge", 0);
        FillNetParam(ref mdnp, ilb);
        return mdnp;
    }

    //读取补单文件
    public static IEnumerator DelayServerPuchase()
    {
        string file_path = GetLocalDataPath();
        if (File.Exists(file_path))
        {
            JSONObject iap_json = null;
            // A load, decrypt or parse error is only logged and leaves iap_json null, which the
            // check below treats as not an object.
            try
            {
                string iap_file = CFileUtil.LoadFile(file_path);
                iap_file = DecryptUserInfo(iap_file);
                iap_json = new JSONObject(iap_file);
            }
            catch (Exception er)
            {
                if (er != null && er.StackTrace != null)
                {
                    Debug.LogError(er.StackTrace);
                }
                else
                {
                    Debug.LogError("Unknow Exception!");
                }
            }
            // An unreadable or non-object file is deleted, and the call ends without sending
            // anything.
            if (!JSONObject.IsObject(iap_json))
            {
                CFileUtil.DeleteFile(file_path);
                iap_json = new JSONObject(JSONObject.Type.OBJECT);
            }
            else
            {
                LogManager.DebugLog("delay server purchase valid json. count = " + iap_json.keys_count);
                if (iap_json.keys_count > 0)
                {
                    // Only the first key is tried. Later entries wait for later calls, after this
                    // one has been removed.
                    string key = iap_json.keys[0];
                    IapLocalBrief ilb = new IapLocalBrief();
                    if (ParseIapLocal(iap_json[key], ref ilb))
                    {
                        LogManager.DebugLog("purchase " + key + " ; json: " + iap_json[key].ToString());
                        // Only an order that stopped at SEND_SERVER_BEGIN is resent. Any other
                        // step ends the call and leaves the entry in the file.
                        if (ilb.m_step != (int)IAP_PURCHASE_STEP.SEND_SERVER_BEGIN)
                        {
                            yield break;
                        }

                        // Uses the next gem sequence; for example, 42 when GetGemSeq returns 41.
                        ilb.m_seq_no = UserData.GetGemSeq() + 1;

                        MdNetParam mdnp = PostPurchase(ilb);
                        int server_result = 0;
                        mdnp.m_suc_callback = (NetParam arg1) =>
                            {
                                server_result = 1;
                            };
                        mdnp.m_fail_callback = (NetParam arg1) =>
                            {
                                server_result = -1;
                            };

                        NetProtocol.AsyncRequest(mdnp);

                        // Waits up to 15 seconds. On timeout neither branch below runs, and the
                        // entry stays for the next check.
                        float server_end_time = Time.realtimeSinceStartup + 15;
                        while (Time.realtimeSinceStartup < server_end_time && server_result == 0)
                        {
                            yield return null;
                        }
                        
                        if (server_result == -1)
                        {
                            LogManager.DebugLog("iap delay purchase failed:" + NetProtocol.GetErrCode(mdnp, true));
                            int err_code = NetProtocol.GetErrCode(mdnp, true);
                            // A positive error code other than NET_ERROR drops the entry. A
                            // network error or a non-positive code keeps it for another try.
                            if (err_code > 0 && err_code != NetProtoBase.NET_ERROR)   //非网络引起的错误码
                            {
                                DeleteLocalData(ilb);
                                yield break;
                            }                          
                        }
                        else if (server_result == 1)
                        {
                            LogManager.DebugLog("iap delay purchase successfully");
                            // The gem-count message shows only when no guide is running and the
                            // stored user is the current one. The entry is deleted either way.
                            if (!GuideModel.IsGuideing() && (ilb.user_id == UserData.GetUserId()))
                            {
                                LogManager.DebugLog("iap delay purchase successfully before open");
                                Hashtable error_param = new Hashtable();
                                error_param.Add("status", 0);
								error_param.Add("content", DocmData.GetEscLabel(37030, ilb.m_gem_num.ToString()));
                                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_param);
                            }
                            DeleteLocalData(ilb);
                            yield break;
                        }
                    }
                }
            }           
        }
        yield break;
    }


    //向服务器发送确认消息
    private static MdNetParam ServerPurchase(IapLocalBrief ilb)
    {
        
        Debug.LogError("[IAP_TRACK]ServerPurchase");
        // The live confirmation request uses the gem_recharge action and is filled exactly like
        // the resend request.
        MdNetParam mdnp = new MdNetParam(Const.s_iap_url, "gem_recharge", 0);
        FillNetParam(ref mdnp, ilb);
        Debug.LogError("[IAP_TRACK]]" + mdnp.ToString());
        return mdnp;
    }

    private static void FillNetParam(ref MdNetParam mdnp, IapLocalBrief ilb)
    {
        // Both request kinds carry this same field set, and key2 is always 0.
        mdnp.AddParam("key0", ilb.m_gem_num);
        mdnp.AddParam("key1", ilb.m_seq_no);
        mdnp.AddParam("key2", 0);
        mdnp.AddParam("key3", ilb.m_transaction_id);
        mdnp.AddParam("key4", ilb.m_promotion_id);
        mdnp.AddParam("key5", ilb.m_project_id);
        mdnp.AddParam("purchase_token", ilb.m_purchase_token);
        mdnp.AddParam("item_id", ilb.m_product_id);
        mdnp.AddParam("user_id", ilb.user_id);
        mdnp.AddParam("package_name", ilb.m_package_name);
        mdnp.AddParam("is_sand_box", ilb.m_sand_box);
    }

    //对本地化的数据进行加密
    private static string EncryptUserInfo(string en_user_info)
    {
        // Every read of the file decrypts it and every write encrypts it, so the file is stored
        // encrypted as a whole.
        return ExternalLib.EncryptString(en_user_info);
    }

    private static string DecryptUserInfo(string de_user_info)
    {
        return ExternalLib.DecryptString(de_user_info);
    }
   
    //按照服务器返回Sequence Number将缓存数据移除
    private static void DeleteLocalData(IapLocalBrief ilb)
    {
        // Rewrites the file without the entry whose key equals the order's transaction id; for
        // example, keys {A, B} with id A leave {B}.
        try
        {
            string file_path = GetLocalDataPath();

            JSONObject new_json = new JSONObject(JSONObject.Type.OBJECT);
            // When the file doesn't exist, an empty object is written, so the file exists after
            // the call.
            if (File.Exists(file_path))
            {
                string iap_file = string.Empty;
                iap_file = CFileUtil.LoadFile(file_path);
                iap_file = DecryptUserInfo(iap_file);

                JSONObject iap_json = new JSONObject(iap_file);

                //如果不满足 格式 则直接重新创建，
                if (!JSONObject.IsObject(iap_json))
                {
                    // A non-object file is discarded. new_json stays empty, so the rewrite clears
                    // every entry.
                    CFileUtil.DeleteFile(file_path);
                    iap_json = new JSONObject(JSONObject.Type.OBJECT);
                }
                else
                {
                    //取消对当前项的记录
                    int index = 0;
                    int count = iap_json.keys_count;
                    for (index = 0; index < count; index++)
                    {
                        string key = iap_json.keys[index];
                        if (ilb.m_transaction_id != key)
                        {
                            new_json.SetField(key,iap_json[key]);
                        }                 
                    }
                }
                
            }
            //加密
            string en_user_info = EncryptUserInfo(new_json.ToString());
            //写入到文件中
            CFileUtil.SaveFile(file_path, en_user_info);
            //检测保证文件写成功了
            if (!File.Exists(file_path))
            {
                //如果此时文件没有生成，再重新写一次。
                CFileUtil.SaveFile(file_path, en_user_info);
            }
        }
        catch (Exception er)
        {
            // Any error, including a parse or write failure, is only logged, so callers get no
            // sign of it.
            if (er != null && er.StackTrace != null)
            {
                Debug.LogError(er.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }
    }

    //记录状态
    public static void RecordLocalData(IapLocalBrief ilb)
    {
        // Adds or replaces the entry keyed by the order's transaction id and keeps every other
        // entry.
        try
        {
            string file_path = GetLocalDataPath();

            string iap_file = string.Empty;

            if (File.Exists(file_path))
            {
                iap_file = CFileUtil.LoadFile(file_path);
                iap_file = DecryptUserInfo(iap_file);
            }
            JSONObject iap_json = new JSONObject(iap_file);

            //如果不满足 格式 则直接重新创建，
            if (!JSONObject.IsObject(iap_json))
            {
                // A non-object file is replaced, which drops any entries it held.
                CFileUtil.DeleteFile(file_path);
                iap_json = new JSONObject(JSONObject.Type.OBJECT);
            }
           
            // The entry's game_time comes from the current game clock, not from ilb.m_time.
            JSONObject classObj = GetJsonFromIapLocal(ilb);         
            //记录对象到JSONObject
            iap_json.SetField(ilb.m_transaction_id,classObj);

            //加密
            string en_user_info = EncryptUserInfo(iap_json.ToString());
            //写入到文件中
            CFileUtil.SaveFile(file_path, en_user_info);
            //检测保证文件写成功了
            if (!File.Exists(file_path))
            {
                //如果此时文件没有生成，再重新写一次。
                CFileUtil.SaveFile(file_path, en_user_info);
            }

            LogManager.DebugLog("record iap record : " + file_path);
            //保证日志会被记录
            LogManager.DebugLog("record iap json : " + iap_json.ToString());
        }
        catch (Exception er)
        {
            if (er != null && er.StackTrace != null)
            {
                Debug.LogError(er.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }

    }

    //获取最近一条本地记录（加密后）
    public static string GetRecentLocalIap()
    {
        // Stays empty when the file is missing, is not an object, has no entries, or any step
        // throws.
        string receiveURL = string.Empty;
        try
        {
            string file_path = GetLocalDataPath();
            if (File.Exists(file_path))
            {

                string iap_file = string.Empty;

                iap_file = CFileUtil.LoadFile(file_path);
                iap_file = DecryptUserInfo(iap_file);

                JSONObject iap_json = new JSONObject(iap_file);

                if (JSONObject.IsObject(iap_json))
                {
                    if (iap_json.keys_count > 0)
                    {
                        // Takes the last key in the object's key order and returns only that
                        // entry, encrypted again.
                        JSONObject jsonObj = iap_json[iap_json.keys[iap_json.keys_count-1]];
                        receiveURL = EncryptUserInfo(jsonObj.ToString());
                    }
                }
            }
           
        }
        catch (Exception er)
        {
            if (er != null && er.StackTrace != null)
            {
                Debug.LogError(er.StackTrace);
            }
            else
            {
                Debug.LogError("Unknow Exception!");
            }
        }
        return receiveURL;

    }

    //把iap类转换为JSONObject
    private static JSONObject GetJsonFromIapLocal(IapLocalBrief ilb)
    {
        // These field names must match the ones ParseIapLocal reads. Renaming one breaks the
        // reading of existing files.
        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        
        jsonObj.SetField("game_time",new JSONObject(TimerManager.GameTime()));
        jsonObj.SetField("user_id",new JSONObject(ilb.user_id));
        jsonObj.SetField("seq_no",new JSONObject(ilb.m_seq_no));
       
        jsonObj.SetField("gem_num",new JSONObject(ilb.m_gem_num));
        jsonObj.SetField("product_id",JSONObject.StringJson(ilb.m_product_id));
        jsonObj.SetField("transaction_id",JSONObject.StringJson(ilb.m_transaction_id));
        jsonObj.SetField("receipt",JSONObject.StringJson(ilb.m_receipt));
        
        jsonObj.SetField("promotion_id",new JSONObject(ilb.m_promotion_id));
        jsonObj.SetField("project_id",new JSONObject(ilb.m_project_id));
        jsonObj.SetField("error_code",new JSONObject(ilb.m_error_code));
        jsonObj.SetField("step",new JSONObject(ilb.m_step));
        
        jsonObj.SetField("retry",new JSONObject(ilb.m_is_retry));
        jsonObj.SetField("package_name",new JSONObject(ilb.m_package_name));
        jsonObj.SetField("purchase_token",new JSONObject(ilb.m_purchase_token));
        jsonObj.SetField("sand_box",new JSONObject(ilb.m_sand_box));

        return jsonObj;
    }

    //解析iap local文件
    private static bool ParseIapLocal(JSONObject json, ref IapLocalBrief ilb)
    {
        bool bret;
        // Any field access that throws makes the method return false, leaving ilb partly filled.
        if (JSONObject.IsValid(json))
        {
            try
            {
                ilb.m_time = json["game_time"].l;
                ilb.user_id = (int)json["user_id"].l;
                ilb.m_seq_no = json["seq_no"].l;

                ilb.m_gem_num = (int)json["gem_num"].l;
                ilb.m_product_id = json["product_id"].str;
                ilb.m_transaction_id = json["transaction_id"].str;
                ilb.m_receipt = json["receipt"].str;

                ilb.m_promotion_id = json["promotion_id"].l;
                ilb.m_project_id = json["project_id"].l;
                ilb.m_error_code = (int)json["error_code"].l;
                ilb.m_step = (int)json["step"].l;

                ilb.m_is_retry = json["retry"].b;
                ilb.m_package_name = json["package_name"].str;
                ilb.m_purchase_token = json["purchase_token"].str;
                
                // sand_box is optional. Without it, m_sand_box keeps the caller's value, which is
                // 0 for a new struct.
                if(json.HasField("sand_box"))
                {
                    ilb.m_sand_box = json["sand_box"].n1;
                }        
                bret = true;
            }
            catch (Exception er)
            {
                Debuger.LogError("Parse Error!");
                LogManager.DebugLog("Parse Iap Local Exception: " + er.Message);
                bret = false;
            }

        }
        else
        {
            LogManager.DebugLog("Parse Iap Local Not Valid ");
            return false;
        }
        return bret;
    }

    //  普通储存点
    private static string GetLocalDataPath()
    {
        // The file name is appended directly to the persistent data path string.
        return (Util.GetPersistentDataPath() + "iap_info.txt");
    }

    //事件打点
    public static void trackPurchase(int currentBuyGemsNum)
    {
        Debug.LogError("[trackPurchase currentBuyGemsNum]"+currentBuyGemsNum);
        // Maps the gem count to one event sent to every tracker, and some cases also report a
        // fixed amount string. Any count not listed falls to the default case, which sends the
        // same event as 100.
        switch (currentBuyGemsNum)
        {
            case 100:
                AppsFlyer.TrackAction(MATEvent.BUY_10_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_10_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_10_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_10_GEMS);
                break;
            case 500:
                AppsFlyer.TrackAction(MATEvent.BUY_50_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_50_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_50_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_50_GEMS);
                GoogleConversionTracking.ReportIAP("4.99");
                break;
            case 1100:
                AppsFlyer.TrackAction(MATEvent.BUY_100_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_100_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_100_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_100_GEMS);
                GoogleConversionTracking.ReportIAP("9.99");
                break;
            case 2500:
                //废弃2300宝石包
                AppsFlyer.TrackAction(MATEvent.BUY_240_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_240_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_240_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_240_GEMS);
                GoogleConversionTracking.ReportIAP("19.99");
                break;
            case 3750:
                AppsFlyer.TrackAction(MATEvent.BUY_375_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_375_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_375_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_375_GEMS);
                break;
            case 7500:
                AppsFlyer.TrackAction(MATEvent.BUY_665_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_665_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_665_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_665_GEMS);
                GoogleConversionTracking.ReportIAP("49.99");
                break;
            case 18000:
                //废弃14000宝石包
                AppsFlyer.TrackAction(MATEvent.BUY_1600_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_1600_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_1600_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_1600_GEMS);
                GoogleConversionTracking.ReportIAP("99.99");
                break;
            default:
                AppsFlyer.TrackAction(MATEvent.BUY_10_GEMS);
                KochavaUtil.TrackAction(MATEvent.BUY_10_GEMS);
                FlurryStat.TrackFacebookEvent(MATEvent.BUY_10_GEMS.ToString());
                MATStat.TrackAction(MATEvent.BUY_10_GEMS);
                break;
        }
    }
}
