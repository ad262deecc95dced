/*
 * Turns a status code returned for a named request path into localized message text, and can show
 * that text as an alert. A lazily created shared instance builds a two-level table on first access
 * through InitAllMsg: request path, then status code, then message ID. GetMsgByRequestName checks
 * a fixed set of generic codes first, then the table, and otherwise falls back to an "ERROR: "
 * string. ShowErrorInfoAlter resolves the text on the calling thread and posts the alert to the
 * main thread. Setting IgnoreError silences both the lookup and the alert.
 */
using System.Collections.Generic;

namespace Shared
{
    public class IMessageCommon
    {
        /// <summary>
        /// Backing field for Current; it stays null until Current is first read.
        /// </summary>
        private static IMessageCommon m_Current;

        /// <summary>
        /// When true, GetMsgByRequestName returns null for every input, and ShowErrorInfoAlter then
        /// shows nothing; because it lives on the shared instance, it affects every caller that
        /// goes through Current until it is reset.
        /// </summary>
        public bool IgnoreError = false;

        /// <summary>
        /// Creates the instance and fills its table in one step on first read, so code that uses
        /// Current sees a filled table; an instance made with new has a null table until InitAllMsg
        /// is called on it.
        /// </summary>
        public static IMessageCommon Current
        {
            get
            {
                if (m_Current == null)
                {
                    m_Current = new IMessageCommon();
                    m_Current.InitAllMsg();
                }
                return m_Current;
            }
        }



        #region 请求名

        /// <summary>
        /// 查询网关绑定
        /// </summary>
        private const string QUERY_BINDING_GATEWAY = "/App/BindGatewayToHome";
        /// <summary>
        /// 子账号管理中:邀请
        /// </summary>
        private const string QUERY_BINDING_CHILD = "/ZigbeeUsers/BindSubAccount";

        /// <summary>
        /// 添加网关别名
        /// </summary>
        private const string ADD_GATEWAY_REMARK = "/App/AddHomeAppGatewayName";

        /// <summary>
        /// 删除网关别名
        /// </summary>
        private const string DELETE_GATEWAY_REMARK = "/App/DelHomeAppGatewayName";

        /// <summary>
        /// 删除家庭
        /// </summary>
        private const string DELETE_HOME = "/App/DelHome";

        /// <summary>
        /// 修改家庭使用区域的Mac地址
        /// </summary>
        private const string UPDATE_HOME_MAC = "/App/EditHomeMac";

        /// <summary>
        /// 更新家庭
        /// </summary>
        private const string UPDATE_HOME = "/App/EditHome";

        /// <summary>
        /// 添加房屋
        /// </summary>
        private const string HOME_ADD = "/App/AddHome";

        /// <summary>
        /// 删除子账号
        /// </summary>
        private const string DELETED_SUBACCOUNT = "/ZigbeeUsers/DeletedSubAccount";

        /// <summary>
        /// 得到家庭备份
        /// </summary>
        private const string GET_HOME_DATA_BACK_UP_PAGER = "/App/GetHomeDataBackupPagger";

        /// <summary>
        /// 更新密码
        /// </summary>
        private const string UPDATE_PASSWORD = "/ZigbeeUsers/UpdatePassword";

        /// <summary>
        /// 更新用户名
        /// </summary>
        private const string UPDATE_USER_NAME = "/ZigbeeUsers/UpdateUserName";

        /// <summary>
        /// 得到家庭与网关
        /// </summary>
        private const string GET_HOME_GATEWAY = "/App/GetSingleHomeGatewayPagger";

        /// <summary>
        /// 得到子用户信息
        /// </summary>
        private const string GET_SUB_ACCOUNT = "/ZigbeeUsers/GetSubAccountInfo";

        /// <summary>
        /// 获取子用户ByDistributedMark
        /// </summary>
        private const string GET_SUB_ACCOUNT_BY_DISTRIBUTED_MARK = "/ZigbeeUsers/GetSubAccountByDistributedMark";

        /// <summary>
        /// 得到用户信息
        /// </summary>
        private const string GET_ACCOUNT = "/ZigbeeUsers/GetAccountInfo";

        /// <summary>
        /// Request paths are the outer keys of the table, and a path passed to GetMsgByRequestName
        /// must match one of these strings exactly, since a string Dictionary compares ordinally
        /// and case-sensitively by default.
        /// </summary>
        private const string GET_HOME_PAGER = "/App/GetHomePager";

        private const string APP_UPDATE_HOME_APP_GATEWAY_NAME = "/App/UpdateHomeAppGatewayName";

        private const string GET_HOME_DATA_BACKUP_UP_LOAD_LIST_PAGGER = "/App/GetHomeDataBackupUploadListPagger";

        private const string GET_SHARED_HOME_API_CONTROL = "/App/GetSharedHomeApiControl";

        #endregion

