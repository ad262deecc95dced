/*
 * Holds a multiroom group's slave count as text together with a list of slave entries. Each entry
 * is a set of strings initialized to empty, so none starts null.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    [Serializable]
    public class Slaves
    {
        public Slaves()
        {
        }
        /// <summary>
        /// Stored as text; this code never updates it from slave_list, so callers must keep the two
        /// in step.
        /// </summary>
        public string slaves = "0";
        public List<Slave> slave_list = new List<Slave>();
    }

    [Serializable]
    public class Slave
    {
        public string name = string.Empty;
        public string mask = string.Empty;
        public string volume = string.Empty;
        public string mute = string.Empty;
        public string channel = string.Empty;
        public string ip = string.Empty;
        public string version = string.Empty;
        public string uuid = string.Empty;
    }
}
