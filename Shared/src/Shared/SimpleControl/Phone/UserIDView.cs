/*
 * Show only sets this view's background to a fixed color and adds no child controls.
 */
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserIDView : FrameLayout
    {
        public void Show(DoorLock doorLock)
        {
             this.BackgroundColor = 0xF0474747;
        }
    }
}
