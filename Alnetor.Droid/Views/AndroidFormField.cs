/*
 * Holds a form field's name, its input TextView and its label TextView, all fixed at construction.
 */
using Android.Widget;
using Android.Content;

namespace Alnetor.Droid.Views
{
    public class AndroidFormField
    {
        public AndroidFormField(string fieldName, TextView field, TextView label)
        {
            FieldName = fieldName;
            Field = field;
            Label = label;
        }

        public string FieldName { get; }

        public TextView Label { get; }
        public TextView Field { get; }
    }
}
