/*
 * MusicInfo subtype that also wraps another MusicInfo and carries a playurl flag, which defaults
 * to true.
 */
using System;

namespace Shared
{
    [Serializable]
    public class TidalMusicInfo : MusicInfo
    {
        public MusicInfo MusicInfo = null;
        public bool playurl = true; //用于区分歌曲和歌单等
    }
}