        #region 码值
        /// <summary>
        /// Status code strings are the inner keys and must match the code passed in exactly,
        /// including case.
        /// </summary>
        private const string STATUS_CODE_PARAMETER_OR_EMPTY = "ParameterOrEmpty";
        private const string STATUS_CODE_NO_LOGIN = "NoLogin";
        private const string STATUS_CODE_SUBACCOUNT_NO_OPERATOR = "SubAccountNoOperator";
        private const string STATUS_CODE_BINDING_GATEWAY_EXixts = "BindGatewaysExists";
        private const string STATUS_CODE_NO_EXIST = "NoExist";
        private const string STATUS_CODE_EXIST = "Exist";
        private const string STATUS_CODE_FAIL = "Fail";
        private const string STATUS_CODE_BeRestrict = "BeRestrict";
        private const string STATUS_CODE_AccountNoExists = "AccountNoExists";
        private const string STATUS_CODE_SameAccount = "SameAccount";
        private const string STATUS_CODE_NoAddMainAccount = "NoAddMainAccount";

        private const string STATUS_CODE_NO_RECORD = "NoRecord";
        /// <summary>
        /// Has the same value as STATUS_CODE_EXIST, so both name one key, and writing either for a
        /// path overwrites the other.
        /// </summary>
        private const string STATUS_CODE_Exist = "Exist";
        private const string STATUS_CODE_BackupClassIdNoIsYou = "BackupClassIdNoIsYou";
        private const string STATUS_CODE_CurrentHomeExixtsGatewayBind = "CurrentHomeExixtsGatewayBind";
        private const string STATUS_CODE_NewPasswordAndOldPasswordEqual = "NewPasswordAndOldPasswordEqual";
        private const string STATUS_CODE_OldPwdNoYes = "OldPwdNoYes";
        private const string STATUS_CODE_ZbAppBackTypeEntityBackupNameExists = "ZbAppBackTypeEntityBackupNameExists";
        private const string STATUS_CODE_NetworkError = "NetworkError";
        private const string STATUS_CODE_HomeIdAndTokenNoConsistent = "HomeIdAndTokenNoConsistent";

        #endregion

        /// <summary>
        /// Outer key is the request path, inner key is the status code, and the value is the ID
        /// passed to Language.StringByID; null until InitAllMsg runs.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> dicMsg;

        /// <summary>
        /// Replaces the whole table with a new one, so calling it again discards earlier entries.
        /// Indexer assignment overwrites rather than throwing on a repeated key, so if a code is
        /// set twice for a path, the later line wins.
        /// </summary>
        public void InitAllMsg()
        {
            dicMsg = new Dictionary<string, Dictionary<string, int>>();

            // requestName is reused as the current outer key, and each block's writes go to the
            // path most recently assigned to it.
            string requestName = QUERY_BINDING_GATEWAY;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_BINDING_GATEWAY_EXixts] = 18004;


            requestName = QUERY_BINDING_CHILD;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_NO_EXIST] = 18005;
            dicMsg[requestName][STATUS_CODE_EXIST] = 18006;
            dicMsg[requestName][STATUS_CODE_FAIL] = 18003;
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            // Here BeRestrict maps to the same ID that other paths use for SubAccountNoOperator;
            // several codes may share one message ID.
            dicMsg[requestName][STATUS_CODE_BeRestrict] = 18009; //被限制被邀请
            dicMsg[requestName][STATUS_CODE_AccountNoExists] = 18010; //无邀请不存在的账号 
            dicMsg[requestName][STATUS_CODE_SameAccount] = 18050; //此账户已是普通账户无法邀请 
            dicMsg[requestName][STATUS_CODE_NoAddMainAccount] = 18051; //子账号不能邀请主账号


