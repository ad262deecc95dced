/*
 * Lists a room's scenes as a two-column grid of image tiles that ends in an add tile, and lets the
 * user run, edit or delete each scene. ShowUserScene clears and rebuilds the page from the room's
 * scene path list. Each tile's handlers capture that tile's own path and scene, and every add,
 * edit or delete ends by rebuilding the page from the room reloaded from its file. A tap runs a
 * scene and moves the selection to it, while a long press lays an overlay with edit and delete
 * buttons over the tile.
 */
using System;
using System.Collections.Generic;
using EZMonitor;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
	public class UserScenePage : FrameLayout
	{
		
		public static readonly VerticalScrolViewLayout VerticalScrolView_InUserMiddleView = new VerticalScrolViewLayout ();

		/// <summary>
		/// The last tapped scene name button. It starts as a detached button, so the first tap can
		/// deselect it without a null check.
		/// </summary>
		Button beforeClickButton = new Button ();
		/// <summary>
		/// The long-press overlay now shown. Each long press replaces it, and a tap on any scene
		/// name removes it.
		/// </summary>
		FrameLayout LongPressFrameLayout = new FrameLayout();
		public UserScenePage() {

			BackgroundColor = SkinStyle.Current.MainColor;
		}


		/// <summary>
		/// Clears and rebuilds the views on every call; refreshes call it again on the same page.
		/// </summary>
		public void ShowUserScene(Room room) {
			RemoveAll();

			FrameLayout topView = new FrameLayout
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90)
			};
			AddChidren(topView);

			Button btnTitle = new Button
			{
				TextAlignment = TextAlignment.Center,
				Text = Language.StringByID(R.MyInternationalizationString.Scenes),
				TextSize = (float)(19),
				TextColor = SkinStyle.Current.TextColor1,
			};
			topView.AddChidren(btnTitle);
			Button btnLogo = new Button
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				UnSelectedImagePath = MainPage.LogoString,
			};
			topView.AddChidren(btnLogo);
			Button btnBack = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			topView.AddChidren(btnBack);

			// The height is taken from the page's own Height, which must be set before this call.
			FrameLayout bottom = new FrameLayout
			{
				Height = Height - topView.Bottom,
				Y = topView.Bottom,
				BackgroundColor = SkinStyle.Current.ViewColor
			};
			AddChidren(bottom);

			VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout
			{
				Width = LayoutParams.MatchParent,
				Height = LayoutParams.MatchParent,
			};
			bottom.AddChidren(verticalScrolView);

			btnBack.MouseUpEventHandler += (sender, e) =>
			{
				variable(this, room);
			};

			FrameLayout mainDiv;
			mainDiv = new FrameLayout
			{
				Width = LayoutParams.MatchParent,
				Height = Application.GetRealHeight(254)
			};
		//遍历房间中有多少个场景


		if(room != null)
			{
				List<string> sceneFilePathList = room.SceneFilePathList;
				List<string> tempFilePathList = new List<string>();


				// This line makes tempFilePathList refer to the room's own list, so the empty
				// entry added next goes into room.SceneFilePathList itself and is removed again
				// after the loop.
				tempFilePathList = sceneFilePathList;
				// The empty entry stands for the add tile. With three scenes the list holds four
				// items, laid out as rows [0, 1] and [2, add]; an empty room shows the add tile
				// alone.
				tempFilePathList.Add("");
				for(int i=0; i < tempFilePathList.Count; i++)
				{

					// sceneFilePath is declared once per iteration, so each tile's handlers keep
					// their own path and can update it after an edit.
					string sceneFilePath = tempFilePathList[i];

					//以一行两个作为条件
					if(i%2 == 0)
					{
						// Even indices start a new row. The row height is scaled by screen width,
						// like the 320-wide tiles placed in it.
						mainDiv = new FrameLayout
						{
							Height = Application.GetRealWidth(250),
						};
						verticalScrolView.AddChidren(mainDiv);
					}

					// A path with no scene falls back to a new Scene, so a tile is still built for
					// it.
					Scene scene = Scene.GetSceneByFilePath(sceneFilePath);
					if(scene == null)
						scene = new Scene();

					FrameLayout sceneView = new FrameLayout
					{
						Width = Application.GetRealWidth(320),
						BackgroundImagePath=scene.BackgroundImagePath,
					};
					mainDiv.AddChidren(sceneView);

					if(i%2 == 1)
					{
						sceneView.X = Application.GetRealWidth(320);
					}

					if(i == (tempFilePathList.Count-1))
					{

						//添加最后一个视图
						sceneView.BackgroundImagePath = "Item/SceneAdd.png";
						// The add tile opens the scene editor with no scene path; its callback
						// rebuilds the page from the room reread from its file.
						sceneView.MouseUpEventHandler += (sender, e) =>
						{

							Action action = () =>
							{
								ShowUserScene(Room.GetRoomByFilePath(room.RoomFilePath));
							};
							new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(room.RoomFilePath, null, null,
								action);
						};
					}
					else
					{
						// A translucent band 40 high at Y 210 of each tile; no handler is attached
						// to it here.
						Button btnDelete = new Button
						{
							Height = Application.GetRealWidth(40),
							Y = Application.GetRealWidth(210),
							BackgroundColor = SkinStyle.Current.Black50Transparent
						};
						sceneView.AddChidren(btnDelete);


						Button btnBGC = new Button
						{
							UnSelectedImagePath = "Item/Transparent.png",
							SelectedImagePath="Item/SceneSettingBackground.png",
							TextAlignment = TextAlignment.CenterLeft,
							Text = scene.Name,
							TextColor = SkinStyle.Current.TextColor1,
							TextSize = (float)(15)
						};
						sceneView.AddChidren(btnBGC);
						btnBGC.MouseLongEventHandler += (sender, e) => {

							// Scenes with an empty name get no overlay.
							if(string.IsNullOrEmpty(scene.Name))
									return;

							LongPressFrameLayout = new FrameLayout
								{
									BackgroundColor = SkinStyle.Current.SceneTransparentBackColor
								};
								// Tapping the overlay anywhere outside its buttons closes it.
								LongPressFrameLayout.MouseUpEventHandler += (senderDel, eDel) =>
								{
									LongPressFrameLayout.RemoveFromParent();
								};
								sceneView.AddChidren(LongPressFrameLayout);

								Button btnEdit = new Button
								{
									Width = Application.GetRealWidth(70),
									Height = Application.GetRealHeight(76),
									UnSelectedImagePath = "Item/UserSceneEditIcon.png",
									X = Application.GetRealWidth(220),
									Y = Application.GetRealHeight(13),
								};
								LongPressFrameLayout.AddChidren(btnEdit);

                            btnEdit.MouseUpEventHandler += (sender1, e1) =>
                            {
                                // Scenes with busScene set are edited through the base-message
                                // editor; all other scenes open a device editor page.
                                if (scene.busScene)
                                {
                                    new ScenePhoneMethod().AddOrUpdataSceneBaseMassage(room.RoomFilePath, sceneFilePath
                                                                                       , (newSceneFilePath) =>
                                    {
                                        // The callback updates this tile's captured path and
                                        // scene, rebuilds the whole page and sets hasModify.
                                        sceneFilePath = newSceneFilePath;

                                        scene = Scene.GetSceneByFilePath(sceneFilePath);
                                        sceneView.BackgroundImagePath =
                                            scene.BackgroundImagePath;

                                        this.ShowUserScene(Room.GetRoomByFilePath(room.RoomFilePath));
                                        UserDeviceToScene.hasModify = true;
                                    }, null);
                                    LongPressFrameLayout.RemoveFromParent();
                                    return;
                                }

                                // The device editor is appended to DevicePageView and shown by
                                // moving to the last page, which is the page just added.
                                UserAddSceneDevice usad =
                                    new UserAddSceneDevice(room.RoomFilePath,
                                                           sceneFilePath);

                                UserMiddle.DevicePageView.AddChidren(usad);

                                usad.ShowScene((newSceneFilePath) =>
                                {
                                    sceneFilePath = newSceneFilePath;
                                    scene = Scene.GetSceneByFilePath(sceneFilePath);
                                    sceneView.BackgroundImagePath =
                                        scene.BackgroundImagePath;


                                    this.ShowUserScene(Room.GetRoomByFilePath(room.RoomFilePath));
                                    UserDeviceToScene.hasModify = true;
                                });
                                //滚动到,添加场景的页面
                                UserMiddle.DevicePageView.PageIndex =
                                    UserMiddle.DevicePageView.ChildrenCount - 1;
                                LongPressFrameLayout.RemoveFromParent();
                            };

                            Button btnDel = new Button
                            {
                                Width = Application.GetRealWidth(70),
                                Height = Application.GetRealHeight(76),
                                UnSelectedImagePath = "Item/UserSceneDelIcon.png",
                                X = Application.GetRealWidth(40),
                                Y = Application.GetRealHeight(20),
                            };
                            LongPressFrameLayout.AddChidren(btnDel);
                            btnDel.MouseUpEventHandler += (senderDel, eDel) =>
                            {
                                // Deletion removes the scene file, drops the path and any empty
                                // entry from the room, saves the room, rebuilds the page and then
                                // sets hasModify.
                                FileUtils.DeleteFile(sceneFilePath);

								//更新room中的文件信息
								room.SceneFilePathList.Remove(sceneFilePath);
                                room.SceneFilePathList.Remove("");
                                room.Save(room.RoomFilePath);
                            ShowUserScene(Room.GetRoomByFilePath(room.RoomFilePath));

                                UserDeviceToScene.hasModify = true;
								//删除该场景，相应的监控数据也清除
								if(CommonList.MonitorScenePathList.Count > 0)
								{
								// Looping over a copy lets entries be removed from the list during
								// the loop. Every monitor entry that names the deleted file is
								// removed, with a save after each removal.
								foreach(MonitorData md in CommonList.MonitorScenePathList.ToArray())
								{
									if(sceneFilePath == md.FileName)
									{
										CommonList.MonitorScenePathList.Remove(md);
										CommonList.Save();
									}
								}
							}
							};

						};

						//添加点击事件
						btnBGC.MouseUpEventHandler += (sender, e) => {
							// A tap closes any open overlay, moves the selection to this button
							// and runs the scene.
							LongPressFrameLayout.RemoveFromParent();
							beforeClickButton.IsSelected = false;
							beforeClickButton = btnBGC;
							btnBGC.IsSelected = true;
							new ScenePhoneMethod().ControlScene(sceneFilePath);
						};


					}

				}
				// Removes the add-tile placeholder, so the room's list again holds only scene
				// paths.
				sceneFilePathList.Remove("");
			}
		}

		/// <summary>
		/// Steps the enclosing PageLayout back one page; the page must sit directly inside a
		/// PageLayout.
		/// </summary>
		static void variable(VirtualView linkDataViewPage, Room room) {

			PageLayout mPageLayout = linkDataViewPage.Parent as PageLayout;
			mPageLayout.PageIndex -= 1;

		}
	}
}
