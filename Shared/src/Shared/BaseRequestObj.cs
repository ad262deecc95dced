using System;

namespace Shared
{
    /// <summary>
    /// Body of a home/gateway API request that carries the login token.
    /// </summary>
    [Serializable]
    public class BaseRequestObj
    {
        public string LoginAccessToken;
    }

    /// <summary>
    /// Body of a request without a token (the Alexa objects); the user is named in the body.
    /// </summary>
    [Serializable]
    public class BaseNoTokenObj
    {
    }

    /// <summary>
    /// Request on one home. IsOtherAccountCtrl starts true for a home shared by another account
    /// (UserConfig.IsAdministrator, the current home's IsOthreShare): the callers then send to
    /// the master account's base URL with its token.
    /// </summary>
    [Serializable]
    public class BaseAccountCtrlObj : BaseRequestObj
    {
        public string HomeId;
        public bool IsOtherAccountCtrl = UserConfig.IsAdministrator;
    }

    [Serializable]
    public class PageSettingObj
    {
        public int Page;
        public int PageSize;
    }

    /// <summary>
    /// Push registration id (SignOut, ClearMessage).
    /// </summary>
    [Serializable]
    public class RegIDObj
    {
        public string RegID;
    }

    /// <summary>
    /// Registers this phone's push id for the account; UserMode is MainPage.PushUserMode.
    /// </summary>
    [Serializable]
    public class AddRegIDObj
    {
        public string RegID;
        public string Alias;
        public string Account;
        public int UserMode;
    }
}
