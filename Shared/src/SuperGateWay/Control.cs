/*
 * Requests directory listings and file contents from a gateway, and writes or deletes scene and
 * logic files there, over a request/response byte protocol. Each request is wrapped in a
 * PacketInfo and passed to addPacketInfo. That method queues the packet for one background worker
 * thread and blocks the caller until the packet's ManualResetEvent is set. The worker hands
 * packets to sendData one at a time, in queue order. sendData resends the packet on a fixed
 * timetable until it is finished or out of retries. Callers then read ResponeBytes, where null
 * means no usable response. Scene and logic writes run inside Task.Run, so the caller does not
 * wait for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;

namespace SuperGateWay
{
    public class Control
    {
        /// <summary>
        /// FIFO of packets waiting for the worker thread. Callers add to it and the worker takes
        /// from it, both under controlLock.
        /// </summary>
        static Queue<PacketInfo> controlList = new Queue<PacketInfo>();
        /// <summary>
        /// The single worker that drains controlList. It is null while no worker exists and is read
        /// and written only under controlLock.
        /// </summary>
        static Thread sendThread;
        /// <summary>
        /// Guards both controlList and sendThread, so that two callers cannot each start a worker.
        /// </summary>
        static readonly object controlLock = new object();
        /// <summary>
        /// Returns one entry per line of a gateway directory listing, or null when a response is
        /// missing or parsing throws. It first asks for the entry count, then requests batches
        /// starting at entry 1 until the count is reached. Each call blocks on addPacketInfo, so a
        /// listing costs at least count+1 round trips in sequence when every reply carries one
        /// entry.
        /// </summary>
        public static List<string> GetFileNameList(string path)
        {
            #region 获取文件大小
            int count;

            // Request layout: command byte, four index bytes, the UTF-8 path, then one zero byte.
            // The zero byte is left over because the array is one byte longer than the copied
            // data.
            byte[] pathBytes = Encoding.UTF8.GetBytes(path);
            byte[] request = new byte[1 + 4 + pathBytes.Length + 1];
            // Index bytes 1 to 4 are left at zero in this first request, and its reply is read
            // only for the total count.
            request[0] = 0x06;
            Array.Copy(pathBytes, 0, request, 5, pathBytes.Length);
            PacketInfo packetInfo = new PacketInfo()
            {
                Command = 0x06,
                Buffer = request,
                FileBytes = null,
            };
            // Blocks until the worker has finished with this packet, whether it was answered,
            // timed out or failed.
            addPacketInfo(packetInfo);
            if (packetInfo.ResponeBytes == null)
                return null;

            // The count is a big-endian 16-bit value in response bytes 3 and 4. For example, 0x01
            // and 0x02 give 1*256 + 2 = 258 entries.
            count = packetInfo.ResponeBytes[4] + packetInfo.ResponeBytes[3] * 0x100;
            #endregion

            try
            {
                #region 读取文件

                // Entries are numbered from 1, so the loop keeps going while currentIndex is at
                // most count.
                int currentIndex = 1;
                List<byte> strList = new List<byte>();
                // Worked case: count 3, with each reply reporting one entry. Requests go out for
                // indexes 1, 2 and 3, currentIndex reaches 4, and the loop stops.
                while (currentIndex < count + 1)
                {
                    byte[] pathBytes1 = Encoding.UTF8.GetBytes(path);
                    byte[] request1 = new byte[1 + 4 + pathBytes1.Length + 1];
                    request1[0] = 0x06;
                    // The 1-based starting entry is written big-endian into request bytes 1 and 2.
                    // Bytes 3 and 4 stay zero.
                    request1[1] = (byte)(currentIndex / 0x100);
                    request1[2] = (byte)(currentIndex % 0x100);
                    Array.Copy(pathBytes1, 0, request1, 5, pathBytes1.Length);
                    PacketInfo packetInfo1 = new PacketInfo()
                    {
                        Command = 0x06,
                        Buffer = request1,
                        FileBytes = null,
                    };
                    addPacketInfo(packetInfo1);
                    if (packetInfo1.ResponeBytes == null)
                        return null;

                    // Response bytes 3 and 4 (big-endian) say how many entries this reply carried.
                    // That number moves the start index of the next request.
                    currentIndex += packetInfo1.ResponeBytes[4] + packetInfo1.ResponeBytes[3] * 0x100;
                    // Payload bytes begin at the offset equal to the request length. Everything
                    // before that offset is treated as the reply header.
                    for (int i = packetInfo1.Buffer.Length; i < packetInfo1.ResponeBytes.Length; i++)
                        strList.Add(packetInfo1.ResponeBytes[i]);
                }
                // The listing is decoded as UTF-8, the same encoding used for the paths.
                var sr = new StringReader(Encoding.UTF8.GetString(strList.ToArray()));
                string line = null;
                List<string> fileLIst = new List<string>();
                // StringReader.ReadLine splits on CR, LF or CRLF. An empty payload therefore gives
                // an empty list, not null.
                while ((line = sr.ReadLine()) != null)
                    fileLIst.Add(line);
                sr.Close();
                return fileLIst;

                #endregion

            }
            catch
            {
                // Any exception during batching or decoding makes the whole listing null, and no
                // partial list is returned.
                return null;
            }
        }


        #region 读取文件
        /// <summary>
        /// Downloads a gateway file as a UTF-8 string. First a size request, then chunk reads by
        /// byte offset until the size is reached, then a closing request. It returns null when a
        /// size or chunk response is missing or an exception is thrown.
        /// </summary>
        public static string GetFile(string filePath)
        {
            #region 获取文件大小
            uint count;

            byte[] filePathBytes = Encoding.UTF8.GetBytes(filePath);
            // Same layout as the listing request: command byte, four zero bytes, the UTF-8 path,
            // and a trailing zero byte.
            byte[] request = new byte[1 + 4 + filePathBytes.Length + 1];
            request[0] = 0x03;
            Array.Copy(filePathBytes, 0, request, 5, filePathBytes.Length);
            PacketInfo packetInfo = new PacketInfo()
            {
                Command = 0x03,
                Buffer = request,
                FileBytes = null,
            };
            // The size request must come first, because the chunk requests carry only an offset
            // and no path.
            addPacketInfo(packetInfo);
            if (packetInfo.ResponeBytes == null)
                return null;

            // Total file size as a big-endian 32-bit value in response bytes 1 to 4. For example,
            // 00 00 01 2C gives 300 bytes.
            count = packetInfo.ResponeBytes[4] + packetInfo.ResponeBytes[3] * 0x100U + packetInfo.ResponeBytes[2] * 0x100U * 0x100U + packetInfo.ResponeBytes[1] * 0x100U * 0x100U * 0x100U;
            #endregion

            try
            {
                #region 读取文件

                // A byte offset into the file, starting at 0. In the comparison with the uint
                // count, both sides are promoted to long.
                int currentIndex = 0;
                List<byte> strList = new List<byte>();
                while (currentIndex < count)
                {
                    // Chunk request: command byte, big-endian 32-bit offset in bytes 1 to 4, then
                    // the fixed bytes 0x04 and 0x00 in bytes 5 and 6.
                    byte[] request1 = new byte[7];
                    request1[0] = 0x04;
                    // Offset 300 (0x0000012C), for example, is written as 00 00 01 2C.
                    request1[1] = (byte)((currentIndex >> 24) & 0xff);
                    request1[2] = (byte)((currentIndex >> 16) & 0xff);
                    request1[3] = (byte)((currentIndex >> 8) & 0xff);
                    request1[4] = (byte)((currentIndex >> 0) & 0xff);
                    // These two bytes are sent unchanged with every chunk request.
                    request1[5] = 0x04;
                    request1[6] = 0x00;
                    PacketInfo packetInfo1 = new PacketInfo()
                    {
                        Command = 0x04,
                        Buffer = request1,
                        FileBytes = null,
                    };
                    addPacketInfo(packetInfo1);
                    if (packetInfo1.ResponeBytes == null)
                        return null;

                    // Response bytes 5 and 6 (big-endian) give the length of this chunk, and that
                    // length moves the offset forward. For a 300-byte file read in 256-byte
                    // chunks, the offsets are 0, then 256, then 300, where the loop ends.
                    currentIndex += packetInfo1.ResponeBytes[6] + packetInfo1.ResponeBytes[5] * 0x100;
                    // Chunk data starts right after the 7-byte request header echoed in the
                    // response.
                    for (int i = packetInfo1.Buffer.Length; i < packetInfo1.ResponeBytes.Length; i++)
                        strList.Add(packetInfo1.ResponeBytes[i]);
                }

                // Sent after the last chunk. Its response is not inspected, so it does not affect
                // the return value.
                PacketInfo packetInfo2 = new PacketInfo()
                {
                    Command = 0x05,
                    Buffer = new byte[] { 0x05 },
                    FileBytes = null,
                };
                addPacketInfo(packetInfo2);


                // The gathered chunks are joined in request order before decoding, so a multi-byte
                // UTF-8 character split across chunks still decodes correctly.
                return Encoding.UTF8.GetString(strList.ToArray());

                #endregion

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Queues a packet for the worker thread and blocks the calling thread until that packet is
        /// released. Because one worker sends packets one at a time, requests from different
        /// callers never overlap on the wire and go out in arrival order. Calling this on the
        /// worker thread itself would block the only thread that can release the packet.
        /// </summary>
        public static void addPacketInfo(PacketInfo packetInfo)
        {
            // The event is reset here, before the packet is queued, and then waited on until
            // sendData sets it.
            packetInfo.ManualResetEvent.Reset();
            // Enqueueing and the check for a running worker happen under one lock, so at most one
            // worker is started per empty-thread state.
            lock (controlLock)
            {
                controlList.Enqueue(packetInfo);
                // A worker is created only when none exists. Later calls just add to the queue
                // that the existing worker is already polling.
                if (sendThread == null)
                {
                    // Worker loop: take the next packet, run sendData (which sets the packet's
                    // event), pause 10 ms, and repeat.
                    sendThread = new Thread(() => 
                    {
                        while (true)
                        {
                            PacketInfo packet = null;
                            try
                            {
                                // On an empty queue, Dequeue throws InvalidOperationException. The
                                // catch below then has no packet to release, so the worker just
                                // sleeps and polls again.
                                lock (controlLock)
                                    packet = controlList.Dequeue();
                                // The loop ends only if a null entry was queued. After that,
                                // sendThread is cleared so the next caller starts a new worker.
                                if(packet == null)
                                    break;

                                // sendData sets the event itself on normal completion. The catch
                                // below covers the case where it throws before reaching that
                                // point.
                                sendData(packet);
                            }
                            catch
                            {
                                // Releases the waiting caller if sending failed, so it is not
                                // blocked forever. ResponeBytes then holds whatever was set before
                                // the failure, possibly null.
                                if (packet != null)
                                    packet.ManualResetEvent.Set();
                            }
                            // Also paces the polling when the queue is empty, capping idle checks
                            // at about one every 10 ms.
                            Thread.Sleep(10);
                        }
                        // Clearing sendThread under the lock lets a later addPacketInfo start a
                        // fresh worker.
                        lock (controlLock)
                            sendThread = null;
                    });
                    sendThread.Start();
                }
            }
            // The caller waits here with no timeout. How long it waits depends on sendData's retry
            // timetable and upload wait.
            packetInfo.ManualResetEvent.WaitOne();
        }
        #endregion

        #region 设备管理----------------------------
        /// <summary>
        /// Lists device entries stored under "/device". Each returned line is used by
        /// GetDeviceByUID as the file name without ".json".
        /// </summary>
        public static List<string> GetDevicesUidList()
        {
            return GetFileNameList("/device");
        }

        /// <summary>
        /// Reads "/device/&lt;uid&gt;.json" as text. The uid is inserted into the path exactly as
        /// given.
        /// </summary>
        public static string GetDeviceByUID(string uid)
        {
            return GetFile("/device/" + uid + ".json");
        }
        #endregion ------------------------------
        #region sonos音乐管理--------------------------------
        /// <summary>
        /// Each of the following sonos helpers pairs a listing under one directory with a reader
        /// for "&lt;dir&gt;/&lt;name&gt;.json" in the same directory.
        /// </summary>
        public static List<string> getsonosLikeList()
        {
            return GetFileNameList("/sonos/favorite");
        }

        /// <summary>
        /// Returns the JSON text of one favorite list, or null if the read fails.
        /// </summary>
        public static string getsonosLikeSongs(string listName)
        {
            return GetFile("/sonos/favorite/" + listName+ ".json");
        }

        /// <summary>
        /// Lists entries under "/sonos/playLists".
        /// </summary>
        public static List<string> getsonosMyList()
        {
            return GetFileNameList("/sonos/playLists");
        }

        /// <summary>
        /// Reads "/sonos/playLists/&lt;listName&gt;.json".
        /// </summary>
        public static string getsonosMySongs(string listName)
        {
            return GetFile("/sonos/playLists/" + listName + ".json");
        }

        /// <summary>
        /// Lists entries under "/sonos/warningTone".
        /// </summary>
        public static List<string> getsonosLocalList()
        {
            return GetFileNameList("/sonos/warningTone");
        }

        /// <summary>
        /// Reads "/sonos/warningTone/&lt;listName&gt;.json".
        /// </summary>
        public static string getsonosLocalSongs(string listName)
        {
            return GetFile("/sonos/warningTone/" + listName + ".json");
        }
        #endregion
        #region 情景相关-----------------

        /// <summary>
        /// Lists scene entries under "/scene".
        /// </summary>
        public static List<string> getSceneList()
        {
            return GetFileNameList("/scene");
        }

        /// <summary>
        /// Reads "/scene/&lt;uid&gt;.json". AppendScene writes to "/scene/&lt;uid as uppercase
        /// hex&gt;.json", so this uid string must use the same hex form to find that file.
        /// </summary>
        public static string getSceneByUID(string uid)
        {
            return GetFile("/scene/" + uid + ".json");
        }


        /// <summary>
        /// Rebuilds scene.objects from scene.deviceList, then uploads the serialized scene to
        /// "/scene/&lt;uid hex&gt;.json" on a background task. Afterwards it hands the scene to the
        /// action. Each object pairs an "sid" (a hex string from MakeSid) with a value copied from
        /// the device's keyValuePairs. The action is called right after the task starts, so it sees
        /// the rebuilt objects but not the result of the upload.
        /// </summary>
        public static void AppendScene(Scene scene, Action<Scene> action, string fileName = null)
        {
            // A null scene returns before the action runs, so the callback is skipped.
            if (scene == null)
                return;


            #region 保存情景
            //保存info信息
            scene.objects.Clear();

            // Devices are handled in list order, so objects appear in that order within each
            // device type and property.
            foreach (var node in scene.deviceList)
            {
                #region 空调
                // Each branch builds uid from MakeUid(0x01, 0x01, device number) and builds oid
                // from a per-type first byte, a per-property second byte and the loop. For
                // example, HVAC uses first byte 0x02 with properties 0x00 to 0x05.
                if (node.Type == DeviceType.HVAC)
                {
                    // The same uid is shared by every property of this device. Only the oid
                    // differs between properties.
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Each property is added only when its key is present, so a device with no
                    // recognized keys adds no objects.
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        uint oid = SuperCommon.MakeOid(0x02, 0x00, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Mode"))
                    {
                        //模式
                        uint oid = SuperCommon.MakeOid(0x02, 0x01, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Mode"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Speed"))
                    {
                        //风速
                        uint oid = SuperCommon.MakeOid(0x02, 0x02, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Speed"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Temperature"))
                    {
                        //温度
                        uint oid = SuperCommon.MakeOid(0x02, 0x03, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Temperature"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Scavenging"))
                    {
                        //换气
                        uint oid = SuperCommon.MakeOid(0x02, 0x04, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Scavenging"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("ambienTtemperature"))
                    {
                        //室内温度
                        uint oid = SuperCommon.MakeOid(0x02, 0x05, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["ambienTtemperature"] }
                        });
                    }
                }
                #endregion
                #region 灯
                else if (node.Type == DeviceType.LightSwitch)
                {
                    //灯
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // For single-property types like this one, the oid is built once before the
                    // key check.
                    uint oid = SuperCommon.MakeOid(0x06, 0x00, node.LoopID);
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                }
                else if (node.Type == DeviceType.LightDimming)
                {
                    //调光灯
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    uint oid = SuperCommon.MakeOid(0x06, 0x01, node.LoopID);
                    // Dimmable lights store only the Brightness key, under second byte 0x01. The
                    // on/off Power key of switch lights is not read here.
                    if (node.keyValuePairs.ContainsKey("Brightness"))
                    {
                        //亮度
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Brightness"] }
                        });
                    }
                }
                #endregion
                #region 窗帘
                else if (node.Type == DeviceType.CurtainModel)
                {
                    //电动窗帘
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Curtain branches read their key without a ContainsKey check, so the key must
                    // be present in keyValuePairs.
                    uint oid = SuperCommon.MakeOid(0x05, 0x00, node.LoopID);
                    scene.objects.Add(new Dictionary<string, object>
                    {
                        { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                        { "value",node.keyValuePairs["Power"] }
                    });
                }
                else if (node.Type == DeviceType.CurtainRoller)
                {
                    //罗马杆
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    uint oid = SuperCommon.MakeOid(0x05, 0x01, node.LoopID);
                    // The roller curtain stores its Brightness value under first byte 0x05,
                    // property 0x01.
                    scene.objects.Add(new Dictionary<string, object>
                    {
                        { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                        { "value",node.keyValuePairs["Brightness"] }
                    });
                }
                #endregion
                #region 开关
                else if (node.Type == DeviceType.MechanicalSwitch)
                {
                    //机械开关
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    uint oid = SuperCommon.MakeOid(0x07, 0x00, node.LoopID);
                    // Mechanical switches write Power under first byte 0x07, property 0x00,
                    // without checking that the key exists.
                    scene.objects.Add(new Dictionary<string, object>
                            {
                                { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                                { "value",node.keyValuePairs["Power"] }
                            });
                }
                else if (node.Type == DeviceType.AutomaticSwitch)
                {
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    uint oid = SuperCommon.MakeOid(0x07, 0x01, node.LoopID);
                    // Automatic switches use first byte 0x07, property 0x01, and also require the
                    // Power key.
                    scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                }
                #endregion
                #region 新风
                else if (node.Type == DeviceType.FreshAir)
                {
                    //新风
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Fresh-air units use first byte 0x04, with properties 0x00 to 0x02 for Power,
                    // Mode and Speed.
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        uint oid = SuperCommon.MakeOid(0x04, 0x00, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Mode"))
                    {
                        //模式
                        uint oid = SuperCommon.MakeOid(0x04, 0x01, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Mode"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Speed"))
                    {
                        //风速
                        uint oid = SuperCommon.MakeOid(0x04, 0x02, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Speed"] }
                        });
                    }
                }
                #endregion
                #region 地暖
                else if (node.Type == DeviceType.FoolHeat)
                {
                    //地暖
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Floor heating uses first byte 0x03: Power under 0x00 and Temperature under
                    // 0x01.
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        uint oid = SuperCommon.MakeOid(0x03, 0x00, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Temperature"))
                    {
                        //温度
                        uint oid = SuperCommon.MakeOid(0x03, 0x01, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Temperature"] }
                        });
                    }
                }
                #endregion
                #region 门锁
                else if (node.Type == DeviceType.DoorLock)
                {
                    //门锁
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Door locks use first byte 0x0A, property 0x00.
                    uint oid = SuperCommon.MakeOid(0x0A, 0x00, node.LoopID);
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                }
                #endregion
                #region 干节点
                else if (node.Type == DeviceType.DryContact)
                {
                    //干节点
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Dry contacts use first byte 0x0E, property 0x00.
                    uint oid = SuperCommon.MakeOid(0x0E, 0x00, node.LoopID);
                    if (node.keyValuePairs.ContainsKey("Power"))
                    {
                        //开关
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Power"] }
                        });
                    }
                }
                #endregion
                #region 传感器
                else if (node.Type == DeviceType.Sensor)
                {
                    //传感器
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Sensors use first byte 0x09: Temperature under 0x00 and Brightness under
                    // 0x01.
                    if (node.keyValuePairs.ContainsKey("Temperature"))
                    {
                        //温度
                        uint oid = SuperCommon.MakeOid(0x09, 0x00, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Temperature"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Brightness"))
                    {
                        //亮度
                        uint oid = SuperCommon.MakeOid(0x09, 0x01, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Brightness"] }
                        });
                    }
                }
                #endregion
                #region 音乐面板
                else if (node.Type == DeviceType.MusicModel)
                {
                    //音乐面板
                    uint uid = SuperCommon.MakeUid(0x01, 0x01, SuperCommon.MakeDeviceNumber(node.SubnetID, node.DeviceID));
                    // Music panels use first byte 0x08. Their properties are numbered 0x00 to
                    // 0x03, then 0x05 and 0x06.
                    if (node.keyValuePairs.ContainsKey("Status"))
                    {
                        //开关
                        uint oid = SuperCommon.MakeOid(0x08, 0x00, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Status"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Volume"))
                    {
                        //音量
                        uint oid = SuperCommon.MakeOid(0x08, 0x01, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Volume"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Upper"))
                    {
                        //歌单
                        uint oid = SuperCommon.MakeOid(0x08, 0x02, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Upper"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Source"))
                    {
                        //音源
                        uint oid = SuperCommon.MakeOid(0x08, 0x03, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            { "value",node.keyValuePairs["Source"] }
                        });
                    }
                    // Mode is written under property 0x05. Property 0x04 is not produced by this
                    // branch.
                    if (node.keyValuePairs.ContainsKey("Mode"))
                    {
                        //模式
                        uint oid = SuperCommon.MakeOid(0x08, 0x05, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            {  "value",node.keyValuePairs["Mode"] }
                        });
                    }
                    if (node.keyValuePairs.ContainsKey("Index"))
                    {
                        //索引
                        uint oid = SuperCommon.MakeOid(0x08, 0x06, node.LoopID);
                        scene.objects.Add(new Dictionary<string, object>
                        {
                            { "sid", SuperCommon.MakeSid(uid, oid).ToString("X") },
                            {  "value",node.keyValuePairs["Index"] }
                        });
                    }
                }
                #endregion
            }
            //写入文件
            var sceneBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(scene));
            // Serialization happens on the caller's thread, before this task starts, so the
            // uploaded bytes match the scene as it was at that moment. The task then blocks on
            // addPacketInfo while the caller continues.
            Task.Run(() =>
            {
                // The file name uses the numeric uid in uppercase hex. For example, uid 255
                // becomes "/scene/FF.json".
                byte[] filenameBytes = Encoding.UTF8.GetBytes("/scene/" + scene.uid.ToString("X") + ".json");
                // Write request: command 0x00, the big-endian payload length in bytes 1 to 4, the
                // UTF-8 file name, and a trailing zero byte.
                byte[] request = new byte[1 + 4 + filenameBytes.Length + 1];

                request[0] = 0x00;
                // A 300-byte JSON payload, for example, is written as 00 00 01 2C.
                request[1] = (byte)((sceneBytes.Length >> 24) & 0xff);
                request[2] = (byte)((sceneBytes.Length >> 16) & 0xff);
                request[3] = (byte)((sceneBytes.Length >> 8) & 0xff);
                request[4] = (byte)((sceneBytes.Length >> 0) & 0xff);
                Array.Copy(filenameBytes, 0, request, 5, filenameBytes.Length);

                // The file content travels in FileBytes rather than Buffer. For command 0x00,
                // sendData also waits for IsUploadFinish.
                PacketInfo packetInfo = new PacketInfo()
                {
                    Command = 0x00,
                    Buffer = request,
                    FileBytes = sceneBytes,
                };
                addPacketInfo(packetInfo);
                // With no response the task ends silently. The caller has already moved on and is
                // not told.
                if (packetInfo.ResponeBytes == null)
                    return;
                // Only when response byte 1 equals 0xF8 is the "update" command queued as a
                // second, separate request.
                if (packetInfo.ResponeBytes[1] == 0xf8)
                {
                    // The payload "update" plus an explicit NUL is 7 bytes. With the command byte
                    // and the array's extra zero byte, request2 is 9 bytes long.
                    byte[] requestData2 = Encoding.UTF8.GetBytes( "update"+'\0');
                    byte[] request2 = new byte[1 + requestData2.Length +  1];

                    request2[0] = 0x09;
                    Array.Copy(requestData2, 0, request2, 1, requestData2.Length);

                    addPacketInfo(new PacketInfo()
                    {
                        Command = 0x09,
                        Buffer = request2,
                    });
                }
            });
            #endregion
            // Runs synchronously on the caller's thread, usually before the queued upload has been
            // sent.
            action(scene);
        }

        /// <summary>
        /// Triggers a scene by sending SetScene to the gateway's own subnet and device, carrying
        /// two bytes taken from the scene's hex sid. A missing scene or sid does nothing, and
        /// parsing or sending errors are swallowed.
        /// </summary>
        public static void ControlScene(Scene scene)
        {
            try
            {
                // A null sid would otherwise reach Convert.ToUInt64, so it is filtered out here.
                if (scene == null || scene.sid == null)
                    return;


                // Parsed as base-16. A string that is not hex, or is longer than 16 hex digits,
                // throws and is absorbed by the empty catch.
                ulong sid = Convert.ToUInt64(scene.sid, 16);
                // Bits 40 to 47 and 32 to 39 of the sid. For sid 0x0102030405060708 this gives
                // sid1 = 0x03 and sid2 = 0x04.
                var sid1 = (byte)((sid >> 40) & 0xff);
                var sid2 = (byte)((sid >> 32) & 0xff);
                // Unlike the file requests, this goes straight through Shared.Control and does not
                // use the packet queue, so it does not wait for queued requests.
                Shared.Control.ControlBytesSend(Command.SetScene, GateWay.Instance.SubnetID, GateWay.Instance.DeviceID, new byte[]
                {
                    sid1,sid2
                }, SendCount.Zero);
            }
            catch { }
        }

        /// <summary>
        /// 删除情景
        /// </summary>
        /// <param name="scene"></param>
        public static void DeleteScene(Scene scene)
        {
            if (scene == null)
                return;

            // Deletion runs in the background and does not report success. The caller returns as
            // soon as the task is started.
            Task.Run(() =>
            {
                byte[] filenameBytes = Encoding.UTF8.GetBytes("/scene/" + scene.uid.ToString("X") + ".json");
                byte[] request = new byte[1 + 4 + filenameBytes.Length + 1];
                // Delete request: command 0x08, four fixed 0x55 bytes in bytes 1 to 4, the file
                // name, and a trailing zero byte.
                request[0] = 0x08;
                // These four bytes are always 0x55 for deletes, unlike writes, which put a length
                // here.
                request[1] = 0x55;
                request[2] = 0x55;
                request[3] = 0x55;
                request[4] = 0x55;
                Array.Copy(filenameBytes, 0, request, 5, filenameBytes.Length);

                PacketInfo packetInfo = new PacketInfo()
                {
                    Command = 0x08,
                    Buffer = request,
                    FileBytes = null,
                };
                // Blocks only the background task. A missing response is ignored, as is any
                // response.
                addPacketInfo(packetInfo);
                if (packetInfo.ResponeBytes == null)
                    return;

            });
        }

        /// <summary>
        /// A modify is a full rewrite of the same "/scene/&lt;uid hex&gt;.json" file, through the
        /// same rebuild, upload and callback path as AppendScene.
        /// </summary>
        public static void ModifyScene(Scene scene, Action<Scene> action)
        {
            AppendScene(scene, action);
        }
        #endregion
        #region 逻辑相关-----------------

        /// <summary>
        /// Lists logic entries under "/logic".
        /// </summary>
        public static List<string> getLogiclist()
        {
            return GetFileNameList("/logic");
        }

        /// <summary>
        /// Reads "/logic/&lt;uid&gt;.json". The uid string must be in the uppercase hex form used
        /// when the logic was written.
        /// </summary>
        public static string getLogicByUID(string uid)
        {
            return GetFile("/logic/" + uid + ".json");
        }


        /// <summary>
        /// Uploads a serialized logic to "/logic/&lt;uid hex&gt;.json" in the background. If the
        /// write response has 0xF8 in byte 1, it also sends "update". There is no null check, and
        /// the caller receives no result.
        /// </summary>
        public static void AppendLogic(Logic logic)
        {
            //写入文件
            var logicBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(logic));
            // The JSON is serialized before this task starts, so later changes to the logic object
            // do not affect this upload.
            Task.Run(() =>
            {
                // Same write layout as scenes: command 0x00, big-endian length in bytes 1 to 4,
                // the UTF-8 path, and a trailing zero byte.
                byte[] filenameBytes = Encoding.UTF8.GetBytes("/logic/" + logic.uid.ToString("X") + ".json");
                byte[] request = new byte[1 + 4 + filenameBytes.Length + 1];

                request[0] = 0x00;
                request[1] = (byte)((logicBytes.Length >> 24) & 0xff);
                request[2] = (byte)((logicBytes.Length >> 16) & 0xff);
                request[3] = (byte)((logicBytes.Length >> 8) & 0xff);
                request[4] = (byte)((logicBytes.Length >> 0) & 0xff);
                Array.Copy(filenameBytes, 0, request, 5, filenameBytes.Length);

                PacketInfo packetInfo = new PacketInfo()
                {
                    Command = 0x00,
                    Buffer = request,
                    FileBytes = logicBytes,
                };
                addPacketInfo(packetInfo);
                if (packetInfo.ResponeBytes == null)
                    return;
                // Mirrors the scene write: the follow-up "update" request is queued only for the
                // 0xF8 reply.
                if (packetInfo.ResponeBytes[1] == 0xf8)
                {
                    byte[] requestData2 = Encoding.UTF8.GetBytes("update" + '\0');
                    byte[] request2 = new byte[1 + requestData2.Length + 1];

                    request2[0] = 0x09;
                    Array.Copy(requestData2, 0, request2, 1, requestData2.Length);

                    addPacketInfo(new PacketInfo()
                    {
                        Command = 0x09,
                        Buffer = request2,
                    });
                }
            });
        }
        /// <summary>
        /// Rewrites "/logic/&lt;uid hex&gt;.json" with the same write request as AppendLogic. It
        /// never sends the follow-up "update" command, whatever the reply.
        /// </summary>
        public static void modifylogic(Logic logic)
        {
            //写入文件
            var logicBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(logic));
            Task.Run(() =>
            {
                byte[] filenameBytes = Encoding.UTF8.GetBytes("/logic/" + logic.uid.ToString("X") + ".json");
                byte[] request = new byte[1 + 4 + filenameBytes.Length + 1];

                request[0] = 0x00;
                request[1] = (byte)((logicBytes.Length >> 24) & 0xff);
                request[2] = (byte)((logicBytes.Length >> 16) & 0xff);
                request[3] = (byte)((logicBytes.Length >> 8) & 0xff);
                request[4] = (byte)((logicBytes.Length >> 0) & 0xff);
                Array.Copy(filenameBytes, 0, request, 5, filenameBytes.Length);

                PacketInfo packetInfo = new PacketInfo()
                {
                    Command = 0x00,
                    Buffer = request,
                    FileBytes = logicBytes,
                };
                // The response is only checked for null. Nothing after that uses it.
                addPacketInfo(packetInfo);
                if (packetInfo.ResponeBytes == null)
                    return;

            });
        }
        /// <summary>
        /// 删除逻辑
        /// </summary>
        /// <param name="logic"></param>
        public static void DeleteLogic(Logic logic)
        {
            if (logic == null)
                return;

            // Fire-and-forget delete of "/logic/<uid hex>.json", using the same request shape as
            // DeleteScene.
            Task.Run(() =>
            {
                byte[] filenameBytes = Encoding.UTF8.GetBytes("/logic/" + logic.uid.ToString("X") + ".json");
                byte[] request = new byte[1 + 4 + filenameBytes.Length + 1];
                // Command 0x08 with the four fixed 0x55 bytes, the same as in scene deletion.
                request[0] = 0x08;
                request[1] = 0x55;
                request[2] = 0x55;
                request[3] = 0x55;
                request[4] = 0x55;
                Array.Copy(filenameBytes, 0, request, 5, filenameBytes.Length);

                PacketInfo packetInfo = new PacketInfo()
                {
                    Command = 0x08,
                    Buffer = request,
                    FileBytes = null,
                };
                addPacketInfo(packetInfo);
                if (packetInfo.ResponeBytes == null)
                    return;

            });
        }
        #endregion


        /// <summary>
        /// Runs on the worker thread for one packet. It sends the packet up to four times, at
        /// roughly 0, 500, 1000 and 1500 ms after start. It stops early once IsFinish is true or
        /// the attempt index passes ReSendCount. For file writes it then waits up to about 5 s for
        /// IsUploadFinish, and finally releases the caller waiting in addPacketInfo.
        /// </summary>
        private static void sendData(PacketInfo packetInfo)
        {
            // Published before the first send, so any reply arriving from then on is available as
            // belonging to this packet.
            SendAndReceiveDatas.CurrentPacketInfo = packetInfo;
            DateTime oldDateTime = DateTime.Now;
            int index = 0;
            // With ReSendCount 3, attempts 0 to 3 are allowed and the loop exits once index
            // reaches 4. With ReSendCount 0, it sends only once and exits after one 10 ms pause,
            // unless IsFinish is already set.
            while (index <= packetInfo.ReSendCount && !packetInfo.IsFinish)
            {
                // The index chooses the next attempt, and each case fires only once its
                // elapsed-time threshold has passed since oldDateTime.
                switch (index)
                {
                    case 0:
                        // Elapsed time is never negative, so this condition always holds and the
                        // first send goes out immediately.
                        if (0 <= (DateTime.Now - oldDateTime).TotalMilliseconds)
                        {
                            index++;
                            Shared.Utlis.WriteLine("发送第1次");
                            Shared.Control.ControlBytesSend(Command.SuperGatewayAgent, packetInfo.SubnetID, packetInfo.DeviceID, packetInfo.Buffer, SendCount.Zero);
                        }
                        break;
                    case 1:
                        // The second attempt waits until 500 ms after the first, and is skipped if
                        // IsFinish became true in between.
                        if (500 <= (DateTime.Now - oldDateTime).TotalMilliseconds)
                        {
                            index++;
                            Shared.Utlis.WriteLine("发送第2次");
                            Shared.Control.ControlBytesSend(Command.SuperGatewayAgent, packetInfo.SubnetID, packetInfo.DeviceID, packetInfo.Buffer, SendCount.Zero);
                        }
                        break;
                    case 2:
                        // Third attempt at 1000 ms.
                        if (1000 <= (DateTime.Now - oldDateTime).TotalMilliseconds)
                        {
                            index++;
                            Shared.Utlis.WriteLine("发送第3次");
                            Shared.Control.ControlBytesSend(Command.SuperGatewayAgent, packetInfo.SubnetID, packetInfo.DeviceID, packetInfo.Buffer, SendCount.Zero);
                        }
                        break;
                    case 3:
                        // Fourth and last scheduled attempt, at 1500 ms. Index values above 3
                        // match no case.
                        if (1500 <= (DateTime.Now - oldDateTime).TotalMilliseconds)
                        {
                            index++;
                            Shared.Utlis.WriteLine("发送第4次");
                            Shared.Control.ControlBytesSend(Command.SuperGatewayAgent, packetInfo.SubnetID, packetInfo.DeviceID, packetInfo.Buffer, SendCount.Zero);
                        }
                        break;
                }
                // Polling step: IsFinish and the elapsed time are rechecked roughly every 10 ms.
                Thread.Sleep(10);
            }

            // Only write requests (command 0x00) wait here for the file upload to complete.
            if(packetInfo.Command==0)
            {
                DateTime fileDateTime = DateTime.Now;

                // Checked every 500 ms. If IsUploadFinish is already true, the loop is skipped
                // entirely.
                while (!packetInfo.IsUploadFinish)
                {
                    Thread.Sleep(500);
                    // Gives up after just over 5 s. The caller is released either way, and nothing
                    // here tells it whether the upload finished.
                    if (5 < (DateTime.Now - fileDateTime).TotalSeconds)
                    {
                        break;
                    }
                }
            }

            // The only normal release point for the blocked caller. On exceptions, the worker's
            // catch in addPacketInfo sets the event instead.
            packetInfo.ManualResetEvent.Set();
        }
    }
}
