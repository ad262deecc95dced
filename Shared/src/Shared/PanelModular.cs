/*
 * Declares PanelModular, a Common subclass that adds no members and sets no Type.
 */
namespace Shared
{
    public class PanelModular:Common
    {
        public PanelModular() { }
    }
}
