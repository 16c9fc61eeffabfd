/*
 * Provides shared error and warning display for the dataset form fragments. A subclass fills
 * FormFields and the error box views while it creates its view. ShowErrors then lists each
 * validation message as a numbered line, colours every field the message names and focuses the
 * first one, while ClearAllErrors restores the normal styling. The box can be collapsed and
 * expanded, and each toggle is reported to the host activity when it implements IErrorsBox, which
 * OnAttach captures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using TalbeZo.Forms;
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using Error = TalbeZo.Forms.Validation.Error;

namespace Alnetor.Droid.Views.DatasetManipulation
{
    public abstract class DatasetFragmentBase : BaseMvxFragment , IErrorDisplayFragment
    {
        /// <summary>
        /// These fields belong to the subclass, which must assign them before ShowErrors,
        /// ClearAllErrors or CloseErrorsClick is called.
        /// </summary>
        protected LinearLayout ErrorsAndWarnings;
        protected RelativeLayout ErrorsAndWarningsHolder;

        protected List<AndroidFormField> FormFields;
        protected TextView CloseErrors;

        /// <summary>
        /// A host activity implements this to receive event names when the error box is minimised
        /// or maximised.
        /// </summary>
        public interface IErrorsBox
        {
            void LogEvent(string eventName);
        }

        private IErrorsBox _errorsBox;

        public void ShowErrors(List<TalbeZo.Forms.Validation.Error> errors)
        {
            // Clearing first means a repeated call replaces the earlier messages and highlights
            // instead of adding to them.
            ClearAllErrors();

            ErrorsAndWarningsHolder.Visibility = ViewStates.Visible;

            // Messages are numbered from 1 in list order, so three errors read "1. …", "2. …" and
            // "3. …".
            var count = 1;
            foreach (var error in errors)
            {
                var inflate = LayoutInflater.FromContext(Activity);
                // The error layout is inflated first and then replaced by the warning layout for
                // warnings. Because attachToRoot is false, AddView below is what actually places
                // the line in the box.
                TextView textView = (TextView)inflate.Inflate(Resource.Layout.TextView_Error_Item, ErrorsAndWarnings, false);
                if (error.Level == ValidationLevel.Warning)
                    textView = (TextView)inflate.Inflate(Resource.Layout.TextView_Warning_Item, ErrorsAndWarnings, false);
                var message = string.Format("{0}. {1}", count, error.ErrorMessage);
                textView.Text = message;
                ErrorsAndWarnings.AddView(textView);
   
                foreach (var errorField in error.Fields)
                {
                    ShowErrorInField(errorField, error.Level);
                }
                count++;
            }

            // The list must hold at least one error, and that error at least one field, because
            // focus is taken from errors[0].Fields[0].
            FocusField(errors[0]);
        }

        private void FocusField(Error error)
        {
            // Uses the first FormFields entry whose name matches. An unknown name, or an entry
            // with no input view, leaves focus where it was.
            var field = FormFields.Where(f => f.FieldName == error.Fields[0].Name).FirstOrDefault();

            if (field == null)
                return;

            if (field.Field == null)
                return;

            field.Field.RequestFocus();
        }

        /// <summary>
        /// Toggles the box between full height (MatchParent) and the fixed error_maximize_height
        /// size. Each side swaps the icon and text shown on the button and logs a matching event.
        /// </summary>
        protected void CloseErrorsClick(object sender, EventArgs e)
        {
            var button = (TextView) sender;

            var layoutParams =
                (RelativeLayout.LayoutParams) ErrorsAndWarningsHolder.LayoutParameters;

            if (layoutParams.Height == ViewGroup.LayoutParams.MatchParent)
            {
                Drawable topImage = ContextCompat.GetDrawable(Activity, Resource.Drawable.maximize);
                button.SetCompoundDrawablesWithIntrinsicBounds(null, topImage, null, null);
                var minimizeHeight = Resources.GetDimensionPixelSize(Resource.Dimension.error_maximize_height);
                layoutParams.Height = minimizeHeight;
                button.Text = string.Empty;
                _errorsBox?.LogEvent("minimize_error_and_warning_box");
            }
            else
            {
                Drawable topImage = ContextCompat.GetDrawable(Activity, Resource.Drawable.minimize);
                button.SetCompoundDrawablesWithIntrinsicBounds(null, topImage, null, null);
                layoutParams.Height = ViewGroup.LayoutParams.MatchParent;
                button.Text = Core.AppResources.Minimise;
                _errorsBox?.LogEvent("maximise_error_and_warning_box");
            }

            // Assigning LayoutParameters back is what makes the view lay itself out again with the
            // changed height.
            ErrorsAndWarningsHolder.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Colours the label for the error level, then restyles the input when there is one. Names
        /// that match no FormFields entry are ignored.
        /// </summary>
        private void ShowErrorInField(FormField field , ValidationLevel level)
        {
            var androidField =
                FormFields.Where(f => f.FieldName == field.Name).FirstOrDefault();

            if (androidField == null)
                return;

            var labelColour = GetColor(Resource.Color.error_box_textview_bg);

            if (level == ValidationLevel.Warning)
                labelColour = GetColor(Resource.Color.warning_box_textview_bg);

            androidField.Label.SetTextColor(labelColour);

            if (androidField.Field == null)
                return;

            var fieldDrawable = Resource.Drawable.error_main_edittextview_material;
            var fieldTextColour = GetColor(Resource.Color.error_box_textview_bg);
            if (level == ValidationLevel.Warning)
            {
                fieldDrawable = Resource.Drawable.warning_main_edittextview_material;
                fieldTextColour = GetColor(Resource.Color.warning_box_textview_bg);
            }

            androidField.Field.SetBackgroundResource(fieldDrawable);
            androidField.Field.SetTextColor(fieldTextColour);

            // A disabled input is re-enabled so the user can correct the flagged value.
            if (!androidField.Field.Enabled)
                androidField.Field.Enabled = true;
        }

        /// <summary>
        /// Removes every listed message, hides the box, and resets every label and input to its
        /// default colour and drawable. This undoes whatever ShowErrorInField applied.
        /// </summary>
        public void ClearAllErrors()
        {
            ErrorsAndWarnings.RemoveAllViews();
            ErrorsAndWarningsHolder.Visibility = ViewStates.Gone;

            foreach (var formField in FormFields)
            {
                var labelColour = GetColor(Resource.Color.dropdowns_edit_text_bg);
                formField.Label.SetTextColor(labelColour);

                if(formField.Field != null)
                {
                    var fieldDrawable = Resource.Drawable.main_edittextview_material;
                    
                    formField.Field.SetBackgroundResource(fieldDrawable);
                    var fieldTextColour = GetColor(Resource.Color.edit_text_hint);
                    formField.Field.SetTextColor(fieldTextColour);
                }
            }
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The as cast leaves _errorsBox null when the activity does not implement IErrorsBox,
            // and the ?. calls then skip logging.
            _errorsBox = context as IErrorsBox;
        }
    }
}
