/*
 * Named playlist: a list name and its music entries, both initialized so neither starts null.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    [Serializable]
    public class ListInfo
    {
        public string ListName = string.Empty;
        public List<MusicInfo> MusicInfoList = new List<MusicInfo>();
    }
}
