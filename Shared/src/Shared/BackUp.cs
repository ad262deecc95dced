/*
 * Holds a named backup with the list of file names it covers, marked serializable.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    [Serializable]
    public class Backup
    {
        public string BackupName;
        public readonly List<string> BackupFileList = new List<string>();

        public static string GlobalBakeupFile = "Backup_File";
    }
}
