/*
 * Shows a login form for a radio service and, once the credentials work, opens A31RadioList with
 * the parsed result. Both the login button and an automatic attempt with credentials saved in
 * RadioConfig.FileName call ReadRadiohome on a background task, up to twice. Each attempt then
 * returns to the main thread to hide the loading indicator. On failure it shows an error tip; on
 * success it saves the field values as JSON and opens the list. ReadRadiohome fetches the page at
 * url with Basic authentication and pulls a JSON block out of its HTML lines.
 */
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using Shared.SimpleControl.R;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31CommonLogin: FrameLayout
    {
        EditText password;
        EditText userName;
        A31MusicModel currentMusiceA31;
        /// <summary>
        /// url is the page that ReadRadiohome requests, and topname is passed unchanged to
        /// A31RadioList.show.
        /// </summary>
        public void show(A31MusicModel a31,string url,string topname)
        {
            currentMusiceA31 = a31;
            AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor =SkinStyle.Current.MainColor});
            FrameLayout topFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MainColor };
            AddChidren(topFrameLayout);
            Button title = new Button() { TextID = MyInternationalizationString.login, };
          
            topFrameLayout.AddChidren(title);

            Button logoBtn = new Button() { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), Gravity =  Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = MainPage.LogoString };
            topFrameLayout.AddChidren(logoBtn);

            Button backBtn = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            topFrameLayout.AddChidren(backBtn);
            backBtn.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                RemoveFromParent();
            };

            FrameLayout mainLayout = new FrameLayout();
            mainLayout.Y = topFrameLayout.Bottom;
            // 126 is the 36-unit strip plus the 90-unit bar height, so mainLayout takes the rest
            // of the design height.
            mainLayout.Height = Application.GetRealHeight(Application.DesignHeight - 126);
            mainLayout.BackgroundColor = 0xFF2F2F2F;
            AddChidren(mainLayout);

            userName = new EditText() { Width = Application.GetRealWidth(580),   Height = Application.GetRealHeight(80), X = Application.GetRealWidth(30), Y = Application.GetRealHeight(180), TextAlignment = TextAlignment.Left, BackgroundColor = 0xFF4D4D4D, PlaceholderText = Language.StringByID(MyInternationalizationString.Youremail), PlaceholderTextColor = 0x80FFFFFF };


            mainLayout.AddChidren(userName);

            password = new EditText() { Width = Application.GetRealWidth(580), Height = Application.GetRealHeight(80), X = Application.GetRealWidth(30), Y = Application.GetRealHeight(300), TextAlignment = TextAlignment.Left, BackgroundColor = 0xFF4D4D4D, SecureTextEntry = true, PlaceholderText = Language.StringByID(MyInternationalizationString.Yourpassword), PlaceholderTextColor = 0x80FFFFFF };

            mainLayout.AddChidren(password);
            Button login = new Button() { Width = Application.GetRealWidth(500), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(70), Y = Application.GetRealHeight(460), BackgroundColor = 0xFF009999, TextID = MyInternationalizationString.login, TextSize = 18, Radius = (uint)Application.GetRealHeight(16) };
           
            login.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                // Undoes the orange press colour set on MouseDown.
                login.BackgroundColor = 0xFF009999;
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                // The field text is copied on the UI thread before Task.Run, so the background
                // work never reads the controls.
                string UserName=userName.Text, Password=password.Text;
                Task.Run(() =>
                {
                    Airable a = null;
                    try
                    {
                         // ReadRadiohome catches its own exceptions and returns null, so a null
                         // result triggers one repeat with the same arguments.
                         a = ReadRadiohome(UserName, Password,url);
                        if (a == null)
                        {
                            a = ReadRadiohome(UserName, Password,url);

                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message;
                    }
                    finally
                    {
                      
                        // When a is still null after both attempts, the account-or-password tip
                        // appears anchored on the login button. Otherwise the field values are
                        // written as UTF-8 JSON over RadioConfig.FileName, and the list screen is
                        // added on top of the main layout.
                        Application.RunOnMainThread(delegate () {
                            MainPage.Loading.Hide();
                            if (a == null)
                            {
                                Tip tip0 = new Tip();
                                tip0.Text = Language.StringByID(MyInternationalizationString.Accountorpassworderro);
                                tip0.Direction = AMPopTipDirection.None;
                                tip0.Show(login);
                            }
                            else
                            {
                                RadioConfig config = new RadioConfig() { UserName = userName.Text, Passwrod = password.Text };

                                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(config));
                                FileUtils.WriteFileByBytes(RadioConfig.FileName, data);
                                A31RadioList a31RadioList = new A31RadioList();
                                MainPage.MainFrameLayout.AddChidren(a31RadioList);
                                a31RadioList.show(a31, a, topname);
                            }


                        });
                       
                    }
                   
                });
               
            };
            login.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                login.BackgroundColor = 0xFFFE5E00;
            };

            // Saved credentials drive an automatic login. When the stored JSON deserializes to a
            // config, the fields are filled and the same two-attempt flow runs without a tap.
            var filedata = FileUtils.ReadFile(RadioConfig.FileName);
            var jsondata = Encoding.UTF8.GetString(filedata);
            var currentConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<RadioConfig>(jsondata);
            if (currentConfig != null)
            {
                userName.Text = currentConfig.UserName;
                password.Text = currentConfig.Passwrod;
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Airable a = null;
                    try
                    {
                        a = ReadRadiohome(currentConfig.UserName, currentConfig.Passwrod,url);
                        if (a == null)
                        {
                            a = ReadRadiohome(currentConfig.UserName, currentConfig.Passwrod, url);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message;
                    }
                    finally
                    {
                    
                        // This completion mirrors the button handler, so a saved login that is
                        // rejected shows the same tip and leaves the filled fields ready for
                        // editing.
                        Application.RunOnMainThread(delegate () {
                            MainPage.Loading.Hide();
                            if (a == null)
                            {
                                Tip tip0 = new Tip();
                                tip0.Text = Language.StringByID(MyInternationalizationString.Accountorpassworderro);
                                tip0.Direction = AMPopTipDirection.None;
                                tip0.Show(login);
                            }
                            else
                            {
                                RadioConfig config = new RadioConfig() { UserName = userName.Text, Passwrod = password.Text };
                                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(config));
                                FileUtils.WriteFileByBytes(RadioConfig.FileName, data);
                                A31RadioList a31RadioList = new A31RadioList();
                                MainPage.MainFrameLayout.AddChidren(a31RadioList);
                                a31RadioList.show(a31,a,topname);
                            }

                           
                        });
                        
                      
                    }
                });
               
            }


        



            // The button joins the layout after both handlers and the automatic attempt are set
            // up; the completion callbacks run later on the main thread.
            mainLayout.AddChidren(login);
        }
        /// <summary>
        /// Returns the Airable parsed from the page, or null when the request or parsing throws or
        /// no complete block is found. The Authorization value is "Basic " plus the Base64 of the
        /// ASCII bytes of "user:password". For user "a" and password "b" that gives "Basic YTpi".
        /// </summary>
        public static Airable ReadRadiohome(string userName,string password,string url)
        {
            StringReader reader = null;
            try
            {
                Shared.Net.MyWebClient webClient = new Shared.Net.MyWebClient();
                webClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");   
                webClient.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));


                Byte[] pageData = webClient.DownloadData(new Uri(url));
                string responseString = Encoding.UTF8.GetString(pageData, 0, pageData.Length);
                reader = new StringReader(responseString);
                string temp = null;
                StringBuilder sb = null;
                // The line scan has two states: sb null means it is still looking for the start
                // marker, and sb set means it is collecting JSON lines until "</code>".
                while ((temp = reader.ReadLine()) != null)
                {
                    temp = temp.Trim();
                    if (sb == null)
                    {
                        // The start marker is a line ending in the col-50 div, directly followed
                        // by a line that trims to "<code>{". That brace is added back by hand. If
                        // the page ends right after the div line, ReadLine returns null, Trim
                        // throws, and the method returns null.
                        if (temp.EndsWith("<div class=\"col-50\">"))
                        {
                            if (reader.ReadLine().Trim() == "<code>{")
                            {
                                sb = new StringBuilder();
                              sb.AppendLine("{");
                            }
                        }

                    }
                    else
                    {
                        if (temp.EndsWith("</code>"))
                        {
                            sb.AppendLine("}");

                            // Two text substitutions run before deserializing: ",}" becomes "}",
                            // and an empty content array becomes an empty string.
                            return JsonConvert.DeserializeObject<Airable>(sb.ToString().Replace(",}", "}").Replace("\"content\": []", "\"content\": \"\""));
                        }
                        else
                        {
                            if (temp.Contains("</a>"))
                            {
                                // Strips an anchor tag but keeps its text. In "\"name\": <a
                                // href=\"x\">Foo</a>,", the span from "<a" through "\">" is
                                // removed, then "</a>", leaving "\"name\": Foo,".
                                temp = temp.Remove(temp.IndexOf("<a"), temp.IndexOf("\">") - temp.IndexOf("<a") + 2).Replace("</a>", "");

                            }
                            // Any line containing description is left out of the JSON text
                            // entirely.
                            if (!temp.Contains("description"))
                            {
                                sb.AppendLine(temp);
                            }
                            

                        }
                    }
                   

                }
                return null;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing the reader in finally covers the return from inside the loop as well as
                // the exception path.
                if (reader != null)
                    reader.Close();
            }
            return null;
        }
    }
    
                
}
