/*
 * Lists saved equipment entries whose obj1 is 1 as rows with a delete button inside a scroll view.
 * Mix-box entries among them are not drawn; they go into a shared static list. Init clears the
 * layout, re-adds the scroll view with the current skin colour and builds the list.
 * ShowEquipmentBase scans the stored file names, reads and parses each candidate, and draws the
 * rows. A confirmed delete removes the file and reruns the whole build, which also refills
 * hideListCommon from scratch.
 */
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;

namespace Shared.SimpleControl.Phone
{
    public class SysMiddle : FrameLayout
    {
        public VerticalScrolViewLayout VerticalScrolViewMiddle = new VerticalScrolViewLayout { Height = Application.GetRealHeight(846), BackgroundColor = SkinStyle.Current.ViewColor };
        /// <summary>
        /// Shared by every instance and replaced with a new list on each rebuild, so it holds only
        /// the mix-box entries found by the most recent ShowEquipmentBase call.
        /// </summary>
        public static List<Common> hideListCommon = new List<Common>();

        public void Init()
        {
            RemoveAll();
            VerticalScrolViewMiddle.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(VerticalScrolViewMiddle);
            ShowEquipmentBase();
        }

        private void ShowEquipmentBase()
        {
            this.VerticalScrolViewMiddle.RemoveAll();
            VerticalScrolViewMiddle.Height = Application.GetRealHeight(936);

            hideListCommon = new List<Common>();

            List<string> list;
            list = FileUtils.ReadFiles(true);
            List<string> cList = new List<string>();

            foreach (string newDev in list)
            {
                // Only names with exactly five underscore-separated parts, the first being
                // "Equipment", are read. A file whose text fails to parse is skipped by the empty
                // catch.
                if (newDev.Split('_').Length == 5 && newDev.Split('_')[0] == "Equipment")
                {
                    byte[] datas = FileUtils.ReadFile(newDev);
                    string strdatas = CommonPage.MyEncodingUTF8.GetString(datas);
                    try
                    {
                        Common common = JsonConvert.DeserializeObject<Common>(strdatas);
                        if (common != null)
                        {
                            // obj1 == 1 is the only test for listing here; entries with any other
                            // value are dropped.
                            if (common.obj1 == 1)
                            {
                                cList.Add(newDev);
                            }
                        }
                    }
                    catch { }
                }
            }

            if (cList.Count != 0)
            {
                // One container frame holds all drawn rows. Its Height grows by one row per drawn
                // entry and its Tag carries the same running total. Both start at 0, so a list
                // made only of mix-box entries leaves an empty frame.
                FrameLayout f = new FrameLayout();
                f.Height = 0;
                f.Tag = 0;
                VerticalScrolViewMiddle.AddChidren(f);

                int n = 0;
                int h = 0;

                foreach (string offlineDevice in cList)
                {
                    byte[] datas1 = FileUtils.ReadFile(offlineDevice);
                    Common common = null;
                    // Each selected file is read and parsed a second time here, this time outside
                    // any try block.
                    common = JsonConvert.DeserializeObject<Common>(CommonPage.MyEncodingUTF8.GetString(datas1));
                    if (common != null)
                    {
                        if (common.isMixBox)
                        {
                            hideListCommon.Add(common);
                        }
                        else
                        {
                            RowLayout rowLayout = new RowLayout { Height = Application.GetRealHeight(93) };
                            // Rows are placed by the count of rows drawn so far, not by list
                            // position. With row height H, the first three drawn entries land at Y
                            // = 0, H and 2H, and mix-box entries take no slot.
                            rowLayout.Y = n++ * rowLayout.Height;
                            f.AddChidren(rowLayout);

                            Button buttonDel = new Button
                            {
                                TextID = MyInternationalizationString.Del,
                                BackgroundColor = SkinStyle.Current.DelColor
                            };
                            buttonDel.MouseUpEventHandler += (sender, e) =>
                            {
                                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipDeleteEquipmentMessage), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                                alert.Show();
                                // Only a confirmed alert deletes. The foreach variable is captured
                                // per iteration, so each button deletes its own row's file. The
                                // full rebuild then redraws the rows that remain.
                                alert.ResultEventHandler += (sender1, e1) =>
                                {
                                    if (e1)
                                    {
                                        FileUtils.DeleteFile(offlineDevice);
                                        this.ShowEquipmentBase();
                                    }
                                };
                            };

                            rowLayout.AddRightView(buttonDel);

                            f.Height += Application.GetRealHeight(93);
                            h += Application.GetRealHeight(93);
                            f.Tag = h;

                            Button imgBtn = new Button
                            {
                                Width = Application.GetRealHeight(13),
                                Height = Application.GetRealHeight(13),
                                X = Application.GetRealWidth(80),
                                UnSelectedImagePath = "Item/Point.png",
                                SelectedImagePath = "Item/PointSelected.png",
                                Gravity = Gravity.Botton,
                            };
                            rowLayout.AddChidren(imgBtn);
                            Button label = new Button
                            {
                                Width = Application.GetRealWidth(642),
                                Height = LayoutParams.MatchParent,
                                Text = common.Name,
                                TextAlignment = TextAlignment.CenterLeft,
                                X = imgBtn.Right + Application.GetRealWidth(20),
                                TextColor = SkinStyle.Current.TextColor1,
                            };
                            rowLayout.AddChidren(label);
                        }
                    }
                }
            }
        }
    }
}
