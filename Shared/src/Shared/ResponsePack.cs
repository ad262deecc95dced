using System;

namespace Shared
{
    /// <summary>
    /// Reply of the account API (MainPage.RequestHttps): success is StateCode "SUCCESS";
    /// ErrorInfo is the server's text shown on failure.
    /// </summary>
    [Serializable]
    public class ResponsePack
    {
        public string StateCode;
        public string ErrorInfo;
        public object ResponseData;
    }

    /// <summary>
    /// Reply of the home/gateway API (MainPage.RequestHttpsNew and RequestHttpsNewBig); the
    /// callers compare StateCode upper-cased with "SUCCESS".
    /// </summary>
    [Serializable]
    public class ResponsePackNew
    {
        public string StateCode;
        public object ResponseData;
    }

    /// <summary>
    /// StateCode names compared by name (ToString()).
    /// </summary>
    public enum ReponseState
    {
        Success
    }

    public enum ErrorCode
    {
        GatewayYesBind
    }
}
