/*
 * Builds a phone page that shows lighting per room, with all-on and all-off buttons and an
 * optional expanded list of every light, each with a switch, a brightness slider and, for DALI
 * lights that have tones, a colour-temperature slider. A static pointer to the live page lets
 * static callers push device status into its widgets. UpdateStatus finds rows by their "UpdataKey"
 * tag, and UpdateBrighingCount recounts lit lights and then refreshes the matching room row
 * through updateLigthOnCount. Device commands go out through Control. Bulk commands run off the UI
 * thread, and widget changes made from background work are posted back with
 * Application.RunOnMainThread. A static background thread, restarted by readAllStatus, asks
 * devices for their state once their cached status is older than Common.Time minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EZMonitor;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page view whose constructor registers itself as the static current view and starts a status
    /// read. showAllRoomLights must be called afterwards to build the widgets, because
    /// bodyScrolView and equipmentListScrolView stay null until then and the static update methods
    /// reach into both.
    /// </summary>
    public class UserDeviceToLight : FrameLayout
    {
        /// <summary>
        /// Single static slot for the page on screen. The static update methods read it and return
        /// early when it is null. The constructor overwrites it and the back button clears it, so
        /// only the most recently built page receives updates.
        /// </summary>
        static UserDeviceToLight curView;
        /// <summary>
        /// Holds the expanded per-light rows. Each row frame carries an "UpdataKey" tag that
        /// UpdateStatus matches against. It is created inside showAllRoomLights, and it is emptied
        /// and refilled each time the list toggle is switched on.
        /// </summary>
        VerticalScrolViewLayout equipmentListScrolView;
        /// <summary>
        /// Outer scroll view. It holds one row per named room, each tagged with the room name and
        /// followed by a divider, then the toggle row, then equipmentListScrolView.
        /// updateLigthOnCount scans its direct children for plain FrameLayout rows whose Tag equals
        /// a room name.
        /// </summary>
        VerticalScrolViewLayout bodyScrolView;
        /// <summary>
        /// Static handle of the background status-reading thread. readAllStatus tries to stop the
        /// previous thread before starting a new one. The thread clears this slot itself when it
        /// ends, but only while the slot still points to it.
        /// </summary>
        static Thread thread;
        /// <summary>
        /// When true, each bulk command that gets no reply raises a per-device failure tip. Both
        /// bulk-control methods set it back to true before sending.
        /// </summary>
        bool showTip = true;
        /// <summary>
        /// Guards mSendCount in controlAllLight. Each per-device sender thread increments it on
        /// start and decrements it in its finally block.
        /// </summary>
        readonly object SendLocker = new object();
        static bool updateView = true;
        /// <summary>
        /// Registering the instance before the read starts means static update methods called while
        /// the poll runs can already find this page. Passing false leaves device timestamps
        /// untouched, so only devices whose cached state has expired are queried.
        /// </summary>
        public UserDeviceToLight()
        {
            curView = this;
            readAllStatus(false);
        }
        /// <summary>
        /// Recounts, across every named room, how many lights are on and how many switch sockets
        /// are on. Each total goes to UserDeviceView only when it differs from the value stored
        /// there, and then the live page refreshes the room row that holds updataFlag. Example:
        /// dimmers at 40 and 0 plus one relay at 100 give a light count of 2. The counting runs on
        /// the caller's thread; the room-row refresh hops to a task and then to the main thread.
        /// </summary>
        public static void UpdateBrighingCount(string updataFlag)
        {
            // Two separate tallies: lightonCount covers the lighting types, and switchSocketON
            // covers only switch sockets.
            int lightonCount = 0; int switchSocketON = 0;
            foreach (var room in Room.Lists)
            {
                // Null entries and rooms without a name are skipped, which matches the filtering
                // used when room rows are built.
                if (room != null)
                {
                    if (!string.IsNullOrEmpty(room.Name))
                    {
                        foreach (var common in room.DeviceList)
                        {
                            // Dimming-type lights count as on at any brightness above zero. Both
                            // LightDimming and LightMixDimming are read through the LightDimming
                            // cast.
                            if (common.Type == DeviceType.LightDimming
                                || common.Type == DeviceType.LightMixDimming)
                            {
                                if ((common as LightDimming).CurrentBrightness > 0)
                                    lightonCount++;
                            }
                            else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightMixSwitch)
                            {
                                // Relay-style lights count only at exactly 100, so a relay
                                // reporting any other non-zero value adds nothing here.
                                if ((common as LightSwitch).CurrentBrightness == 100)
                                    lightonCount++;
                            }
                            else if (common.Type == DeviceType.LightRGB)
                            {
                                // RGB loops are read through LightLogic and count when their
                                // brightness channel is above zero.
                                if ((common as LightLogic).CurrentBrightness > 0)
                                    lightonCount++;
                            }
                            else if (common.Type == DeviceType.LightDALI)
                            {
                                // DALI loops count at any brightness above zero.
                                if ((common as LightDALI).CurrentBrightness > 0)
                                    lightonCount++;
                            }
                            else if (common.Type == DeviceType.LightSwitchSocket)
                            {
                                // Switch sockets feed the separate electrical-control tally and
                                // are counted when their brightness is exactly 100.
                                if ((common as LightSwitch).CurrentBrightness == 100 || common.Type == DeviceType.LightEnergySwitch)
                                    switchSocketON++;
                            }
                        }
                    }
                }
            }
            // Only a changed total calls UpdataDeviceCountNumber, so repeated status reports with
            // no net change leave the summary counter alone.
            if (UserDeviceView.LightingCount != lightonCount)
            {
                UserDeviceView.UpdataDeviceCountNumber(lightonCount, MyInternationalizationString.Lights);
            }
            // The socket total is compared with SwitchSocketBrightingCount and pushed under the
            // electrical-control label instead of the lights label.
            if (UserDeviceView.SwitchSocketBrightingCount != switchSocketON)
            {
                //刷新电控设备
                UserDeviceView.UpdataDeviceCountNumber(switchSocketON, MyInternationalizationString.ElectricalControl);
            }
            // When no page is live (never built, or left through the back button), only the
            // summary counters change.
            if (curView != null)
            {
                curView.updateLigthOnCount(updataFlag);
            }
        }
        /// <summary>
        /// Applies a reported brightness for the loop named by updataFlag to the expanded list. In
        /// the row whose "UpdataKey" tag equals updataFlag, the buttons are selected when
        /// brightness is non-zero and the brightness slider is moved; then the room counter is
        /// refreshed. RGB row frames carry an "RGB" suffix, so the caller must pass the suffixed
        /// flag to reach their buttons. All widget work runs in the posted main-thread callback;
        /// the Task.Run only moves the post off the caller's thread.
        /// </summary>
        public static void UpdateStatus(string updataFlag, byte brightness)
        {
            Task.Run(() =>
            {
                // Every read of curView and the scroll views happens inside this callback, on the
                // main thread, so it never races with widget construction.
                Application.RunOnMainThread(() =>
                {
                    // Checked inside the posted callback because the page may close between the
                    // post and its execution.
                    if (curView == null)
                    {
                        return;
                    }
                    // The row walk runs only while the expanded list is enabled. When the list is
                    // collapsed the walk is skipped, but the room counter below is still
                    // refreshed.
                    if (UserConfig.Instance.ShowRoomLightList)
                    {
                        // Only direct children of the list are examined; each device row is one
                        // plain FrameLayout added straight to equipmentListScrolView.
                        for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; i++)
                        {
                            // The exact-type comparison matches plain FrameLayout rows only;
                            // instances of derived layout types do not match.
                            if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
                            {
                                FrameLayout frameLayout = (FrameLayout)curView.equipmentListScrolView.GetChildren(i);
                                // Rows without an "UpdataKey" tag return null here and are
                                // skipped.
                                var a = frameLayout.GetTagByKey("UpdataKey");
                                if (a != null)
                                {
                                    // Matching is plain string equality on the stored key, so a
                                    // flag must be exactly the key the row was built with.
                                    if (a.ToString() == updataFlag)
                                    {
                                        for (int ii = 0; ii < frameLayout.ChildrenCount; ii++)
                                        {
                                            // Every plain Button in the row is toggled, which
                                            // includes the name label and the divider as well as
                                            // the switch, so their selected look follows the
                                            // brightness too.
                                            if (frameLayout.GetChildren(ii).GetType() == typeof(Button))
                                            {
                                                Button button = (Button)frameLayout.GetChildren(ii);
                                                // Zero means off; any value from 1 upwards, not only
                                                // 100, shows the row as on.
                                                if (brightness == 0)
                                                {
                                                    button.IsSelected = false;
                                                }
                                                else
                                                {
                                                    button.IsSelected = true;
                                                }
                                            }
                                            else if (frameLayout.GetChildren(ii).GetType() == typeof(HorizontalSeekBar))
                                            {
                                                // Each slider's Tag holds the time of the user's
                                                // last interaction, or DateTime.MinValue if there
                                                // has been none. A reported value is applied only
                                                // when that time is more than 3 seconds ago, so
                                                // status echoes do not move the thumb while the user
                                                // is still adjusting it. Example: a release at time
                                                // t blocks updates until t plus 3 seconds.
                                                if ((DateTime.Now - (DateTime)frameLayout.GetChildren(ii).Tag).TotalSeconds > 3)
                                                {
                                                    // The tones slider carries a "SeekBar" tag, so it is
                                                    // skipped and a brightness report never moves the
                                                    // colour-temperature slider.
                                                    if ((frameLayout.GetChildren(ii) as HorizontalSeekBar).GetTagByKey("SeekBar") != null)
                                                    {
                                                        continue;
                                                    }
                                                    (frameLayout.GetChildren(ii) as HorizontalSeekBar).Progress = brightness;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Refreshes the room summary row whether or not the expanded list is shown.
                    curView.updateLigthOnCount(updataFlag);
                });
            });
        }
        /// <summary>
        /// Finds the named room that contains a loop whose CommonLoopID equals updataFlag, counts
        /// its lit lights, and writes the result into that room's row. The badge shows the count in
        /// the selected colour; when nothing is on, it shows the room's total light count in the
        /// normal colour. The row's plain buttons are selected when at least one light is on.
        /// Counting runs on a task and the widget changes run on the main thread.
        /// </summary>
        void updateLigthOnCount(string updataFlag)
        {
            if (curView == null)
            {
                return;
            }
            // A null flag skips the suffix handling and goes straight to the room search.
            if (updataFlag != null)
            {
                // RGB rows are keyed with an "RGB" suffix but device CommonLoopIDs are not, so the
                // suffix is removed before searching. Example: "KeyRGB" becomes "Key". Replace
                // removes every occurrence of the text, not only a trailing one.
                if (updataFlag.Contains("RGB"))
                {
                    updataFlag = updataFlag.Replace("RGB", "");
                }
            }
            // The room scan runs on a task, so Room.Lists and the device brightness values are
            // read off the main thread.
            Task.Run(() =>
            {
                int lightCount = 0;
                bool ret = false;
                Room updateRoom = null;
                foreach (var room in Room.Lists)
                {
                    // Only rooms with a name are considered, the same rooms that got a summary
                    // row.
                    if (!string.IsNullOrEmpty(room.Name))
                    {
                        // If several rooms contain the same loop id, each match resets the count,
                        // so the last room scanned is the one updated.
                        if (room.DeviceList.Find(obj => { return obj.CommonLoopID == updataFlag; }) != null)
                        {
                            ret = true;
                            lightCount = 0;
                            updateRoom = room;
                            // Every light in the matched room is counted, not just the loop that
                            // changed, because the badge shows the room total.
                            foreach (var common in room.DeviceList)
                            {
                                // Relay lights here count at any non-zero brightness, and switch
                                // sockets are left out of the room figure.
                                if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightMixDimming)
                                {
                                    if ((common as LightDimming).CurrentBrightness > 0)
                                        lightCount++;
                                }
                                else if (common.Type == DeviceType.LightRGB)
                                {
                                    if ((common as LightLogic).CurrentBrightness > 0)
                                        lightCount++;
                                }
                                else if (common.Type == DeviceType.LightDALI)
                                {
                                    if ((common as LightDALI).CurrentBrightness > 0)
                                        lightCount++;
                                }
                                else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightMixSwitch)
                                {
                                    if ((common as LightSwitch).CurrentBrightness > 0)
                                        lightCount++;
                                }
                            }
                        }
                    }
                }
                // When no room contains the loop, nothing on screen changes and only a log line is
                // written.
                if (!ret) { Utlis.WriteLine("退出更新灯光"); return; }
                Application.RunOnMainThread(() =>
                {
                    // Any exception from the widget walk is swallowed, so a failed refresh never
                    // escapes the main-thread callback.
                    try
                    {
                        // Direct children of bodyScrolView are the room rows, their divider
                        // buttons, the toggle row and the expanded list; only plain FrameLayout
                        // rows with a matching Tag are acted on.
                        for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
                        {
                            if (curView.bodyScrolView == null)
                            {
                                return;
                            }
                            if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
                            {
                                FrameLayout frameLayout = (FrameLayout)curView.bodyScrolView.GetChildren(i);
                                // Room rows are found by Tag equal to the room name, which is set
                                // when the row is built. The toggle row has no Tag and is skipped,
                                // and two rooms with the same name would both be updated.
                                if (frameLayout.Tag != null)
                                {
                                    if (frameLayout.Tag.ToString() == updateRoom.Name)
                                    {
                                        for (int ii = 0; ii < frameLayout.ChildrenCount; ii++)
                                        {
                                            // The count badge is the only EditText in a room row.
                                            if (frameLayout.GetChildren(ii).GetType() == typeof(EditText))
                                            {
                                                EditText ed = (EditText)frameLayout.GetChildren(ii);
                                                // The count is written first, and the zero branch
                                                // below then replaces it with the room's total.
                                                ed.Text = lightCount.ToString();
                                                if (lightCount > 0)
                                                {
                                                    ed.TextColor = SkinStyle.Current.SelectedColor;
                                                }
                                                else
                                                {
                                                    ed.TextColor = SkinStyle.Current.TextColor1;
                                                    // With nothing on, the badge falls back to the
                                                    // room's total number of lighting devices, the same
                                                    // figure shown when the row was first built.
                                                    // Example: a room with 3 dimmers and 1 RGB loop, all
                                                    // off, shows 4 in the normal text colour.
                                                    ed.Text = updateRoom.DeviceList.FindAll(obj =>
                                                    {
                                                        return obj.Type == DeviceType.LightRGB || obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightDALI || obj.Type == DeviceType.LightSwitch;
                                                    }).Count.ToString();
                                                }
                                            }
                                            // Plain Buttons in the row (the dot, the room name and
                                            // the light icon) all take the on or off selection;
                                            // the icon switches to its selected image.
                                            if (frameLayout.GetChildren(ii).GetType() == typeof(Button))
                                            {
                                                Button ed = (Button)frameLayout.GetChildren(ii);
                                                ed.IsSelected = lightCount > 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            });
        }
        /// <summary>
        /// Sequential version of the bulk on/off. On one task it walks every lighting device in
        /// named rooms, sends each command and waits for the reply before moving on, and posts a
        /// failure tip for each device that returns nothing. The page's own buttons call
        /// controlAllLight instead.
        /// </summary>
        void controlAllLightOld(byte brightness)
        {
            // Tips are re-enabled for every bulk run.
            showTip = true;
            // The loading overlay appears before the task starts and is hidden only after the last
            // device has been tried.
            MainPage.Loading.Start("Sending...");
            Task.Run(() =>
            {
                // Null rooms and rooms without a name are skipped, as in the counting methods.
                foreach (var room in Room.Lists)
                {
                    if (room != null)
                    {
                        if (!string.IsNullOrEmpty(room.Name))
                        {
                            foreach (Common common in room.DeviceList)
                            {
                                byte[] returnBytes = null;
                                // Only the six lighting types are commanded; switch sockets, fans
                                // and other devices in the room are left alone.
                                if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightSwitch
                                    || common.Type == DeviceType.LightRGB || common.Type == DeviceType.LightMixDimming
                                    || common.Type == DeviceType.LightMixSwitch || common.Type == DeviceType.LightDALI)
                                {
                                    // For brightness 100, dimmers go back to their last open level
                                    // when one was recorded, so "all on" restores a light's
                                    // previous setting instead of forcing it to full. Example:
                                    // LastOpenBrightness 60 sends 60, and LastOpenBrightness 0
                                    // sends 100. Any other brightness, such as 0 for all off, is
                                    // sent unchanged. LightDALI loops take this path through the
                                    // LightDimming cast.
                                    if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightDALI)
                                    {
                                        LightDimming temp = (LightDimming)common;
                                        if (brightness == 100)
                                        {
                                            if (temp.LastOpenBrightness == 0)
                                            {
                                                // The SetSingleLight payload is four bytes: loop
                                                // number, brightness, then the delay time split into
                                                // a high byte and a low byte.
                                                returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                {
                                                    temp.LoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                });
                                            }
                                            else
                                            {
                                                returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                {
                                                temp.LoopID, temp.LastOpenBrightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // A brightness other than 100 bypasses the remembered
                                            // level, so all-off always sends 0.
                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                            {
                                            temp.LoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                            });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightSwitch)
                                    {
                                        // Relay lights take the brightness as given, 100 or 0,
                                        // with no restore of a remembered level.
                                        returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                        {
                                        common.LoopID, brightness,
                                            ((LightSwitch)common).DelayTimeHeight,
                                            ((LightSwitch)common).DelayTimeLow
                                        });
                                    }
                                    else if (common.Type == DeviceType.LightRGB)
                                    {
                                        // RGB loops are commanded with SetLogicLoopColor. The
                                        // stored R, G and B values and the custom open and close
                                        // delays are kept, and only the brightness byte changes;
                                        // it follows the same restore rule as the dimmers.
                                        LightLogic temp = (LightLogic)common;
                                        var sendBright = brightness;
                                        if (sendBright == 100 && temp.LastOpenBrightness != 0) sendBright = temp.LastOpenBrightness;
                                        returnBytes = Control.ControlBytesSendHasReturn(Command.SetLogicLoopColor, common.SubnetID, common.DeviceID, new byte[]
                                            {
                                                common.LoopID, sendBright,0xFE, temp.CustomDelayTimeOpen,temp.CustomDelayTimeClose,
                                                0x03, temp.RStatus, temp.GStatus, temp.BStatus, 0, 0
                                            });
                                    }
                                    else if (common.Type == DeviceType.LightMixDimming)
                                    {
                                        // Mixed-module loops address the hardware by PhysicsLoopID
                                        // instead of LoopID; the restore rule is otherwise the
                                        // same as in the dimmer branch.
                                        LightMixDimming temp = (LightMixDimming)common;
                                        if (brightness == 100)
                                        {
                                            if (temp.LastOpenBrightness == 0)
                                            {
                                                returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                {
                                                    temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                });
                                            }
                                            else
                                            {
                                                returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                {
                                                temp.PhysicsLoopID, temp.LastOpenBrightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                });
                                            }
                                        }
                                        else
                                        {
                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                            {
                                            temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                            });
                                        }
                                    }
                                    else if (common.Type == DeviceType.LightMixSwitch)
                                    {
                                        LightMixSwitch temp = (LightMixSwitch)common;
                                        // Mixed relays also use PhysicsLoopID, with the brightness
                                        // sent unchanged.
                                        returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                        {
                                        temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                        });
                                    }
                                    // The posted lambda captures returnBytes. A null reply is
                                    // treated as no answer and raises a three-second tip naming
                                    // the device.
                                    if (showTip)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            if (returnBytes == null)
                                            {
                                                MainPage.AddTip((common.Name + Language.StringByID(MyInternationalizationString.ControlFailure)), 3000);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                // Posted after the loop completes, so the overlay stays up for the whole
                // sequential run.
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                });
            });
        }
        /// <summary>
        /// Bulk on (100) or off (0) for every lighting device in named rooms. Each device gets its
        /// own background thread, started 100 ms after the previous one, so slow replies overlap
        /// instead of adding up. mSendCount tracks senders that are still running, and the task
        /// polls it every 100 ms before hiding the loading overlay. Example: 20 lights are launched
        /// over about 2 seconds, and the overlay closes once the last reply or timeout has been
        /// handled.
        /// </summary>
        void controlAllLight(byte brightness)
        {
            // Re-enables failure tips for this run before any sender thread starts.
            showTip = true;
            MainPage.Loading.Start("Sending...");
            Task.Run(() =>
            {
                try
                {
                    // Shared between the sender threads and this task; every increment and
                    // decrement happens under SendLocker.
                    int mSendCount = 0;
                    foreach (var room in Room.Lists)
                    {
                        if (room != null)
                        {
                            if (!string.IsNullOrEmpty(room.Name))
                            {
                                foreach (Common common in room.DeviceList)
                                {
                                    // Declared once per device and captured by that device's
                                    // sender thread, so each thread records its own reply.
                                    byte[] returnBytes = null;
                                    if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightSwitch
                                        || common.Type == DeviceType.LightRGB || common.Type == DeviceType.LightMixDimming
                                        || common.Type == DeviceType.LightMixSwitch || common.Type == DeviceType.LightDALI)
                                    {
                                        // Each sender catches its own exceptions, so one failing
                                        // device neither stops the others nor leaves the counter
                                        // raised; the finally block always decrements.
                                        new Thread(() =>
                                        {
                                            lock (SendLocker)
                                            {
                                                // Incremented by the sender thread itself, so the
                                                // count covers threads that have started running.
                                                mSendCount++;
                                            }
                                            try
                                            {
                                                // Builds the same per-type commands as
                                                // controlAllLightOld, including restoring
                                                // LastOpenBrightness when switching dimmers on.
                                                if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightDALI)
                                                {
                                                    LightDimming temp = (LightDimming)common;
                                                    if (brightness == 100)
                                                    {
                                                        if (temp.LastOpenBrightness == 0)
                                                        {
                                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                            {
                                                                temp.LoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                            });
                                                        }
                                                        else
                                                        {
                                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                            {
                                                            temp.LoopID, temp.LastOpenBrightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                        {
                                                        temp.LoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                        });
                                                    }
                                                }
                                                else if (common.Type == DeviceType.LightSwitch)
                                                {
                                                    returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                    {
                                                        common.LoopID, brightness,
                                                        ((LightSwitch)common).DelayTimeHeight,
                                                        ((LightSwitch)common).DelayTimeLow
                                                    });
                                                }
                                                else if (common.Type == DeviceType.LightRGB)
                                                {
                                                    // The RGB brightness byte follows the dimmer restore
                                                    // rule: 100 becomes the last open level when one is
                                                    // stored.
                                                    LightLogic temp = (LightLogic)common;
                                                    var sendBright = brightness;
                                                    if (sendBright == 100 && temp.LastOpenBrightness != 0)
                                                        sendBright = temp.LastOpenBrightness;
                                                    returnBytes = Control.ControlBytesSendHasReturn(Command.SetLogicLoopColor, common.SubnetID, common.DeviceID, new byte[]
                                                        {
                                                            common.LoopID, sendBright,0xFE, temp.CustomDelayTimeOpen,temp.CustomDelayTimeClose,
                                                        0x03, temp.RStatus, temp.GStatus, temp.BStatus, 0, 0
                                                        });
                                                }
                                                else if (common.Type == DeviceType.LightMixDimming)
                                                {
                                                    // Mixed dimmers are addressed by PhysicsLoopID, with
                                                    // the same restore rule.
                                                    LightMixDimming temp = (LightMixDimming)common;
                                                    if (brightness == 100)
                                                    {
                                                        if (temp.LastOpenBrightness == 0)
                                                        {
                                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                            {
                                                                temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                            });
                                                        }
                                                        else
                                                        {
                                                            returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                            {
                                                            temp.PhysicsLoopID, temp.LastOpenBrightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                        {
                                                        temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                        });
                                                    }
                                                }
                                                else if (common.Type == DeviceType.LightMixSwitch)
                                                {
                                                    LightMixSwitch temp = (LightMixSwitch)common;
                                                    returnBytes = Control.ControlBytesSendHasReturn(Command.SetSingleLight, common.SubnetID, common.DeviceID, new byte[4]
                                                    {
                                                        temp.PhysicsLoopID, brightness, temp.DelayTimeHeight, temp.DelayTimeLow
                                                    });
                                                }
                                                else returnBytes = new byte[1];
                                                // The reply check runs on the sender thread; only
                                                // the tip itself is posted to the main thread.
                                                if (showTip)
                                                {
                                                    if (returnBytes == null)
                                                    {
                                                        Application.RunOnMainThread(() =>
                                                        {
                                                            MainPage.AddTip((common.Name + Language.StringByID(MyInternationalizationString.ControlFailure)), 3000);
                                                        });
                                                    }
                                                }
                                            }
                                            catch { }
                                            finally { lock (SendLocker) { mSendCount--; } }
                                        })
                                        { IsBackground = true }.Start();
                                        // Staggers the thread starts by 100 ms so commands go out
                                        // one after another instead of all at once.
                                        Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                    }

                    // Waits in 100 ms steps until every started sender has finished.
                    while (mSendCount > 0)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch
                {
                    // Errors in the walk itself are logged and swallowed, and the finally block
                    // still hides the overlay.
                    Utlis.WriteLine("controlAllLight catch");
                }
                finally
                {
                    // Posted from finally, so the overlay closes on both the normal path and the
                    // error path.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                    Utlis.WriteLine("controlAllLight Loading.Hide");
                }
            });
        }
        /// <summary>
        /// Builds the whole page: a title bar with back and settings buttons, an all-on/all-off
        /// bar, one summary row per named room, and a toggle row that expands
        /// equipmentListScrolView into per-light controls. It must run on the main thread after
        /// construction. If the saved ShowRoomLightList setting is on, the toggle handler is
        /// invoked at the end. btnShowAll starts unselected and the handler flips it, so that call
        /// expands the list and saves true again.
        /// </summary>
        public void showAllRoomLights()
        {
            // The title bar sits 36 units down and is 90 units tall, so its bottom is at 126 in
            // design units; the body height below subtracts this.
            FrameLayout toolBarView = new FrameLayout() { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90), BackgroundColor = SkinStyle.Current.MainColor };
            AddChidren(toolBarView);
            Button toolBarTextButton = new Button() { TextAlignment = TextAlignment.Center, Text = Language.StringByID(MyInternationalizationString.Lights), TextColor = SkinStyle.Current.TextColor1, TextSize = 19 };
            toolBarView.AddChidren(toolBarTextButton);
            // The logo button at the right of the title bar opens the settings view.
            Button modButton = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), UnSelectedImagePath = MainPage.LogoString };
            toolBarView.AddChidren(modButton);
            modButton.MouseUpEventHandler += ((sender, e) =>
            {
                UserMiddle.ShowSettingView();
            });
            // The back button has separate normal and pressed images.
            Button backButton = new Button() { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png" };
            toolBarView.AddChidren(backButton);
            backButton.MouseUpEventHandler += ((sender, e) =>
            {
                // Going back moves the containing PageLayout one page down and clears curView, so
                // later status updates stop targeting this page.
                PageLayout pageLayout = ((FrameLayout)this.Parent) as PageLayout;
                pageLayout.PageIndex--;
                curView = null;
            });
            // The all-on/all-off bar sits directly under the title bar and is 110 units tall,
            // which the body height also subtracts.
            FrameLayout frameLayout = new FrameLayout() { Height = Application.GetRealHeight(110), BackgroundColor = SkinStyle.Current.TitileView, Y = toolBarView.Bottom };
            AddChidren(frameLayout);
            // The two halves are each 320 units wide; all-off starts at all-on's right edge.
            Button btnAllON = new Button() { Width = Application.GetRealWidth(320), TextSize = 16, TextID = MyInternationalizationString.ALLON, TextColor = SkinStyle.Current.TextColor1 };
            frameLayout.AddChidren(btnAllON);
            Button btnAllOff = new Button() { Width = Application.GetRealWidth(320), X = btnAllON.Right, TextSize = 16, TextID = MyInternationalizationString.ALLOFF, TextColor = SkinStyle.Current.TextColor1 };
            // One-pixel divider placed at the boundary between the two halves.
            Button btnSegmentationLine = new Button() { Width = 1, BackgroundColor = SkinStyle.Current.White20Transparent, X = btnAllON.Right };
            frameLayout.AddChidren(btnSegmentationLine);
            // Tapping all-on highlights it, un-highlights all-off, and asks for confirmation.
            // controlAllLight(100) runs only when the alert reports a positive result.
            btnAllON.MouseUpEventHandler += ((sender, e) =>
            {
                btnAllON.TextColor = SkinStyle.Current.SelectedColor;
                btnAllOff.TextColor = SkinStyle.Current.TextColor1;
                Alert a = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SureOpenAllLight), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                a.Show();
                a.ResultEventHandler += ((Alert sender2, bool e2) =>
                {
                    if (e2)
                    {
                        controlAllLight(100);
                    }
                });
            });
            frameLayout.AddChidren(btnAllOff);
            // Mirror of all-on: confirmation, then controlAllLight(0), which switches every light
            // off.
            btnAllOff.MouseUpEventHandler += ((sender, e) =>
            {
                btnAllON.TextColor = SkinStyle.Current.TextColor1;
                btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
                Alert a = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SureCloseAllLight), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                a.Show();
                a.ResultEventHandler += ((Alert sender2, bool e2) =>
                {
                    if (e2)
                    {
                        controlAllLight(0);
                    }
                });
            });
            // Fills the space under the two bars: the design height minus 126 for the title bar
            // and 110 for the all-on/off bar. Example: a design height of 1136 gives a list 900
            // design units tall.
            bodyScrolView = new VerticalScrolViewLayout() { Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110), Y = frameLayout.Bottom };
            AddChidren(bodyScrolView);
            // Rooms appear in Room.Lists order, and only rooms with a name get a row.
            foreach (Room room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    // Only the six lighting types count toward a room's row. FindAll returns an
                    // empty list rather than null, so every named room gets a row even when it has
                    // no lights.
                    List<Common> lightList = room.DeviceList.FindAll(obj => { return (obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightRGB || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.LightMixDimming) || obj.Type == DeviceType.LightDALI; });
                    if (lightList != null)
                    {
                        // The row frame's Tag is the room name, which is how updateLigthOnCount
                        // finds it later; the 1-unit button added after it serves as a divider.
                        FrameLayout frameLayout1 = new FrameLayout() { Height = Application.GetRealHeight(110), BackgroundColor = SkinStyle.Current.ViewColor };
                        frameLayout1.Tag = room.Name;
                        bodyScrolView.AddChidren(frameLayout1);
                        Button button = new Button() { Height = 1, SelectedBackgroundColor = SkinStyle.Current.MainColor, BackgroundColor = SkinStyle.Current.MainColor };
                        bodyScrolView.AddChidren(button);
                        Button buttonPoint = new Button() { Width = Application.GetRealWidth(10), Height = Application.GetRealHeight(10), X = Application.GetRealWidth(30), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Item/Point.png", SelectedImagePath = "Item/Point.png" };
                        frameLayout1.AddChidren(buttonPoint);
                        Button roomNameButton = new Button() { Text = room.Name, X = buttonPoint.Right + Application.GetRealWidth(20), TextAlignment = TextAlignment.CenterRight, TextColor = SkinStyle.Current.TextColor1, SelectedTextColor = SkinStyle.Current.TextColor1 };
                        frameLayout1.AddChidren(roomNameButton);
                        // Disabled EditText used as a count badge. It starts with the room's total
                        // number of lights, and the task below replaces it with the lit count when
                        // at least one light is on.
                        EditText btnNumber = new EditText() { Width = Application.GetMinRealAverage(50), Height = Application.GetMinRealAverage(35), X = Application.GetRealWidth(470), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Item/LightingCount.png", SelectedImagePath = "Item/LightingCount.png", Enable = false, Text = lightList.Count.ToString(), TextColor = SkinStyle.Current.TextColor1, TextAlignment = TextAlignment.Center };
                        btnNumber.Tag = room.Name;
                        frameLayout1.AddChidren(btnNumber);
                        // Light icon placed directly right of the badge; its selected image marks
                        // a room with lights on.
                        Button btnLightIcon = new Button() { Width = Application.GetMinRealAverage(100), Height = Application.GetMinRealAverage(80), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Item/RH_Lights.png", SelectedImagePath = "Item/RH_LightsSelected.png", X = btnNumber.Right };
                        frameLayout1.AddChidren(btnLightIcon);
                        // Tapping the room name opens that room's light page as page 2 of the
                        // device page view.
                        roomNameButton.MouseUpEventHandler += ((sender, e) =>
                        {
                            UserLightPage userLightPage = new UserLightPage(room);
                            UserMiddle.DevicePageView.AddChidren(userLightPage);
                            userLightPage.showLightsRoom();
                            UserMiddle.DevicePageView.PageIndex = 2;
                        });
                        // Counts lit lights off the main thread and changes the row only when the
                        // count is positive, leaving the total shown otherwise.
                        Task.Run(() =>
                        {
                            int lightonCount = 0;
                            foreach (var common in room.DeviceList)
                            {
                                if (common.Type == DeviceType.LightDimming || common.Type == DeviceType.LightMixDimming)
                                {
                                    if ((common as LightDimming).CurrentBrightness > 0)
                                        lightonCount++;
                                }
                                else if (common.Type == DeviceType.LightRGB)
                                {
                                    if ((common as LightLogic).CurrentBrightness > 0)
                                        lightonCount++;
                                }
                                else if (common.Type == DeviceType.LightSwitch || common.Type == DeviceType.LightMixSwitch)
                                {
                                    // In this initial count, relay lights are counted only at
                                    // exactly 100.
                                    if ((common as LightSwitch).CurrentBrightness == 100)
                                        lightonCount++;
                                }
                                else if (common.Type == DeviceType.LightDALI)
                                {
                                    // In this initial count, DALI loops are also counted only at
                                    // exactly 100.
                                    if ((common as LightDALI).CurrentBrightness == 100)
                                        lightonCount++;
                                }
                            }
                            // The badge colour, the text and the icon are all set in one posted
                            // callback, so they change together.
                            if (lightonCount > 0)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    btnNumber.TextColor = SkinStyle.Current.SelectedColor;
                                    btnNumber.Text = lightonCount.ToString();
                                    btnLightIcon.IsSelected = true;
                                });
                            }
                        });
                    }
                }
            }
            // Toggle row: tapping either the label or the arrow runs the same handler, which
            // expands or collapses the per-light list.
            FrameLayout singleTabFrame = new FrameLayout() { Height = Application.GetRealHeight(85), BackgroundColor = SkinStyle.Current.MainColor };
            bodyScrolView.AddChidren(singleTabFrame);
            Button btnShowAll = new Button() { X = Application.GetRealWidth(20), TextAlignment = TextAlignment.CenterRight, Text = Language.StringByID(MyInternationalizationString.AllLight), TextColor = SkinStyle.Current.TextColor1, SelectedTextColor = SkinStyle.Current.TextColor1 };
            singleTabFrame.AddChidren(btnShowAll);
            // The arrow starts selected, and the handler then keeps it equal to the label's state.
            Button downSelectedButton = new Button() { X = Application.GetRealWidth(550), Height = Application.GetRealHeight(50), Width = Application.GetRealWidth(55), UnSelectedImagePath = "Item/Down.png", SelectedImagePath = "Item/DownSelected.png", Gravity = Gravity.CenterVertical, IsSelected = true };
            singleTabFrame.AddChidren(downSelectedButton);
            // Starts with the body height minus the toggle row. Building the list sets it to the
            // full body height, and collapsing sets it to 0.
            equipmentListScrolView = new VerticalScrolViewLayout() { Height = bodyScrolView.Height - singleTabFrame.Height };
            bodyScrolView.AddChidren(equipmentListScrolView);
            // Tally of rows built, captured by the handler; it grows with each device row and is
            // reset to 0 when the list collapses.
            var LightCount = 0;
            // Toggle handler: it flips the label's selection, copies it to the arrow, saves the
            // choice in UserConfig, then rebuilds or hides the list. On expand, the list is
            // cleared and rebuilt from Room.Lists, so every expand reflects the current devices
            // and attaches fresh event handlers.
            EventHandler<MouseEventArgs> mouseUpEventHandler = ((sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                btnShowAll.IsSelected = !btnShowAll.IsSelected;
                downSelectedButton.IsSelected = btnShowAll.IsSelected;
                // The choice is saved before the rebuild, so the next page build restores the same
                // state through the check at the end of showAllRoomLights.
                UserConfig.Instance.ShowRoomLightList = btnShowAll.IsSelected;
                UserConfig.Instance.SaveUserConfig();
                // The build is posted to the main thread from a task, and the overlay hide is
                // posted afterwards from the finally block.
                Task.Run(() =>
                {
                    try
                    {
                        Application.RunOnMainThread(() =>
                        {
                            if (btnShowAll.IsSelected)
                            {
                                // Clearing first means repeated expands never stack duplicate
                                // rows.
                                equipmentListScrolView.RemoveAll();
                                foreach (Room room in Room.Lists)
                                {
                                    if (room != null)
                                    {
                                        if (!string.IsNullOrEmpty(room.Name))
                                        {

                                            try
                                            {
                                                // One row per lighting device, in room order. Each
                                                // row frame is tagged "UpdataKey" with the device's
                                                // CommonLoopID ("RGB" is appended for RGB loops) so
                                                // UpdateStatus can find it.
                                                foreach (Common common in room.DeviceList)
                                                {
                                                    Utlis.WriteLine(common.Name + " : " + common.Type.ToString());
                                                    // Mixed relay row with a single on/off switch. A tap
                                                    // flips the switch, sets CurrentBrightness to 100 or
                                                    // 0, and sends that value to PhysicsLoopID with the
                                                    // device's delay bytes, without waiting for a reply.
                                                    if (common.Type == DeviceType.LightMixSwitch)
                                                    {
                                                        LightCount++;
                                                        LightMixSwitch light = common as LightMixSwitch;
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(130) };
                                                        tempFrame.AddTag("UpdataKey", common.CommonLoopID);
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        // A 3-unit divider at Y 127 closes off the bottom of
                                                        // the 130-unit row.
                                                        Button button = new Button() { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);
                                                        // The label shows "room-light" and is disabled, so
                                                        // taps on it do nothing.
                                                        Button lightNameButton = new Button() { X = Application.GetRealWidth(20), TextAlignment = TextAlignment.CenterRight, Text = room.Name + "-" + light.Name, TextColor = SkinStyle.Current.TextColor1, SelectedTextColor = SkinStyle.Current.TextColor1, Enable = false };
                                                        tempFrame.AddChidren(lightNameButton);
                                                        Button tempSiwtch = new Button() { Width = Application.GetMinRealAverage(90), Height = Application.GetMinRealAverage(53), X = Application.GetRealWidth(530), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
                                                        tempFrame.AddChidren(tempSiwtch);
                                                        tempSiwtch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                                                            if (tempSiwtch.IsSelected)
                                                            {
                                                                light.CurrentBrightness = 100;

                                                            }
                                                            else
                                                            {
                                                                light.CurrentBrightness = 0;
                                                            }
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.PhysicsLoopID,  light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow
                                                                });
                                                        });
                                                        // The switch starts on only when the brightness is
                                                        // exactly 100.
                                                        if (light.CurrentBrightness == 100)
                                                        {
                                                            tempSiwtch.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightSwitch)
                                                    {
                                                        // Plain relay row; it behaves like the mixed one
                                                        // except that it addresses LoopID.
                                                        LightCount++;
                                                        LightSwitch light = common as LightSwitch;
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(130) };
                                                        tempFrame.AddTag("UpdataKey", common.CommonLoopID);
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        Button button = new Button() { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);
                                                        Button lightNameButton = new Button() { X = Application.GetRealWidth(20), TextAlignment = TextAlignment.CenterRight, Text = room.Name + "-" + light.Name, TextColor = SkinStyle.Current.TextColor1, SelectedTextColor = SkinStyle.Current.TextColor1, Enable = false };
                                                        tempFrame.AddChidren(lightNameButton);
                                                        Button tempSiwtch = new Button() { Width = Application.GetMinRealAverage(90), Height = Application.GetMinRealAverage(53), X = Application.GetRealWidth(530), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
                                                        tempFrame.AddChidren(tempSiwtch);
                                                        tempSiwtch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                                                            if (tempSiwtch.IsSelected)
                                                            {
                                                                light.CurrentBrightness = 100;
                                                            }
                                                            else
                                                            {
                                                                light.CurrentBrightness = 0;
                                                            }
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow
                                                                });
                                                        });
                                                        if (light.CurrentBrightness == 100)
                                                        {
                                                            tempSiwtch.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightDimming)
                                                    {
                                                        // Dimmer row with a slider, which is hidden when the
                                                        // device has no dimming function, and a switch. The
                                                        // name sits at the top left when the slider shows
                                                        // and is centred vertically otherwise.
                                                        LightCount++;
                                                        LightDimming light = common as LightDimming;
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(130) };
                                                        tempFrame.AddTag("UpdataKey", light.CommonLoopID);
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        Button button = new Button() { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);
                                                        Button lightNameButton = new Button()
                                                        {
                                                            X = Application.GetRealWidth(20),
                                                            Y = Application.GetRealHeight(10),
                                                            TextAlignment = light.DimmingFunction ? TextAlignment.TopLeft : TextAlignment.CenterRight,
                                                            Text = room.Name + "-" + light.Name,
                                                            TextColor = SkinStyle.Current.TextColor1,
                                                            SelectedTextColor = SkinStyle.Current.TextColor1,
                                                            Enable = false
                                                        };
                                                        if (!light.DimmingFunction) lightNameButton.Y = 0;
                                                        tempFrame.AddChidren(lightNameButton);
                                                        HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar() { Width = Application.GetRealWidth(420), Height = Application.GetRealHeight(110), X = Application.GetRealWidth(20), Y = Application.GetRealHeight(20), Visible = light.DimmingFunction };
                                                        // The Tag holds the time of the last send or
                                                        // release. DateTime.MinValue means none yet, so the
                                                        // first drag step passes the throttle and
                                                        // UpdateStatus may move the thumb right away.
                                                        tempLightSeekBar.Tag = DateTime.MinValue;
                                                        tempLightSeekBar.Progress = light.CurrentBrightness;
                                                        tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                                                        tempFrame.AddChidren(tempLightSeekBar);
                                                        Utlis.WriteLine(common.Name + " : " + "3");
                                                        Button tempSwitch = new Button() { Width = Application.GetMinRealAverage(90), Height = Application.GetMinRealAverage(53), X = Application.GetRealWidth(530), Y = Application.GetRealHeight(50), UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
                                                        tempFrame.AddChidren(tempSwitch);
                                                        // The slider carries the same key as its row frame;
                                                        // the key is set for reference, and UpdateStatus
                                                        // matches on the frame.
                                                        tempLightSeekBar.AddTag("UpdataKey", light.CommonLoopID);
                                                        // While dragging, the switch follows the value. The
                                                        // end values 0 and 100 are sent at once with
                                                        // SendCount.Zero, so a drag to either end always
                                                        // reaches the device; other values are sent at most
                                                        // once every 800 ms. Example: after a send at 30,
                                                        // steps to 35 and 40 within the next 300 ms send
                                                        // nothing, and the release handler then sends the
                                                        // final value.
                                                        tempLightSeekBar.ProgressChanged += ((senderp, ep) =>
                                                        {
                                                            if (ep > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            if (ep == 0 || ep == 100)
                                                            {
                                                                light.CurrentBrightness = (byte)ep;
                                                                // Slider sends carry zero delay bytes instead of the
                                                                // device's own delay.
                                                                Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, (byte)ep, 0, 0
                                                                }, SendCount.Zero);
                                                                tempLightSeekBar.Tag = DateTime.Now;
                                                                return;
                                                            }
                                                            // The cast assumes Tag still holds the DateTime set
                                                            // when the row was built or at the last send.
                                                            if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 800)
                                                            {
                                                                return;
                                                            }
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, (byte)ep, 0, 0
                                                                }, SendCount.Zero);
                                                            light.CurrentBrightness = (byte)ep;
                                                        });
                                                        // On release, the final value is sent with the
                                                        // default send count and stored as
                                                        // LastOpenBrightness, even when it is 0; the switch
                                                        // and CurrentBrightness follow. Stamping the Tag
                                                        // first stops UpdateStatus from moving the thumb for
                                                        // the next 3 seconds.
                                                        tempLightSeekBar.MouseUpEventHandler += ((sender1, e1) =>
                                                        {
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            light.LastOpenBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, (byte)tempLightSeekBar.Progress, 0, 0
                                                                });
                                                            if (tempLightSeekBar.Progress > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                        });
                                                        // Switch tap flips the state. An unset
                                                        // LastOpenBrightness becomes 100, so the first
                                                        // switch-on of a light never set by the slider goes
                                                        // to full. When on, the slider jumps to the
                                                        // remembered level; when off, it goes to 0. This
                                                        // command uses the device's delay bytes, unlike the
                                                        // slider sends.
                                                        tempSwitch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSwitch.IsSelected = !tempSwitch.IsSelected;
                                                            if (light.LastOpenBrightness == 0)
                                                            {
                                                                light.LastOpenBrightness = 100;
                                                            }
                                                            if (tempSwitch.IsSelected)
                                                            {
                                                                tempLightSeekBar.Progress = light.LastOpenBrightness > 0 ? light.LastOpenBrightness : 100;
                                                            }
                                                            else
                                                            {
                                                                tempLightSeekBar.Progress = 0;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow
                                                                });
                                                        });
                                                        // The switch starts on for any brightness above
                                                        // zero.
                                                        if (light.CurrentBrightness > 0)
                                                        {
                                                            tempSwitch.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightMixDimming)
                                                    {
                                                        // Mixed dimmer row: the same layout and behaviour as
                                                        // the dimmer row, except that commands address
                                                        // PhysicsLoopID and the drag throttle is 500 ms.
                                                        LightCount++;
                                                        LightMixDimming light = common as LightMixDimming;
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(130) };
                                                        tempFrame.AddTag("UpdataKey", light.CommonLoopID);
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        Button button = new Button() { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);
                                                        Button lightNameButton = new Button()
                                                        {
                                                            X = Application.GetRealWidth(20),
                                                            Y = Application.GetRealHeight(10),
                                                            TextAlignment = light.DimmingFunction ? TextAlignment.TopLeft : TextAlignment.CenterRight,
                                                            Text = room.Name + "-" + light.Name,
                                                            TextColor = SkinStyle.Current.TextColor1,
                                                            SelectedTextColor = SkinStyle.Current.TextColor1,
                                                            Enable = false
                                                        };
                                                        if (!light.DimmingFunction) lightNameButton.Y = 0;
                                                        tempFrame.AddChidren(lightNameButton);
                                                        HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar() { Width = Application.GetRealWidth(420), Height = Application.GetRealHeight(110), X = Application.GetRealWidth(20), Y = Application.GetRealHeight(20), Visible = light.DimmingFunction };
                                                        tempLightSeekBar.Tag = DateTime.MinValue;
                                                        tempLightSeekBar.Progress = light.CurrentBrightness;
                                                        tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                                                        tempFrame.AddChidren(tempLightSeekBar);
                                                        Button tempSwitch = new Button() { Width = Application.GetMinRealAverage(90), Height = Application.GetMinRealAverage(53), X = Application.GetRealWidth(530), Y = Application.GetRealHeight(50), UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
                                                        tempFrame.AddChidren(tempSwitch);
                                                        tempLightSeekBar.AddTag("UpdataKey", light.CommonLoopID);
                                                        tempLightSeekBar.ProgressChanged += ((senderp, ep) =>
                                                        {
                                                            if (ep > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            if (ep == 0 || ep == 100)
                                                            {
                                                                light.CurrentBrightness = (byte)ep;
                                                                Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.PhysicsLoopID, (byte)ep, 0, 0
                                                                }, SendCount.Zero);
                                                                tempLightSeekBar.Tag = DateTime.Now;
                                                                return;
                                                            }
                                                            // Intermediate values are throttled to one send per
                                                            // 500 ms. Example: a step at 0 ms sends, a step at
                                                            // 300 ms is dropped, and a step at 600 ms sends
                                                            // again.
                                                            if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 500)
                                                            {
                                                                return;
                                                            }
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            light.CurrentBrightness = (byte)ep;
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.PhysicsLoopID, (byte)ep, 0, 0
                                                                }, SendCount.Zero);
                                                            if (tempLightSeekBar.Progress > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                        });
                                                        tempLightSeekBar.MouseUpEventHandler += ((sender1, e1) =>
                                                        {
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            // Release stores the value as LastOpenBrightness, so
                                                            // a later switch-on returns to it unless it was 0.
                                                            light.LastOpenBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.PhysicsLoopID, (byte)tempLightSeekBar.Progress, 0, 0
                                                                });
                                                            if (tempLightSeekBar.Progress > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                        });
                                                        tempSwitch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSwitch.IsSelected = !tempSwitch.IsSelected;
                                                            // As in the dimmer row, an unset remembered level
                                                            // becomes 100 before the switch decides the target.
                                                            if (light.LastOpenBrightness == 0)
                                                            {
                                                                light.LastOpenBrightness = 100;
                                                            }
                                                            if (tempSwitch.IsSelected)
                                                            {
                                                                tempLightSeekBar.Progress = light.LastOpenBrightness > 0 ? light.LastOpenBrightness : 100;
                                                            }
                                                            else
                                                            {
                                                                tempLightSeekBar.Progress = 0;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.PhysicsLoopID, light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow
                                                                });
                                                        });
                                                        if (light.CurrentBrightness > 0)
                                                        {
                                                            tempSwitch.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightDALI)
                                                    {
                                                        // DALI row: 140 units tall, or 230 with a tones
                                                        // slider. The divider moves to 227 or 127 so it sits
                                                        // at the bottom in each case.
                                                        LightCount++;
                                                        LightDALI light = common as LightDALI;
                                                        if (light == null)
                                                        {
                                                            Utlis.WriteLine(" lightDali is null ");
                                                        }
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(140) };
                                                        // The row key is read from light before any other
                                                        // use, so the row depends on the cast to LightDALI
                                                        // having succeeded.
                                                        tempFrame.AddTag("UpdataKey", light.CommonLoopID);
                                                        if (light.TonesFunction)
                                                        {
                                                            tempFrame.Height = Application.GetRealHeight(230);
                                                        }
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        Button button = new Button() { Y = light.TonesFunction ? Application.GetRealHeight(227) : Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);
                                                        Button lightNameButton = new Button()
                                                        {
                                                            X = Application.GetRealWidth(20),
                                                            Y = Application.GetRealHeight(10),
                                                            TextAlignment = light.DimmingFunction ? TextAlignment.TopLeft : TextAlignment.CenterRight,
                                                            Text = room.Name + "-" + light.Name,
                                                            TextColor = SkinStyle.Current.TextColor1,
                                                            SelectedTextColor = SkinStyle.Current.TextColor1,
                                                            Enable = false
                                                        };
                                                        if (!light.DimmingFunction) lightNameButton.Y = 0;
                                                        tempFrame.AddChidren(lightNameButton);
                                                        // Small caption above the brightness slider; the
                                                        // slider's Y is taken from the caption's Bottom so
                                                        // the two stack.
                                                        Button brightnessLabel = new Button()
                                                        {
                                                            Width = Application.GetRealWidth(420),
                                                            Height = Application.GetRealHeight(25),
                                                            X = Application.GetRealWidth(20),
                                                            Y = Application.GetRealHeight(60),
                                                            TextSize = 10,
                                                            TextID = MyInternationalizationString.brightness,
                                                            TextAlignment = TextAlignment.CenterRight,
                                                        };
                                                        tempFrame.AddChidren(brightnessLabel);
                                                        HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar()
                                                        {
                                                            Width = Application.GetRealWidth(420),
                                                            Height = Application.GetRealHeight(70),
                                                            X = Application.GetRealWidth(20),
                                                            Y = brightnessLabel.Bottom,
                                                            Visible = light.DimmingFunction
                                                        };
                                                        tempLightSeekBar.Tag = DateTime.MinValue;
                                                        tempLightSeekBar.Progress = light.CurrentBrightness;
                                                        tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                                                        tempFrame.AddChidren(tempLightSeekBar);
                                                        // The tones section is built only for lights with
                                                        // TonesFunction: a caption plus a slider where each
                                                        // step is 100 units of colour temperature.
                                                        if (light.TonesFunction)
                                                        {
                                                            Button lightTones = new Button()
                                                            {
                                                                Width = Application.GetRealWidth(420),
                                                                Height = Application.GetRealHeight(25),
                                                                X = Application.GetRealWidth(20),
                                                                Y = tempLightSeekBar.Bottom,
                                                                TextID = MyInternationalizationString.Tones,
                                                                TextAlignment = TextAlignment.CenterRight,
                                                                TextSize = 10,
                                                            };
                                                            tempFrame.AddChidren(lightTones);
                                                            HorizontalSeekBar lightTonesSeekBar = new HorizontalSeekBar() { Width = Application.GetRealWidth(420), Height = Application.GetRealHeight(60), X = Application.GetRealWidth(20), Y = lightTones.Bottom };
                                                            lightTonesSeekBar.Tag = DateTime.MinValue;
                                                            // The slider's range is TonesRange in steps of 100,
                                                            // and its position is the current tone's offset
                                                            // above WarmTones, both by integer division.
                                                            // Example: WarmTones 2700, TonesRange 3800 and
                                                            // CurTone 4000 give Max 38 and Progress 13.
                                                            lightTonesSeekBar.Max = (light.TonesRange / 100);
                                                            lightTonesSeekBar.Progress = (light.CurTone - light.WarmTones) / 100;
                                                            lightTonesSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                                                            tempFrame.AddChidren(lightTonesSeekBar);
                                                            // Marks this slider so UpdateStatus leaves it alone;
                                                            // it carries no "UpdataKey" tag of its own.
                                                            lightTonesSeekBar.AddTag("SeekBar", "Tones");
                                                            // Each step converts back to a tone value and splits
                                                            // it into a high byte and a low byte. Example: step
                                                            // 5 with WarmTones 2700 gives 3200, sent as high 12
                                                            // and low 128 (12 × 256 + 128 = 3200). The send runs
                                                            // on a task and is throttled to one every 100 ms.
                                                            lightTonesSeekBar.ProgressChanged += ((sender2, e4) =>
                                                            {
                                                                int a = (e4 * 100) + light.WarmTones;
                                                                light.CurTones_High = (byte)(a / 256);
                                                                light.CurTones_Low = (byte)(a % 256);
                                                                Task.Run(() =>
                                                                {
                                                                    if ((DateTime.Now - (DateTime)lightTonesSeekBar.Tag).TotalMilliseconds < 100)
                                                                    {
                                                                        return;
                                                                    }
                                                                    lightTonesSeekBar.Tag = DateTime.Now;
                                                                    Control.ControlBytesSend(Command.control_lamp_color_Temperature, light.SubnetID, light.DeviceID, new byte[]
                                                                    {
                                                                        light.LoopID,light.CurTones_High , light.CurTones_Low
                                                                    }, SendCount.Zero);
                                                                    return;
                                                                });
                                                            });
                                                            // On release, the final tone is sent and the light
                                                            // saved through FileUtils.SaveEquipmentMessage under
                                                            // its loop id, so the chosen tone persists.
                                                            lightTonesSeekBar.MouseUpEventHandler += ((sender2, e4) =>
                                                            {
                                                                lightTonesSeekBar.Tag = DateTime.Now;
                                                                int a = ((lightTonesSeekBar.Progress * 100) + light.WarmTones);
                                                                light.CurTones_High = (byte)(a / 256);
                                                                light.CurTones_Low = (byte)(a % 256);
                                                                Control.ControlBytesSend(Command.control_lamp_color_Temperature, light.SubnetID, light.DeviceID, new byte[]
                                                                {
                                                                    light.LoopID,light.CurTones_High , light.CurTones_Low
                                                                }, SendCount.Zero);
                                                                FileUtils.SaveEquipmentMessage(light, (light.LoopID).ToString());
                                                            });
                                                        }
                                                        // The switch sits at X 530 and Y 50, the same spot
                                                        // as in the other dimmer rows.
                                                        Button tempSwitch = new Button()
                                                        {
                                                            Width = Application.GetMinRealAverage(90),
                                                            Height = Application.GetMinRealAverage(53),
                                                            X = Application.GetRealWidth(530),
                                                            Y = Application.GetRealHeight(50),
                                                            UnSelectedImagePath = "Item/SwitchClose.png",
                                                            SelectedImagePath = "Item/SwitchOpen.png"
                                                        };
                                                        tempFrame.AddChidren(tempSwitch);
                                                        tempLightSeekBar.AddTag("UpdataKey", light.CommonLoopID);
                                                        // Each drag step stamps the Tag, sets the switch
                                                        // from the value and writes ep to both
                                                        // CurrentBrightness and LastOpenBrightness, so
                                                        // dragging down to 0 also clears the remembered
                                                        // level. The end values 0 and 100 are sent with
                                                        // SendCount.Zero.
                                                        tempLightSeekBar.ProgressChanged += ((senderp, ep) =>
                                                        {
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            if (tempLightSeekBar.Progress > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            light.CurrentBrightness = light.LastOpenBrightness = (byte)ep;
                                                            if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds >= 500)
                                                            {
                                                                Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, (byte)ep, 0, 0
                                                                }, SendCount.Zero);
                                                            }
                                                            else
                                                            {
                                                                if (tempLightSeekBar.Progress == 0 || tempLightSeekBar.Progress == 100)
                                                                    Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                    {
                                                                    light.LoopID, (byte)ep, 0, 0
                                                                    }, SendCount.Zero);
                                                            }
                                                        });
                                                        // Release sends the final level with the default
                                                        // send count. LastOpenBrightness takes the released
                                                        // value, and CurrentBrightness changes here only
                                                        // when that value is above zero.
                                                        tempLightSeekBar.MouseUpEventHandler += ((sender1, e1) =>
                                                        {
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            light.LastOpenBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[4]
                                                                {
                                                                    light.LoopID, (byte)tempLightSeekBar.Progress, 0, 0
                                                                });
                                                            if (tempLightSeekBar.Progress > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                                light.LastOpenBrightness = light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }

                                                        });
                                                        // A switch tap computes the target directly: off is
                                                        // 0, and on is the last open level, or 100 when none
                                                        // is stored. The slider moves to match, and the
                                                        // command uses zero delay bytes.
                                                        tempSwitch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSwitch.IsSelected = !tempSwitch.IsSelected;
                                                            int setV = 0;
                                                            if (tempSwitch.IsSelected)
                                                            {
                                                                setV = light.LastOpenBrightness > 0 ? light.LastOpenBrightness : 100;
                                                            }
                                                            Utlis.WriteLine("ssssd " + setV);
                                                            light.CurrentBrightness = (byte)setV;
                                                            tempLightSeekBar.Progress = setV;
                                                            Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[]
                                                                {
                                                                    light.LoopID, light.CurrentBrightness,
                                                                    0, 0
                                                                });
                                                        });
                                                        if (light.CurrentBrightness > 0)
                                                        {
                                                            tempSwitch.IsSelected = true;
                                                        }
                                                    }
                                                    else if (common.Type == DeviceType.LightRGB)
                                                    {
                                                        // RGB row: the slider and switch send
                                                        // SetLogicLoopColor with the stored R, G and B
                                                        // values, changing only the brightness. If the list
                                                        // entry is not a LightLogic, a copy is loaded from
                                                        // the JSON file at common.SavePath, and the widgets
                                                        // then act on that copy.
                                                        LightCount++;
                                                        LightLogic light = common as LightLogic;
                                                        if (light == null)
                                                        {
                                                            light = JsonConvert.DeserializeObject<LightLogic>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(common.SavePath)));
                                                        }
                                                        FrameLayout tempFrame = new FrameLayout() { Height = Application.GetRealHeight(130) };
                                                        // The row key is CommonLoopID plus "RGB", unlike the
                                                        // slider's key. A flag must carry the suffix to
                                                        // reach this row in UpdateStatus, and
                                                        // updateLigthOnCount strips it before its room
                                                        // lookup.
                                                        tempFrame.AddTag("UpdataKey", light.CommonLoopID + "RGB");
                                                        equipmentListScrolView.AddChidren(tempFrame);
                                                        Button button = new Button() { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor, SelectedBackgroundColor = SkinStyle.Current.MainColor };
                                                        tempFrame.AddChidren(button);

                                                        Button lightNameButton = new Button()
                                                        {
                                                            X = Application.GetRealWidth(20),
                                                            Y = Application.GetRealHeight(10),
                                                            TextAlignment = light.DimmingFunction ? TextAlignment.TopLeft : TextAlignment.CenterRight,
                                                            Text = room.Name + "-" + light.Name,
                                                            TextColor = SkinStyle.Current.TextColor1,
                                                            Enable = false
                                                        };
                                                        if (!light.DimmingFunction) lightNameButton.Y = 0;
                                                        tempFrame.AddChidren(lightNameButton);
                                                        HorizontalSeekBar tempLightSeekBar = new HorizontalSeekBar() { Width = Application.GetRealWidth(420), Height = Application.GetRealHeight(110), X = Application.GetRealWidth(20), Y = Application.GetRealHeight(20), Visible = light.DimmingFunction };
                                                        tempLightSeekBar.Tag = DateTime.MinValue;
                                                        tempLightSeekBar.Progress = light.CurrentBrightness;
                                                        tempLightSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                                                        tempFrame.AddChidren(tempLightSeekBar);
                                                        Button tempSwitch = new Button() { Width = Application.GetMinRealAverage(90), Height = Application.GetMinRealAverage(53), X = Application.GetRealWidth(530), Y = Application.GetRealHeight(50), UnSelectedImagePath = "Item/SwitchClose.png", SelectedImagePath = "Item/SwitchOpen.png" };
                                                        tempFrame.AddChidren(tempSwitch);
                                                        tempLightSeekBar.AddTag("UpdataKey", light.CommonLoopID);
                                                        // Dragging sends at most once every 500 ms, with no
                                                        // special case for the end values; the release
                                                        // handler covers the final one.
                                                        tempLightSeekBar.ProgressChanged += ((senderp, ep) =>
                                                        {
                                                            if ((DateTime.Now - (DateTime)tempLightSeekBar.Tag).TotalMilliseconds < 500)
                                                            {
                                                                return;
                                                            }
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            light.CurrentBrightness = (byte)ep;
                                                            // Payload order: loop, brightness, a fixed byte, two
                                                            // zero delay bytes, a fixed byte, then R, G and B,
                                                            // then two zeros.
                                                            Control.ControlBytesSend(Command.SetLogicLoopColor, light.SubnetID, light.DeviceID, new byte[]
                                                            {
                                                                light.LoopID, light.CurrentBrightness, 0xFE,0x00,0x00,
                                                                0x03,light.RStatus, light.GStatus, light.BStatus, 0, 0
                                                            }, SendCount.Zero);
                                                            if (light.CurrentBrightness > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            light.CurrentBrightness = (byte)ep;
                                                        });
                                                        // On release, the level is stored as both current
                                                        // and last-open brightness and sent. When it is
                                                        // above zero, the light is also serialised to a file
                                                        // named from the subnet, the device and a two-digit
                                                        // loop number. Example: subnet 1, device 20, loop 3
                                                        // gives Equipment_LightRGB_1_20_03.
                                                        tempLightSeekBar.MouseUpEventHandler += ((sender1, e1) =>
                                                        {
                                                            tempLightSeekBar.Tag = DateTime.Now;
                                                            light.CurrentBrightness = light.LastOpenBrightness = Convert.ToByte(tempLightSeekBar.Progress);
                                                            Control.ControlBytesSend(Command.SetLogicLoopColor, light.SubnetID, light.DeviceID, new byte[]
                                                            {
                                                                light.LoopID, light.CurrentBrightness,
                                                                0xFE,0x00,0x00,
                                                                0x03,light.RStatus, light.GStatus, light.BStatus, 0, 0
                                                            }, SendCount.Zero);
                                                            if (light.CurrentBrightness > 0)
                                                            {
                                                                tempSwitch.IsSelected = true;
                                                                FileUtils.WriteFileByBytes("Equipment_LightRGB_" + light.SubnetID.ToString() + "_" + light.DeviceID.ToString() + "_" + (light.LoopID < 10 ? "0" + light.LoopID.ToString() : light.LoopID.ToString()), CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(light)));
                                                            }
                                                            else
                                                            {
                                                                tempSwitch.IsSelected = false;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                        });
                                                        // The switch payload uses the stored custom open and
                                                        // close delays, while slider sends use zeros. An
                                                        // unset remembered level is first raised to 100.
                                                        tempSwitch.MouseUpEventHandler += ((sender3, e3) =>
                                                        {
                                                            tempSwitch.IsSelected = !tempSwitch.IsSelected;
                                                            if (light.LastOpenBrightness == 0)
                                                            {
                                                                light.LastOpenBrightness = 100;
                                                            }
                                                            if (tempSwitch.IsSelected)
                                                            {
                                                                tempLightSeekBar.Progress = light.LastOpenBrightness;
                                                            }
                                                            else
                                                            {
                                                                tempLightSeekBar.Progress = 0;
                                                            }
                                                            light.CurrentBrightness = (byte)tempLightSeekBar.Progress;
                                                            Control.ControlBytesSend(Command.SetLogicLoopColor, light.SubnetID, light.DeviceID, new byte[]
                                                            {
                                                                light.LoopID, light.CurrentBrightness, 254,light.CustomDelayTimeOpen,light.CustomDelayTimeClose,
                                                                3, light.RStatus, light.GStatus, light.BStatus, 0, 0
                                                            }, SendCount.Zero);
                                                        });
                                                        if (light.CurrentBrightness > 0)
                                                        {
                                                            tempSwitch.IsSelected = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (NullReferenceException e1)
                                            {
                                                // A null reference while building a room's rows is
                                                // logged and ends that room's rows; the outer loop
                                                // continues with the next room.
                                                Utlis.WriteLine("null exception : " + e1.Source);
                                            }
                                            // Set after each room, so the list takes the full body
                                            // height once anything has been built.
                                            equipmentListScrolView.Height = bodyScrolView.Height;
                                        }
                                    }
                                }
                                Utlis.WriteLine("Run ended!!");
                            }
                            else
                            {
                                // Collapsing only hides the list by setting its height to 0; the
                                // rows stay until the next expand clears them.
                                equipmentListScrolView.Height = 0;
                                LightCount = 0;
                            }
                        });

                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Posted from finally, so the overlay closes even when posting the build
                        // fails.
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });

            });
            // The label and the arrow share one handler, so either one toggles the list.
            btnShowAll.MouseUpEventHandler += mouseUpEventHandler;
            downSelectedButton.MouseUpEventHandler += mouseUpEventHandler;
            if (UserConfig.Instance.ShowRoomLightList)
            {
                mouseUpEventHandler(btnShowAll, new MouseEventArgs());
            }
            Utlis.WriteLine("L6");
        }
        /// <summary>
        /// Starts a background thread that asks devices for their current lighting state, replacing
        /// any earlier reader. A device is queried when its LastUpdateTime plus Common.Time minutes
        /// is not in the future. Passing isRead true first sets LastUpdateTime to DateTime.MinValue
        /// for the listed types, which makes them all due. Replies are not handled in this method.
        /// </summary>
        public static void readAllStatus(bool isRead = false)
        {
            if (isRead)
            {
                foreach (Room r in Room.Lists)
                {
                    if (r != null)
                    {
                        // Forced-refresh list: dimmers, relays, logic lights, mixed modules and
                        // fan modules, with RGB loops handled separately just after. DALI loops
                        // are not in this list, so they are read only when their own timestamp has
                        // expired.
                        foreach (Common common in r.DeviceList.FindAll(obj => { return obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightLogic || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.FanModule; }))
                        {
                            common.LastUpdateTime = DateTime.MinValue;
                        }
                        foreach (Common common in r.DeviceList.FindAll(obj => { return obj.Type == DeviceType.LightRGB; }))
                            common.LastUpdateTime = DateTime.MinValue;
                    }
                }
            }
            // Abort is attempted on the previous reader. Where the runtime does not support it,
            // the exception is swallowed and a new reader starts anyway.
            if (thread != null)
            {
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            thread = new Thread(() =>
            {
                try
                {
                    // Keys of devices already read whole in this pass, in the form
                    // type_subnet_device, so one all-loops request covers every loop of a module.
                    // Example: three dimmer loops on subnet 1, device 20 share the key
                    // LightDimming_1_20 and produce one request.
                    List<string> readed = new List<string>();
                    foreach (Room r in Room.Lists)
                    {
                        // The due test and the type filter are combined, so only expired devices
                        // of these types are visited.
                        foreach (Common common in r.DeviceList.FindAll(obj => { return obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && (obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightLogic || obj.Type == DeviceType.LightDALI || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.FanModule); }))
                        {
                            string str = common.Type.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
                            // Loop numbers above 64 are read one loop at a time, with no
                            // de-duplication and no pause. Loops up to 64 trigger at most one
                            // whole-module read per device and type, followed by a 500 ms pause.
                            if (common.LoopID > 64)
                            {
                                Control.ControlBytesSendHasReturn(Command.ReadLightSingleLoopBrightness, common.SubnetID, common.DeviceID, new byte[1] { common.LoopID });
                            }
                            else if (!readed.Contains(str))
                            {
                                readed.Add(str);
                                Control.ControlBytesSendHasReturn(Command.ReadLightEquipmentAllLoopBrightness, common.SubnetID, common.DeviceID, new byte[0]);
                                Thread.Sleep(500);
                            }
                        }
                        // RGB loops are read by colour after the other types of the same room, one
                        // request per device per pass, using the loop number of the first due RGB
                        // loop found. The key includes the type, so a dimmer read of the same
                        // module does not suppress an RGB read.
                        foreach (Common common in r.DeviceList.FindAll(obj => { return obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && obj.Type == DeviceType.LightRGB; }))
                        {
                            string str = common.Type.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
                            if (!readed.Contains(str))
                            {
                                readed.Add(str);
                                Control.ControlBytesSendHasReturn(Command.ReadLogicLoopColor, common.SubnetID, common.DeviceID, new byte[1] { common.LoopID });
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Clears the static slot only while it still points to this thread, so a
                    // reader that ends after being replaced does not erase the newer reader's
                    // handle.
                    Interlocked.CompareExchange(ref thread, null, Thread.CurrentThread);
                }
            });
            // The thread starts immediately, and readAllStatus returns without waiting for it.
            thread.Start();
        }
    }
}