            //添加，修改，删除 网关别名
            requestName = ADD_GATEWAY_REMARK;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_Exist] = 18043;


            requestName = DELETE_GATEWAY_REMARK;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_BackupClassIdNoIsYou] = 18042;

            requestName = DELETE_HOME;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_CurrentHomeExixtsGatewayBind] = 18046;


            //修改当前房子的 Mac 
            requestName = UPDATE_HOME_MAC;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;

            //修改当前房子
            requestName = UPDATE_HOME;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_Exist] = 18039;

            //添加 房子
            requestName = HOME_ADD;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_Exist] = 18040;


            //子账号删除
            requestName = DELETED_SUBACCOUNT;
            // Only one code is mapped for this path, so any other code outside the generic ones
            // handled in GetMsgByRequestName yields the "ERROR: " fallback.
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_NO_EXIST] = 18012; //子账户不存在


            requestName = GET_HOME_DATA_BACK_UP_PAGER;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;

            //子账号修改密码
            requestName = UPDATE_PASSWORD;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_NewPasswordAndOldPasswordEqual] = 18025;
            dicMsg[requestName][STATUS_CODE_OldPwdNoYes] = 18026;
            dicMsg[requestName][STATUS_CODE_FAIL] = 18003;
            dicMsg[requestName][STATUS_CODE_AccountNoExists] = 18024;


            requestName = UPDATE_USER_NAME;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_AccountNoExists] = 18024;


            requestName = GET_HOME_GATEWAY;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;


            requestName = GET_SUB_ACCOUNT;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_AccountNoExists] = 18024;
            // This path gets an empty inner dictionary: the table knows it but maps no code, so
            // every non-generic code gives the "ERROR: " fallback.
            requestName = GET_SUB_ACCOUNT_BY_DISTRIBUTED_MARK;
            dicMsg[requestName] = new Dictionary<string, int>();


            requestName = GET_ACCOUNT;
            dicMsg[requestName] = new Dictionary<string, int>();
            // AccountNoExists maps to 18034 here but to 18024 for the password, user name and
            // sub-account paths; IDs are chosen per path, not per code.
            dicMsg[requestName][STATUS_CODE_AccountNoExists] = 18034;
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;


            requestName = GET_HOME_PAGER;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;

            requestName = APP_UPDATE_HOME_APP_GATEWAY_NAME;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_SUBACCOUNT_NO_OPERATOR] = 18009; //子账号无权操作
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_BackupClassIdNoIsYou] = 18042;
            dicMsg[requestName][STATUS_CODE_ZbAppBackTypeEntityBackupNameExists] = 18043;


            requestName = GET_HOME_DATA_BACKUP_UP_LOAD_LIST_PAGGER;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            dicMsg[requestName][STATUS_CODE_NO_RECORD] = 18041;
            dicMsg[requestName][STATUS_CODE_BackupClassIdNoIsYou] = 18042;

            requestName = GET_SHARED_HOME_API_CONTROL;
            dicMsg[requestName] = new Dictionary<string, int>();
            dicMsg[requestName][STATUS_CODE_PARAMETER_OR_EMPTY] = 18035;
            dicMsg[requestName][STATUS_CODE_NO_LOGIN] = 18036;
            // Literal keys are used instead of constants; InsufficientAuthority is also resolved
            // for every path in GetMsgByRequestName, to the same ID.
            dicMsg[requestName]["NoPermission"] = 18009;
            dicMsg[requestName]["InsufficientAuthority"] = 18009;
            dicMsg[requestName][STATUS_CODE_FAIL] = 18003; 
        }

        /// <summary>
        /// Checks run in order: IgnoreError, then seven codes matched for any path, then the table
        /// entry for path and code, then the fallback text. For example,
        /// "/ZigbeeUsers/BindSubAccount" with "SameAccount" passes the generic checks, finds 18050
        /// in the table and returns Language.StringByID(18050); the same path with an unmapped code
        /// "X" returns "ERROR: X".
        /// </summary>
        public string GetMsgByRequestName(string requestName, string statuCode)
        {
            if (IgnoreError)
            {
                return null;
            }
            // These codes resolve to one message whatever requestName is, ahead of the per-path
            // table, so they work even for paths the table does not list.
            if (statuCode == STATUS_CODE_PARAMETER_OR_EMPTY)
            {
                return Language.StringByID(18035);
            }
            else if (statuCode == STATUS_CODE_NO_LOGIN)
            {
                return Language.StringByID(18036);
            }
            else if (statuCode == STATUS_CODE_FAIL)
            {
                return Language.StringByID(18003);
            }
            else if (statuCode == STATUS_CODE_NetworkError)
            {
                // NetworkError has no entry in the table, so this branch is its only mapping, and
                // it uses a named resource ID.
                return Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.FailureToServer);
            }
            else if (statuCode == STATUS_CODE_HomeIdAndTokenNoConsistent)
            {
                return Language.StringByID(18052);
            }
            else if (statuCode == "InsufficientAuthority")
            {
                return Language.StringByID(18009);
            }
            else if (statuCode == "NoRecord")
            {
                return Language.StringByID(18041);
            }

            // Both levels are checked before indexing, so an unknown path or code falls through
            // instead of throwing KeyNotFoundException. This line needs InitAllMsg to have run,
            // and a null requestName makes ContainsKey throw ArgumentNullException.
            if (dicMsg.ContainsKey(requestName) && dicMsg[requestName].ContainsKey(statuCode))
            {
                return Language.StringByID(dicMsg[requestName][statuCode]);
            }
            // The fallback keeps the raw code visible, for example "ERROR: Timeout" for the code
            // "Timeout".
            return "ERROR: " + statuCode;
        }

        /// <summary>
        /// Looks up the text on the calling thread, then queues an alert with that text and a Close
        /// button on the main thread; an exception thrown during the lookup or the scheduling is
        /// swallowed, so the caller never sees it and no alert appears.
        /// </summary>
        public void ShowErrorInfoAlter(string requestName, string statuCode)
        {
            try
            {
                string mes = GetMsgByRequestName(requestName, statuCode);
                // A null message, as returned while IgnoreError is set, queues no alert.
                if (null == mes)
                {
                    return;
                }
                // The lambda captures mes, so the alert shows the text resolved before the hop to
                // the main thread.
                Application.RunOnMainThread(() => {
                    new Alert("", mes, Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close)).Show();
                });
            }
            catch { }
        }
    }
}
