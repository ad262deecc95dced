/*
 * A single server message record: id, text, type and timestamp.
 */
using System;

namespace Shared
{
    [Serializable]
    public class RemoteInfoMsg
    {
        public long MsgID;
        public string Msg;
        public string MsgType;
        public DateTime MsgTime;
    }
}
