namespace ON
{
    /// <summary>
    /// Adds the shared member's fields. Unlike the inherited ones, these new strings default to
    /// null, not empty.
    /// </summary>
    public class ShareMemberConnMqttInfoObj : GetConnMqttInfoObj
    {
        /// <summary>
        /// 主账号的distributedMark
        /// </summary>
        public string MainUserDistributedMark;
        /// <summary>
        /// 根据账号和密码匹配的家庭id
        /// </summary>
        public string HomeId;
        /// <summary>
        /// 是否已经重定向到指定emq服务器 了
        /// </summary>
        public bool IsRedirectSelectEmqServer;
    }
}
