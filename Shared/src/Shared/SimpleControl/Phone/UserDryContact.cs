/*
 * Pushes on/off state from the bus to on-screen dry contact buttons, and gathers dry contact
 * devices by room. The most recently constructed instance is kept in a static, so the static
 * UpdataView can reach that instance's scroll view. UpdataView walks a fixed three-level tree
 * (scroll view, then FrameLayout, then FrameLayout, then Button). In it, it finds buttons whose
 * "UpdataKey" tag matches the subnet, device and loop, and sets their selection on the main
 * thread.
 */
using Android.Graphics;
using Android.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Shared.SimpleControl.Phone
{
    public class UserDryContact
    {

        /// <summary>
        /// Overwritten by every constructor call, so only the latest instance receives updates from
        /// UpdataView.
        /// </summary>
        public static UserDryContact curDC = null;

        /// <summary>
        /// Container searched by UpdataView; while it is null, every status update is dropped.
        /// </summary>
        VerticalScrolViewLayout scenesBodyView = null;


        public UserDryContact()
        {
            curDC = this;
        }

        public static void UpdataView(byte subnetID, byte deviceID, byte loopID, Byte status)
        {

            // Returns quietly when no instance exists yet or its view has not been built.
            if (curDC == null || curDC.scenesBodyView == null) return;

            for (int i = 0; i < curDC.scenesBodyView.ChildrenCount; i++)
            {
                // Exact type comparison, so children of a FrameLayout subclass are skipped and
                // only plain FrameLayout and Button nodes are searched.
                if (curDC.scenesBodyView.GetChildren(i).GetType() == typeof(FrameLayout))
                {
                    FrameLayout fl = (FrameLayout)curDC.scenesBodyView.GetChildren(i);
                    for (int j = 0; j < fl.ChildrenCount; j++)
                    {
                        if (fl.GetChildren(j).GetType() == typeof(FrameLayout))
                        {
                            FrameLayout f2 = (FrameLayout)fl.GetChildren(j);
                            for (int k = 0; k < f2.ChildrenCount; k++)
                            {
                                if (f2.GetChildren(k).GetType() == typeof(Button))
                                {
                                    Button btn = (Button)f2.GetChildren(k);
                                    object obj = btn.GetTagByKey("UpdataKey");
                                    // The key is the three numbers in decimal joined by "_" (as
                                    // CommonLoopID), so subnet 1, device 12, loop 3 ("1_12_3") and
                                    // subnet 11, device 2, loop 3 ("11_2_3") stay apart.
                                    if (obj != null && obj.ToString() == subnetID + "_" + deviceID + "_" + loopID)
                                    {
                                        // Every button carrying the matching key is updated, not
                                        // just the first, and each change is posted to the main
                                        // thread because it touches a view.
                                        Application.RunOnMainThread(delegate ()
                                       {

                                           // A status of 0 selects the button; any other value,
                                           // such as 1 or 0xFF, deselects it.
                                           if (status == 0x00)
                                           {
                                               btn.IsSelected = true;
                                           }
                                           else
                                           {
                                               btn.IsSelected = false;
                                           }
                                       });
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }





        public void ShowUserDryContact(Room roomUI = null)
        {

        }


        /// <summary>
        /// With a null room it collects from every room in Room.Lists, in room order and then
        /// device order. The `as` cast adds null for an entry whose Type is DryContact but whose
        /// object is not a DryContact.
        /// </summary>
        List<DryContact> FindAllScenesRoom(Room roomUI)
        {
            List<DryContact> SceneList = new List<DryContact>();
            if (roomUI == null)
            {

                foreach (Room r in Room.Lists)
                {
                    for (int i = 0; i < r.DeviceList.Count; i++)
                    {
                        if (r.DeviceList[i].Type == DeviceType.DryContact)
                        {
                            SceneList.Add(r.DeviceList[i] as DryContact);
                        }

                    }
                }
            }
            else
            {
                for (int i = 0; i < roomUI.DeviceList.Count; i++)
                {
                    if (roomUI.DeviceList[i].Type == DeviceType.DryContact)
                    {
                        SceneList.Add(roomUI.DeviceList[i] as DryContact);
                    }

                }
            }

            return SceneList;
        }
    }
}
