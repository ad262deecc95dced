/*
 * Declares UserRoomList, an empty class whose constructor does nothing.
 */
using Android.Graphics;
using Android.Views;
using Shared.SimpleControl;


namespace Shared.SimpleControl.Phone
{
    public class UserRoomList
    {
        public UserRoomList()
        {

        }
    }
}
