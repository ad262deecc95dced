/*
 * Logic module device holding a one-byte area ID and area scene ID.
 */
using System;
namespace Shared
{
    [Serializable]
    public class LogicModule : Common
    {
        public byte AreaID;
        public byte AreaSceneID;

        public LogicModule()
        {
            Type = DeviceType.LogicModule;
        }
	}
}
