using System;
using System.Text;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared
{
    /// <summary>
    /// The signed-in cloud account, kept as JSON in the GlobalRegisterFile file.
    /// Filled from the Login reply (UserLoginRes) and the account and MD5 password the user typed.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public static string GlobalRegisterFile = "Register_File";

        /// <summary>
        /// A session lasts this many days from LastTime; a failed re-login backdates LastTime by
        /// this span and a logout sets it to DateTime.MinValue.
        /// </summary>
        const int LoginValidDays = 30;

        public string ID;
        public string MasterID;
        public int AccountType;
        public string AccountString;
        /// <summary>
        /// MD5 hex of the password, as sent to Login.
        /// </summary>
        public string Password;
        public DateTime LastTime;
        public string AllVisionRegisterDevUserNameGuid;
        public string EmqServerId;

        /// <summary>
        /// True while LastTime lies less than LoginValidDays back.
        /// </summary>
        [JsonIgnore]
        public bool IsLogin
        {
            get
            {
                return LastTime.AddDays(LoginValidDays) > DateTime.Now;
            }
        }

        /// <summary>
        /// The token sent as the Authorization header and as LoginAccessToken: Base64 of
        /// "account:MD5 password", the two values the Login request carries. It follows a
        /// password change (AccountModifyPassword stores the new MD5) without another login.
        /// </summary>
        [JsonIgnore]
        public string LoginTokenString
        {
            get
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes((AccountString ?? "") + ":" + (Password ?? "")));
            }
        }

        public void SaveUserInfo()
        {
            FileUtils.WriteFileByBytes(GlobalRegisterFile, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }
    }

    /// <summary>
    /// ResponseData of a successful Login.
    /// </summary>
    [Serializable]
    public class UserLoginRes
    {
        public string UserId;
        public string MainUserId;
        public int UserType;
        public string AllVisionRegisterDevUserNameGuid;
        public string EmqServerId;
    }
}
