/*
 * Pairs a number string with a name string for serialized lists.
 */
using System;

namespace Shared
{
    [Serializable]
    public class KeyAndValue
    {
        public string number;
        public string name;
    }
}
