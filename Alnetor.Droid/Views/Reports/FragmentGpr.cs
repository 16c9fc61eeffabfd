/*
 * Draws the group performance report as rows in a TableLayout. OnCreateView keeps the inflater and
 * container, then binds the view model's ReportRows to this fragment's ReportRows property. Each
 * value the binding pushes inflates one view per ReportRow, with layout and styling chosen by
 * LabelType, and appends it to the table. A list of exactly two rows also shows the no-dataset
 * message.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using Alnetor.Core;
using Alnetor.Core.Services.Reports;

namespace Alnetor.Droid.Views.Reports
{
    public class FragmentGpr : BaseMvxFragment   
	{
        /// <summary>
        /// Kept so the ReportRows setter can inflate row views when the binding delivers data.
        /// </summary>
        private LayoutInflater _inflater;
        private ViewGroup _container;
        private TableLayout reportTable;
        private TextView tvNoDataset;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle bundle)
		{
            base.OnCreateView(inflater, container, bundle);

            var view = this.BindingInflate(Resource.Layout.gpr_fragment, container, false);
            tvNoDataset = view.FindViewById<TextView>(Resource.Id.tvNoDataset);
            reportTable = view.FindViewById<TableLayout>(Resource.Id.main_content);
            _inflater = inflater;
            _container = container;

			// The binding set is typed on GprReportViewModel, so ViewModel is expected to be of
			// that type.
			var bindings = this.CreateBindingSet<FragmentGpr, GprReportViewModel>();

			bindings.Bind<FragmentGpr>(this).For(p => p.ReportRows)
					.To((GprReportViewModel vm) => vm.ReportRows);


			bindings.Apply();
			return view;
		}

		/// <summary>
		/// The getter always returns null; the property exists only as a target the binding writes
		/// to.
		/// </summary>
		public List<ReportRow> ReportRows
		{
			get { return null; }
			set
            {
                // Counts Category rows only, starting at 1, and sets their padding by position.
                int count = 1;
				if (value != null)
                {
					foreach (var reportRow in value)
                    {
                        var reportRowView = this.GetRow(reportRow.LabelType, _inflater, _container);
                        TextView textviewLabel = reportRowView.FindViewById<TextView>(Resource.Id.tvLabel);
                        TextView textviewValue = reportRowView.FindViewById<TextView>(Resource.Id.tvValue);

                        textviewLabel.Text = reportRow.Label;
                        textviewValue.Text = reportRow.Value; 

                        switch (reportRow.LabelType)
                        {
                            case ReportLabelType.Category:

                                // Example: category 1 gets 15 top padding; categories 2 and 3 get
                                // no vertical padding; category 4 gets 15 bottom padding plus a 12
                                // bottom margin; category 5 and later get 12 on every side.
                                if (count == 1)
                                { 
                                    reportRowView.SetPadding(12, 15, 12, 0);
                                }
                                else if (count == 4)
                                {
                                    reportRowView.SetPadding(10, 0, 12, 15);
                                    TableLayout.LayoutParams layoutParams = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                                    layoutParams.SetMargins(0, 0, 0, 12);
                                    reportRowView.LayoutParameters = layoutParams; 
                                }
                                else if (count > 4)
                                {
                                    reportRowView.SetPadding(12, 12, 12, 12);
                                }
                                else
                                {
                                    reportRowView.SetPadding(12, 0, 12, 0); 
                                }
                                count += 1;
                                break;

                            case ReportLabelType.CategoryAverage:
                                // CategoryAverage rows use the category_narrative layout (see
                                // GetRow) and get a grade image appended inside them.
                                var imageView = _inflater.Inflate(Resource.Layout.gpr_grade_image, reportRowView, false);
                                reportRowView.AddView(imageView);
								break;

                            case ReportLabelType.CategorySummary:
                                reportRowView.SetBackgroundResource(Resource.Drawable.tangerine);
								break;

							default:
								break;
						}
						// Each assignment appends rows, and rows from an earlier assignment stay
						// in the table.
						reportTable.AddView(reportRowView);
					}
                    // A list of exactly two rows is treated as a report with no data.
                    if (value.Count == 2)
                    {
                        tvNoDataset.Text = AppResources.GprNoDataset;
                        tvNoDataset.Visibility = ViewStates.Visible;
                    }
				}
			}
		}

        /// <summary>
        /// Picks category_narrative for CategoryAverage rows and gpr_viewholder for all others.
        /// Both layouts need a LinearLayout root, or the cast at the end throws.
        /// </summary>
        private LinearLayout GetRow(ReportLabelType labelType, Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
        {
            View rowView;

            if (labelType == ReportLabelType.CategoryAverage)
            {
                rowView = inflater.Inflate(Resource.Layout.category_narrative, container, false);
            }
            else
            {
                rowView = inflater.Inflate(Resource.Layout.gpr_viewholder, container, false);
            }

            return (LinearLayout)rowView;
        }

		private GprReportViewModel GpViewModel
		{
			get { return ViewModel as GprReportViewModel; }
		}
	}
}
