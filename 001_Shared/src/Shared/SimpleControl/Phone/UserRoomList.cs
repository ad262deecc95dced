using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Shared.SimpleControl;


namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Empty class, with no state or behaviour of its own.
    /// </summary>
    public class UserRoomList
    {
        public UserRoomList()
        {

        }
    }
}
