/*
 * Declares SystemOnePortBusBLL, an empty public class in this namespace.
 */
namespace Shared.SimpleControl.Phone
{
    public class SystemOnePortBusBLL
    {
    }
}
