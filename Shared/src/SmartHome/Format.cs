/*
 * Declares an empty class, Format, with only a parameterless constructor.
 */
namespace SmartHome
{
    public class Format
    {
        public Format()
        {
        }
    }
}
