/*
 * Serializable song entry with two text fields, Songname and zhuanji.
 */
using System;

namespace Shared
{
    [Serializable]
    public class Music
    {
        public string Songname;/// 歌曲名
        public string zhuanji;//*专辑
    }
}
