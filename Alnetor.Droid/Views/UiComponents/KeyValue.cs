/*
 * Pairs an integer key with display text for option lists.
 */
namespace Alnetor.Droid.Views.UiComponents
{
    public class KeyValue
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
