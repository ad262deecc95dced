/*
 * Holds a player's reported state as strings, each with a placeholder default. IsMute is worked
 * out from vol alone.
 */
using System;

namespace Shared
{
    [Serializable]
    public class A31PlayStatus
    {
        /// <summary>
        /// Compares text, not numbers: true only for the exact string "0", which is also the
        /// default, so "00" reads as not muted.
        /// </summary>
        public bool IsMute
        {
            get
            {
                return vol == "0";
            }
        }
        public string type = "0";

        public string ch = "0";

        public string mode = "0";

        public string loop = "0";

        /// <summary>
        /// play: stop:
        /// </summary>
        public string status = "stop";

        public string curpos = "0";

        public string totlen = "0";

        public string Title = "Unkonw";

        public string Artist = "Unkonw";

        public string Album = "Unkonw";

        public string plicount = "0";

        public string plicurr = "0";

        public string vol = "0";
        public string Source = "0";
        public string TrackURL = "";
        public string playSource = "";
    }
}
