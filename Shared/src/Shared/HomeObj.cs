using System;
using System.Collections.Generic;

namespace Shared
{
    #region 家庭列表
    /// <summary>
    /// GetHomePager request: { ReqDto: { LoginAccessToken } }.
    /// </summary>
    [Serializable]
    public class GetHomePagerObj
    {
        public HomePagerReq ReqDto = new HomePagerReq();
    }

    [Serializable]
    public class HomePagerReq : BaseRequestObj
    {
    }

    /// <summary>
    /// GetHomePager reply: one page of homes.
    /// </summary>
    [Serializable]
    public class ResidenceRes
    {
        public List<RegionInfoRes> PageData = new List<RegionInfoRes>();
    }

    /// <summary>
    /// A home (region) of the account, as the cloud lists it and UserConfig keeps it.
    /// IsOthreShare marks a home shared by another (main) account, MainUserDistributedMark.
    /// </summary>
    [Serializable]
    public class RegionInfoRes
    {
        public string Id;
        public string Name;
        public string MAC;
        public bool IsOthreShare;
        public string MainUserDistributedMark;
        public List<HomeGateways> HomeGateways = new List<HomeGateways>();
    }

    [Serializable]
    public class HomeGateways
    {
        public string GatewayUniqueId;
    }

    /// <summary>
    /// The current home as the local HTTP listener hands it to the PC tool (GetHomeInfo), and
    /// as the tool's upload leaves it in the temporary home folder (file "HomeInfo").
    /// </summary>
    [Serializable]
    public class HomeInfo
    {
        public string AccountString;
        public string Id;
        public string Name;
        public string MAC;
        public bool IsOthreShare;
    }
    #endregion

    #region 添加、修改、删除家庭
    [Serializable]
    public class AddHomeAndBindMacObj : BaseRequestObj
    {
        public string HomeName;
        public string Mac;
    }

    [Serializable]
    public class EditHomeObj : BaseAccountCtrlObj
    {
        public string Name;
    }

    [Serializable]
    public class EditHomeMacObj : BaseRequestObj
    {
        public string HomeId;
        public string Mac;
    }

    /// <summary>
    /// ResponseData of AddHomeAndBindMac / EditHomeMac: the new home's HomeId on success; with
    /// StateCode GatewayYesBind, the Account the gateway is bound to.
    /// </summary>
    [Serializable]
    public class EditHomeMacORes
    {
        public string Account;
        public string HomeId;
    }

    [Serializable]
    public class DelHomeObj : BaseRequestObj
    {
        public string HomeId;
    }
    #endregion

    #region 共享家庭
    /// <summary>
    /// Asks for the token and base URL to control home SharedHid of main account MainAccountId.
    /// </summary>
    [Serializable]
    public class GetSharedHomeApiControlObj : BaseRequestObj
    {
        public string MainAccountId;
        public string SharedHid;
    }

    [Serializable]
    public class MemberAdministratorResult
    {
        public string RequestToken;
        public string RequestBaseUrl;
    }
    #endregion

    #region 子账号
    [Serializable]
    public class SubAccountNewRes
    {
        public string Account;
        public string SubAccountDistributedMark;
    }

    /// <summary>
    /// DistributedMark is the home's Id.
    /// </summary>
    [Serializable]
    public class GetSubAccountByDistributedMarkObj
    {
        public string DistributedMark;
    }

    /// <summary>
    /// Invites account SubAccount to home HouseDistributedMark.
    /// </summary>
    [Serializable]
    public class BindSubAccountObj
    {
        public string HouseDistributedMark;
        public string SubAccount;
    }

    /// <summary>
    /// Removes sub-account SubAccount (its SubAccountDistributedMark) from the home.
    /// </summary>
    [Serializable]
    public class DeletedSubAccountObj
    {
        public string HouseDistributedMark;
        public string SubAccount;
    }
    #endregion
}
