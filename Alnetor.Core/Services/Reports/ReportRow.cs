/*
 * Report rows hold a label, an already formatted value string, and two enums that tell the view
 * how to style the row. The typed AddRow overloads turn int, decimal and date values into strings,
 * using the current culture for numbers. All of them forward to the string overload, which adds
 * the currency sign or percent sign for the value type and appends the row. A null input becomes
 * an empty string and is stored without any sign.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Alnetor.Core.Services.Reports
{
    public class ReportRow
    {
        public string Label { get; set; }
        /// <summary>
        /// Holds display text, not a number; all formatting happens in AddRow.
        /// </summary>
        public string Value { get; set; }

        public ReportValueType ValueType { get; set; }

        public ReportLabelType LabelType { get; set; }

    }

    public static class ReportRowExtensions
    {
        /// <summary>
        /// A custom pattern with dashes as literal separators, so dates print as day-month-year in
        /// every culture.
        /// </summary>
        private static string ShortDateFormat = "dd-MM-yyyy";
        private static string CurrencySign = "";
        private static string Percentage = "%";

        public static void AddRow(this List<ReportRow> rows, 
            string label, 
            string value, 
            ReportLabelType labelType = ReportLabelType.Normal, 
            ReportValueType valueType = ReportValueType.Text)
        {
            // Money values get CurrencySign as a prefix, and both percentage types get the percent
            // sign as a suffix.
            var moneyValue = valueType == Reports.ReportValueType.Money ? CurrencySign : string.Empty;
            string percentageValue = string.Empty;
            switch (valueType)
            {
                case Reports.ReportValueType.PercentageInteger:
                case Reports.ReportValueType.PercentageDecimal:
                    percentageValue = Percentage;
                    break;
                default:
                    break;
            }

			// Empty values stay empty, so blank cells and label-only rows get no sign attached.
			if (value != string.Empty) 
			{
				value = moneyValue + value + percentageValue;
			}

            rows.Add(new ReportRow
            {
                Label = label,
                LabelType = labelType,
                Value = value,
                ValueType = valueType
            });
        }

        public static void AddRow(this List<ReportRow> rows, string label, int? value, ReportLabelType labelType = ReportLabelType.Normal, ReportValueType valueType = ReportValueType.Text)
        {
            string stringValue = string.Empty;
            if (value != null)
            {
                // Money and Integer use group separators and no decimals, so 12345 becomes 12,345
                // in an English culture. Other types print plainly, so a percentage of 60 later
                // becomes 60%.
                if (valueType == Reports.ReportValueType.Money || valueType == Reports.ReportValueType.Integer)
                {
                    stringValue = string.Format("{0:n0}", value);
                }
                else
                {
                    stringValue = value.ToString();
                }
            }

            rows.AddRow(label, stringValue, labelType, valueType);
        }

        public static void AddRow(this List<ReportRow> rows, string label, decimal? value, ReportLabelType labelType = ReportLabelType.Normal, ReportValueType valueType = ReportValueType.Text)
        {
            string stringValue = string.Empty;
            if (value != null)
            {
                // Zero always prints with one decimal place, such as 0.0, whatever scale the
                // decimal carries.
                if (value == decimal.Zero)
                {
                    stringValue = ((double)(0)).ToString("N" + 1, System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    var invariantValue = value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // Counts the digits after the point in the invariant text, so the output keeps
                    // the decimal's own scale. In an English culture, 12.50m gives two places and
                    // prints as 12.50, and 1234m gives none and prints as 1,234.
                    var decimals = (invariantValue.Split('.').Count() == 2) ? invariantValue.Split('.')[1].Length : 0;
                    stringValue = ((decimal)value).ToString("N" + decimals, System.Globalization.CultureInfo.CurrentCulture);
                }
              
            }

            rows.AddRow(label, stringValue, labelType, valueType);
        }

        public static void AddRow(this List<ReportRow> rows, string label, DateTime? value, ReportLabelType labelType = ReportLabelType.Normal, ReportValueType valueType = ReportValueType.Text)
        {
            string stringValue = value != null ? ((DateTime)value).ToString(ShortDateFormat) : string.Empty;

            rows.AddRow(label, stringValue, labelType, valueType);
        }
    }
}
