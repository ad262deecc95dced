/*
 * Builds door-lock user data and door-lock scene records for the phone side. readUserRemark runs
 * in the background and fills the lock's fingerprint, password and proximity card lists. It asks
 * the lock for each entry's remark, one index at a time, through Control, and then calls the
 * caller's callback. LocalSceneData and BusSceneData each return the same 12-byte record: a
 * five-byte header taken from the door lock and the control slot, then a target type code, subnet
 * and device IDs, and up to four parameter bytes. LocalSceneData reads those parameters from a
 * device saved as JSON at a file path, picked by common.Type, while BusSceneData copies them
 * straight from common's obj fields.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Stateless helpers: every member is static and works only on the objects passed in, so all
    /// state lives on the DoorLock, Common and device objects.
    /// </summary>
    public class DoorLockCommonInfo
    {
        /// <summary>
        /// Starts the remark refresh and returns at once, before any reply has arrived. number is
        /// the minimum length each of the three lists is padded to before reading. action is the
        /// completion signal, so callers should wait for it before showing the lists.
        /// </summary>
        public static void readUserRemark(DoorLock doorLock, int number = 10, Action action = null)
        {
            // The lists on doorLock are read and changed on a thread-pool thread while the caller
            // keeps running. Anything that reads them in the meantime may see them part-way
            // through being filled.
            Task.Run(() =>
            {
                try
                {
                    // Padding pass: lists shorter than number get placeholder entries, and lists
                    // already at or past number are left as they are. This decides how many
                    // indexes the read loops below will query at most.
                    for (int i = 0; i < number; i++)
                    {
                        // Count - 1 < i is the same as Count <= i, so only missing slots are
                        // added. Example: Count 7 and number 10 adds entries at i = 7, 8 and 9,
                        // giving a length of 10.
                        if ((doorLock.fingerprintList.Count - 1) < i)
                        {
                            // Placeholder entries get the literal remark "Unknown" and a shared
                            // image path. Any index the read loop never reaches, or gets no reply
                            // for, keeps these values.
                            doorLock.fingerprintList.Add(new DoorLockFingerprintInfo { fingerprintRemark = "Unknown", fingerprintImage = "DoorLockPic/door_lock_ headshot.png" });
                        }
                        if ((doorLock.passwordList.Count - 1) < i)
                        {
                            doorLock.passwordList.Add(new DoorLockPasswrodInfo { passwordRemark = "Unknown", passwordImage = "DoorLockPic/door_lock_ headshot.png" });
                        }
                        if ((doorLock.proximityCarList.Count - 1) < i)
                        {
                            doorLock.proximityCarList.Add(new DoorLockProximityCardInfo { proximityCardRemark = "Unknown", proximityCardImage = "DoorLockPic/door_lock_ headshot.png" });
                        }
                    }
                    // Counts consecutive unanswered fingerprint queries. It is reset on every
                    // reply, so only a run of gaps stops the scan.
                    var fingerprintMisses = 0;
                    for (int i = 0; i < doorLock.fingerprintList.Count; i++)
                    {
                        // Request payload is the lock loop, category 1 for fingerprints, and the
                        // slot index. The call returns null when there is no reply, and the code
                        // treats that as a miss rather than an error.
                        byte[] res = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[]
                        {
                            doorLock.PhysicsLoopID,
                            1,
                            (byte)i
                        });
                        // A null reply leaves this slot's placeholder or old values untouched.
                        if (res == null)
                        {
                            fingerprintMisses++;
                        }
                        else
                        {
                            // Any reply clears the miss run. Example: a miss at index 3 and a
                            // reply at index 4 leaves the counter at 0, and scanning goes on.
                            fingerprintMisses = 0;
                            // The remark is the 20 bytes from offset 3, decoded with the GB2312
                            // encoding and stripped of trailing NUL characters. A reply shorter
                            // than 23 bytes makes GetString throw, which lands in the empty catch
                            // and ends every remaining read, including the later categories.
                            doorLock.fingerprintList[i].fingerprintRemark = CommonPage.MyEncodingGB2312.GetString(res, 3, 20).TrimEnd('\0');
                            // A remark equal to the fixed 20-character filler string, or one that
                            // is empty after trimming, is replaced with the localized default text
                            // for fingerprint users.
                            if (doorLock.fingerprintList[i].fingerprintRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || String.IsNullOrEmpty(doorLock.fingerprintList[i].fingerprintRemark))
                            {
                                doorLock.fingerprintList[i].fingerprintRemark = Language.StringByID(MyInternationalizationString.AddFingerprintUser);
                            }
                            // Byte 2 of the reply is stored as the lock's ID for this fingerprint
                            // user.
                            doorLock.fingerprintList[i].userFingerprintID = res[2];
                        }
                        // Two misses in a row end the fingerprint scan. Example: no reply at
                        // indexes 5 and 6 breaks after index 6, so indexes 7 and up keep their
                        // placeholders.
                        if (fingerprintMisses >= 2)
                        {
                            break;
                        }
                    }
                    // Same miss-run rule as for fingerprints, kept separately for passwords.
                    var passwordMisses = 0;
                    // Passwords are category 2. The loop runs over the whole padded list, or until
                    // two misses in a row.
                    for (int i = 0; i < doorLock.passwordList.Count; i++)
                    {
                        byte[] res = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[]
                        {
                            doorLock.PhysicsLoopID,
                            2,
                            (byte)i
                        });
                        if (res == null)
                        {
                            passwordMisses++;
                        }
                        else
                        {
                            passwordMisses = 0;
                            // Unlike the fingerprint and card branches, this remark is stored
                            // exactly as decoded, with no TrimEnd. A remark padded with NUL
                            // characters therefore keeps its padding and does not count as empty
                            // in the check below.
                            doorLock.passwordList[i].passwordRemark = CommonPage.MyEncodingGB2312.GetString(res, 3, 20);
                            if (doorLock.passwordList[i].passwordRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || String.IsNullOrEmpty(doorLock.passwordList[i].passwordRemark))
                            {
                                // Passwords fall back to a different localized text from
                                // fingerprints and cards.
                                doorLock.passwordList[i].passwordRemark = Language.StringByID(MyInternationalizationString.UnknownPasswordUser);
                            }
                            // Byte 2 of the reply becomes the password user's ID, the same as for
                            // fingerprints.
                            doorLock.passwordList[i].userPasswordID = res[2];
                        }
                        if (passwordMisses >= 2)
                        {
                            break;
                        }
                    }
                    // Miss-run counter for the proximity card scan.
                    var cardMisses = 0;
                    for (int i = 0; i < doorLock.proximityCarList.Count; i++)
                    {
                        // Category 3 selects proximity cards. The payload layout is the same as
                        // for the other two categories.
                        byte[] res = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[]
                        {
                            doorLock.PhysicsLoopID,
                            3,
                            (byte)i
                        });
                        if (res == null)
                        {
                            cardMisses++;
                        }
                        else
                        {
                            cardMisses = 0;
                            // Same decoding as for fingerprints: 20 GB2312 bytes from offset 3,
                            // with trailing NULs removed.
                            doorLock.proximityCarList[i].proximityCardRemark = CommonPage.MyEncodingGB2312.GetString(res, 3, 20).TrimEnd('\0');
                            if (doorLock.proximityCarList[i].proximityCardRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || String.IsNullOrEmpty(doorLock.proximityCarList[i].proximityCardRemark))
                            {
                                doorLock.proximityCarList[i].proximityCardRemark = Language.StringByID(MyInternationalizationString.AddProximityUser);
                            }
                            // The ID from byte 2 is stored in proximityCardID. The other two lists
                            // use user-prefixed field names for the same value.
                            doorLock.proximityCarList[i].proximityCardID = res[2];
                        }
                        // Two misses in a row end the card scan, which is the last step before the
                        // callback.
                        if (cardMisses >= 2)
                        {
                            break;
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs on the background thread after the scans finish, or after the catch has
                    // swallowed an exception. The caller gets the same signal whether or not every
                    // read worked, and UI work in action may need to move to the UI thread.
                    action?.Invoke();
                }
            });
        }

        /// <summary>
        /// Builds one scene record from a device saved on disk. The header comes from doorLock and
        /// controlDeviceIndex, and the body is chosen by common.Type. curIndex picks which climate
        /// setting to encode, and argss carries the raw RGB parameter bytes. Nothing here catches
        /// exceptions, so a failure to read the file or parse the JSON reaches the caller.
        /// </summary>
        public static byte[] LocalSceneData(DoorLock doorLock, Common common, Scene tempScene, int controlDeviceIndex, string deviceFilePath, int curIndex = 0, params int[] argss)
        {
            // A new byte array starts as all zeros. Any byte a branch does not set, including all
            // of bytes 5 to 11 for a type not listed below, goes out as 0.
            byte[] sceneDataByte = new byte[12];
            {
                // Header bytes 0 to 4: lock loop, a constant 1, the scene target method, the
                // target user ID, and the control slot index. These casts keep only the low byte
                // of each value.
                sceneDataByte[0] = doorLock.PhysicsLoopID;
                sceneDataByte[1] = 1;
                sceneDataByte[2] = (byte)doorLock.doorLockSceneTargetsMethod;
                sceneDataByte[3] = (byte)doorLock.doorLockSceneTargetsUserID;
                sceneDataByte[4] = (byte)controlDeviceIndex;
                // Each branch reads deviceFilePath and parses it as the model class for that type.
                // deviceFilePath must therefore point at a file of the type named by common.Type.
                if (common.Type == DeviceType.LightDimming)
                {
                    LightDimming lightDimming = JsonConvert.DeserializeObject<LightDimming>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    // If the JSON parses to null, bytes 5 to 11 stay zero and only the header is
                    // filled.
                    if (lightDimming != null)
                    {
                        // The light-style branches set byte 5 to 0x59, then write the target's
                        // address, loop, brightness, and the high and low bytes of the delay time.
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightDimming.SubnetID;
                        sceneDataByte[7] = lightDimming.DeviceID;
                        sceneDataByte[8] = lightDimming.LoopID;
                        sceneDataByte[9] = lightDimming.CurrentBrightness;
                        sceneDataByte[10] = lightDimming.DelayTimeHeight;
                        sceneDataByte[11] = lightDimming.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.LightDALI)
                {
                    LightDALI lightDALI = JsonConvert.DeserializeObject<LightDALI>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (lightDALI != null)
                    {
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightDALI.SubnetID;
                        sceneDataByte[7] = lightDALI.DeviceID;
                        sceneDataByte[8] = lightDALI.LoopID;
                        sceneDataByte[9] = lightDALI.CurrentBrightness;
                        sceneDataByte[10] = lightDALI.DelayTimeHeight;
                        sceneDataByte[11] = lightDALI.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.LightMixDimming)
                {
                    LightMixDimming lightMixDimming = JsonConvert.DeserializeObject<LightMixDimming>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (lightMixDimming != null)
                    {
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightMixDimming.SubnetID;
                        sceneDataByte[7] = lightMixDimming.DeviceID;
                        // The mixed dimming and mixed switch models supply PhysicsLoopID in byte
                        // 8. The other light branches use LoopID.
                        sceneDataByte[8] = lightMixDimming.PhysicsLoopID;
                        sceneDataByte[9] = lightMixDimming.CurrentBrightness;
                        sceneDataByte[10] = lightMixDimming.DelayTimeHeight;
                        sceneDataByte[11] = lightMixDimming.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.LightEnergySwitch)
                {
                    LightEnergySwitch lightSwitch = JsonConvert.DeserializeObject<LightEnergySwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (lightSwitch != null)
                    {
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightSwitch.SubnetID;
                        sceneDataByte[7] = lightSwitch.DeviceID;
                        sceneDataByte[8] = lightSwitch.LoopID;
                        sceneDataByte[9] = lightSwitch.CurrentBrightness;
                        sceneDataByte[10] = lightSwitch.DelayTimeHeight;
                        sceneDataByte[11] = lightSwitch.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightSwitchSocket)
                {
                    LightSwitch lightSwitch = JsonConvert.DeserializeObject<LightSwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (lightSwitch != null)
                    {
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightSwitch.SubnetID;
                        sceneDataByte[7] = lightSwitch.DeviceID;
                        sceneDataByte[8] = lightSwitch.LoopID;
                        sceneDataByte[9] = lightSwitch.CurrentBrightness;
                        sceneDataByte[10] = lightSwitch.DelayTimeHeight;
                        sceneDataByte[11] = lightSwitch.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.LightMixSwitch)
                {
                    LightMixSwitch lightMixSwitch = JsonConvert.DeserializeObject<LightMixSwitch>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (lightMixSwitch != null)
                    {
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = lightMixSwitch.SubnetID;
                        sceneDataByte[7] = lightMixSwitch.DeviceID;
                        sceneDataByte[8] = lightMixSwitch.PhysicsLoopID;
                        sceneDataByte[9] = lightMixSwitch.CurrentBrightness;
                        sceneDataByte[10] = lightMixSwitch.DelayTimeHeight;
                        sceneDataByte[11] = lightMixSwitch.DelayTimeLow;
                    }
                }
                else if (common.Type == DeviceType.CurtainModel)
                {
                    CurtainModel curtainModel = JsonConvert.DeserializeObject<CurtainModel>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (curtainModel != null)
                    {
                        // Curtains set byte 5 to 0x5c and put the status enum, cast to a byte, in
                        // byte 9. Bytes 10 and 11 stay zero.
                        sceneDataByte[5] = 0x5c;
                        sceneDataByte[6] = curtainModel.SubnetID;
                        sceneDataByte[7] = curtainModel.DeviceID;
                        sceneDataByte[8] = curtainModel.LoopID;
                        sceneDataByte[9] = (byte)curtainModel.Status;
                    }
                }
                else if (common.Type == DeviceType.CurtainRoller)
                {
                    CurtainRoller curtainRoller = JsonConvert.DeserializeObject<CurtainRoller>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (curtainRoller != null)
                    {
                        sceneDataByte[5] = 0x5c;
                        sceneDataByte[6] = curtainRoller.SubnetID;
                        sceneDataByte[7] = curtainRoller.DeviceID;
                        // Roller and Trietex curtains always put loop 1 in byte 8 and do not read
                        // a loop from the model.
                        sceneDataByte[8] = 0x01;
                        sceneDataByte[9] = (byte)curtainRoller.Status;
                    }
                }
                else if (common.Type == DeviceType.CurtainTrietex)
                {
                    CurtainTrietex curtainTrietex = JsonConvert.DeserializeObject<CurtainTrietex>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (curtainTrietex != null)
                    {
                        sceneDataByte[5] = 0x5c;
                        sceneDataByte[6] = curtainTrietex.SubnetID;
                        sceneDataByte[7] = curtainTrietex.DeviceID;
                        sceneDataByte[8] = 0x01;
                        sceneDataByte[9] = (byte)curtainTrietex.Status;
                    }
                }
                else if (common.Type == DeviceType.FanModule)
                {
                    FanModule tempFanModule = JsonConvert.DeserializeObject<FanModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (tempFanModule != null)
                    {
                        // The fan module reuses code 0x59, with its wind speed in byte 9 in place
                        // of a brightness.
                        sceneDataByte[5] = 0x59;
                        sceneDataByte[6] = tempFanModule.SubnetID;
                        sceneDataByte[7] = tempFanModule.DeviceID;
                        sceneDataByte[8] = tempFanModule.LoopID;
                        sceneDataByte[9] = tempFanModule.WindSpeed;
                    }
                }
                else if (common.Type == DeviceType.LogicModule)
                {
                    LogicModule tempLogicModule = JsonConvert.DeserializeObject<LogicModule>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (tempLogicModule != null)
                    {
                        // The logic module branch sets byte 5 to 0x55 and writes the area and
                        // scene numbers in bytes 8 and 9.
                        sceneDataByte[5] = 0x55;
                        sceneDataByte[6] = tempLogicModule.SubnetID;
                        sceneDataByte[7] = tempLogicModule.DeviceID;
                        sceneDataByte[8] = tempLogicModule.AreaID;
                        sceneDataByte[9] = tempLogicModule.AreaSceneID;
                    }
                }
                else if (common.Type == DeviceType.UniversalDevice)
                {
                    UniversalDevice universalDevice = JsonConvert.DeserializeObject<UniversalDevice>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (universalDevice != null)
                    {
                        sceneDataByte[5] = 0x58;
                        sceneDataByte[6] = universalDevice.SubnetID;
                        sceneDataByte[7] = universalDevice.DeviceID;
                        // Needs SendBytes to hold at least two entries, or indexing throws. Those
                        // two bytes become the parameter bytes 8 and 9.
                        sceneDataByte[8] = universalDevice.SendBytes[0];
                        sceneDataByte[9] = universalDevice.SendBytes[1];
                    }
                }
                else if (common.Type == DeviceType.LightRGB)
                {
                    var tempLightLogic = JsonConvert.DeserializeObject<LightLogic>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (tempLightLogic != null)
                    {
                        sceneDataByte[5] = 0x6B;
                        sceneDataByte[6] = tempLightLogic.SubnetID;
                        sceneDataByte[7] = tempLightLogic.DeviceID;
                        // argss lengths 2, 3 and 4 fill bytes 8 up to 11 in order. Any other
                        // length, including none, leaves all four bytes zero. Example: argss {10,
                        // 20, 30} sets bytes 8 to 10 and leaves byte 11 at 0.
                        switch (argss.Length)
                        {
                            case 2:
                                sceneDataByte[8] = (byte)argss[0];
                                sceneDataByte[9] = (byte)argss[1];
                                break;
                            case 3:
                                sceneDataByte[8] = (byte)argss[0];
                                sceneDataByte[9] = (byte)argss[1];
                                sceneDataByte[10] = (byte)argss[2];
                                break;
                            case 4:
                                sceneDataByte[8] = (byte)argss[0];
                                sceneDataByte[9] = (byte)argss[1];
                                sceneDataByte[10] = (byte)argss[2];
                                sceneDataByte[11] = (byte)argss[3];
                                break;
                        }
                    }
                }
                else if (common.Type == DeviceType.ACPanel)
                {
                    var tempAcPanel = JsonConvert.DeserializeObject<ACPanel>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (tempAcPanel != null)
                    {
                        sceneDataByte[5] = 0x5F;
                        sceneDataByte[6] = tempAcPanel.SubnetID;
                        sceneDataByte[7] = tempAcPanel.DeviceID;
                        // curIndex picks which setting to encode: 1 is mode with temperature, 2
                        // the raw mode value, 3 fan speed, 4 power. The default 0, or any other
                        // value, leaves bytes 8 to 11 zero. The AC panel never sets byte 11.
                        switch (curIndex)
                        {
                            case 1:
                                {
                                    byte modeCommand = (byte)0x04;
                                    // Turns SetMode 0 to 4 into a command byte. Any other SetMode
                                    // keeps the 0x04 start value. Example: SetMode 3 with
                                    // SetTemperature 24 on loop 1 gives bytes 8 to 10 of 0x08, 24,
                                    // 1.
                                    switch (tempAcPanel.SetMode)
                                    {
                                        case 0:
                                            modeCommand = (byte)0x04;//AC_POWERON
                                            break;
                                        case 1:
                                            modeCommand = (byte)0x07;//AC_COOL
                                            break;
                                        case 2:
                                            modeCommand = (byte)0x02;//AC_AIR
                                            break;
                                        case 3:
                                            modeCommand = (byte)0x08;//AC_WARM
                                            break;
                                        case 4:
                                            modeCommand = (byte)0x13;
                                            break;
                                    }
                                    sceneDataByte[8] = (modeCommand);
                                    sceneDataByte[9] = (tempAcPanel.SetTemperature);
                                    sceneDataByte[10] = (tempAcPanel.LoopID);           //回路
                                    break;
                                }
                            case 2:
                                {
                                    // Unlike case 1, this case sends the SetMode value as it is
                                    // stored, behind command 0x06.
                                    sceneDataByte[8] = (byte)0x06;
                                    sceneDataByte[9] = (tempAcPanel.SetMode);
                                    sceneDataByte[10] = (tempAcPanel.LoopID);         //回路
                                    break;
                                }
                            case 3:
                                {
                                    sceneDataByte[8] = (byte)0x05;
                                    sceneDataByte[9] = (tempAcPanel.SetFanSpeed);
                                    sceneDataByte[10] = (tempAcPanel.LoopID);            //回路
                                    break;
                                }
                            case 4:
                                {
                                    sceneDataByte[8] = (byte)0x03;
                                    sceneDataByte[9] = (tempAcPanel.Power);
                                    sceneDataByte[10] = (tempAcPanel.LoopID);       //回路
                                    break;
                                }
                        }
                    }
                }
                else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared)
                {
                    // HVAC and infrared AC both parse as HVAC. They build the same bytes 8 to 10
                    // as the AC panel, and also put 1 in byte 11.
                    var tempHvac = JsonConvert.DeserializeObject<HVAC>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (tempHvac != null)
                    {
                        sceneDataByte[5] = 0x5F;
                        sceneDataByte[6] = tempHvac.SubnetID;
                        sceneDataByte[7] = tempHvac.DeviceID;
                        switch (curIndex)
                        {
                            case 1:
                                {
                                    byte modeCommand = (byte)0x04;
                                    // Same SetMode mapping as the AC panel, with 0x04 as the
                                    // fallback for values outside 0 to 4.
                                    switch (tempHvac.SetMode)
                                    {
                                        case 0:
                                            modeCommand = (byte)0x04;//AC_POWERON
                                            break;
                                        case 1:
                                            modeCommand = (byte)0x07;//AC_COOL
                                            break;
                                        case 2:
                                            modeCommand = (byte)0x02;//AC_AIR
                                            break;
                                        case 3:
                                            modeCommand = (byte)0x08;//AC_WARM
                                            break;
                                        case 4:
                                            modeCommand = (byte)0x13;
                                            break;
                                    }
                                    sceneDataByte[8] = (modeCommand);
                                    sceneDataByte[9] = (tempHvac.SetTemperature);
                                    sceneDataByte[10] = (tempHvac.LoopID);           //回路
                                    sceneDataByte[11] = ((byte)1);                     //区域类型(空调)
                                    break;
                                }
                            case 2:
                                {
                                    sceneDataByte[8] = (byte)0x06;
                                    sceneDataByte[9] = (tempHvac.SetMode);
                                    sceneDataByte[10] = (tempHvac.LoopID);         //回路
                                    sceneDataByte[11] = ((byte)1);                   //区域类型(空调)
                                    break;
                                }
                            case 3:
                                {
                                    sceneDataByte[8] = (byte)0x05;
                                    sceneDataByte[9] = (tempHvac.SetFanSpeed);
                                    sceneDataByte[10] = (tempHvac.LoopID);            //回路
                                    sceneDataByte[11] = ((byte)1);                      //区域类型(空调)
                                    break;
                                }
                            case 4:
                                {
                                    sceneDataByte[8] = (byte)0x03;
                                    sceneDataByte[9] = (tempHvac.Power);
                                    sceneDataByte[10] = (tempHvac.LoopID);
                                    sceneDataByte[11] = ((byte)1);
                                    break;
                                }
                        }
                    }
                }
                else if (common.Type == DeviceType.FoolHeat)
                {
                    var foolHeat = JsonConvert.DeserializeObject<FoolHeat>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(deviceFilePath)));
                    if (foolHeat != null)
                    {
                        sceneDataByte[5] = 0x5F;
                        sceneDataByte[6] = foolHeat.SubnetID;
                        sceneDataByte[7] = foolHeat.DeviceID;
                        // Floor heating handles only curIndex 1 (status, command 0x14) and 2
                        // (working temperature, command 0x19). Both put 2 in byte 11, and any
                        // other curIndex leaves bytes 8 to 11 zero.
                        switch (curIndex)
                        {
                            case 1:
                                {
                                    sceneDataByte[8] = (byte)0x14;
                                    sceneDataByte[9] = (foolHeat.Status);
                                    sceneDataByte[10] = (foolHeat.LoopID);           //回路
                                    sceneDataByte[11] = ((byte)2);                   //区域类型(地暖)
                                    break;
                                }
                            case 2:
                                {
                                    sceneDataByte[8] = (byte)0x19;
                                    sceneDataByte[9] = (foolHeat.WorkingTemperature);
                                    sceneDataByte[10] = (foolHeat.LoopID);         //回路
                                    sceneDataByte[11] = ((byte)2);            //区域类型(地暖)
                                    break;
                                }
                        }
                    }
                }
            }
            // Always returns a 12-byte array, even when no branch matched or parsing gave null.
            return sceneDataByte;
        }

        /// <summary>
        /// Builds the same 12-byte record as LocalSceneData, but for a target described directly by
        /// common's obj fields, without reading any file. tempScene is not read here.
        /// </summary>
        public static byte[] BusSceneData(DoorLock doorLock, Scene tempScene, int controlDeviceIndex, Common common)
        {
            byte[] sceneDataByte = new byte[12];
            {
                sceneDataByte[0] = doorLock.PhysicsLoopID;
                sceneDataByte[1] = 1;
                sceneDataByte[2] = (byte)doorLock.doorLockSceneTargetsMethod;
                sceneDataByte[3] = (byte)doorLock.doorLockSceneTargetsUserID;
                sceneDataByte[4] = (byte)controlDeviceIndex;
                // Sets byte 5 from obj1 for the listed codes. Any obj1 not listed leaves byte 5 at
                // zero, while bytes 6 to 11 are still copied below.
                switch (common.obj1)
                {
                    case 0x55:
                        sceneDataByte[5] = 0x55;
                        break;
                    case 0x56:
                        sceneDataByte[5] = 0x56;
                        break;
                    case 0x58:
                        sceneDataByte[5] = 0x58;
                        break;
                    case 0x59:
                        sceneDataByte[5] = 0x59;
                        break;
                    case 0x5C:
                        sceneDataByte[5] = 0x5C;
                        break;
                    case 0x5E:
                        sceneDataByte[5] = 0x5E;
                        break;
                    case 0x5F:
                        sceneDataByte[5] = 0x5F;
                        break;
                    case 0x64:
                        sceneDataByte[5] = 0x64;
                        break;
                    case 0x65:
                        sceneDataByte[5] = 0x65;
                        break;
                    case 0x66:
                        sceneDataByte[5] = 0x66;
                        break;
                    case 0x67:
                        sceneDataByte[5] = 0x67;
                        break;
                    case 0x6D:
                        sceneDataByte[5] = 0x6D;
                        break;
                    case 0x68:
                        // This case writes 0x69 for an obj1 of 0x68.
                        sceneDataByte[5] = 0x69;
                        break;
                    case 0x69:
                        sceneDataByte[5] = 0x69;
                        break;
                    case 0x6B:
                        sceneDataByte[5] = 0x6B;
                        break;
                    case 0x6C:
                        sceneDataByte[5] = 0x6C;
                        break;
                    case 0x6E:
                        sceneDataByte[5] = 0x6E;
                        break;
                    case 0x70:
                        sceneDataByte[5] = 0x70;
                        break;
                    case 0x71:
                        sceneDataByte[5] = 0x71;
                        break;
                }
                // Address and parameter bytes are copied as they are from common, whatever byte 5
                // ended up as.
                sceneDataByte[6] = common.SubnetID;
                sceneDataByte[7] = common.DeviceID;
                sceneDataByte[8] = common.obj2;
                sceneDataByte[9] = common.obj3;
                sceneDataByte[10] = common.obj4;
                sceneDataByte[11] = common.obj5;
            }
            // Always returns a 12-byte array. Nothing here sends it.
            return sceneDataByte;
        }

    }
}
