using System.Collections.Generic;

using TalbeZo.Vsla.Validations.ValidableField;
using System;

namespace TalbeZo.Vsla.Validations.Validations
{
    /// <summary>
    /// Thsi class will check if date for one is bigger or equal to the other 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleDateMustBeLaterThanOrEqualTo<T> : ValidationRule<T>
    {
        /// <summary>
        /// Empty or non-string input fails. The comparison itself is left to Execute.
        /// </summary>
        public override bool Check(T value, object validationInfor)
        {

            if (String.IsNullOrEmpty(value as string))
                return false;
            return Execute(value, validationInfor);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Date of data collection must not be earlier than the given number of days before today
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleDateMustLaterThanThisDays<T> : ValidationRule<T>
    {
        /// <summary>
        /// Passes when the date is no earlier than now minus CheckValue days. For example, with
        /// CheckValue "30", a date 10 days ago passes and one 40 days ago fails.
        /// </summary>
        public override bool Check(T value, object validationInfor)
        {

            try
            {
                // Any exception raised below is rethrown as a plain Exception with the message
                // prefixed, so callers get an exception rather than false. This includes a failed
                // cast of the info, a non-numeric day count or an unparsable date.
                var info = (ValidationInfo)validationInfor;

                if (info.CheckValue != null)
                {
                    DateTime addDate;
                    string valdatedData = "wewe";
                    try
                    {
                        valdatedData = (string)info.CheckValue;
                    }
                    catch (Exception)
                    {
                        throw new Exception("Invalid cast for: " + valdatedData);
                    }
                    // int.Parse throws on text such as "3.5" or "abc", and the outer catch wraps
                    // that exception.
                    int addDays = (!String.IsNullOrEmpty(valdatedData)) ? int.Parse(valdatedData) : 0;
                    if (DateTime.TryParse(value as string, out addDate))
                    {
                        // The cutoff keeps the current time of day. With a 30-day limit at 14:00,
                        // a date-only value for exactly 30 days ago parses as midnight, falls
                        // before the cutoff and fails.
                        DateTime oldDate = DateTime.Now.AddDays(-addDays);
                        int result = DateTime.Compare(addDate, oldDate);
                        return (result >= 0);
                    }
                    else
                        throw new Exception("Invalid cast for: " + value);
                }

                // Without a day count there is nothing to compare, so the rule passes.
                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Error validating date:  " + e.Message);
            }
        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Date of data collection must be not be not less 2 Month from curent date
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleDateMustLaterThan2MonthFromToday<T> : ValidationRule<T>
    {
        /// <summary>
        /// AddMonths(-2) steps back calendar months. On 31 March the cutoff is 31 January, and on
        /// 30 April it is the last day of February. DateTime.Parse throws on unparsable text and
        /// nothing here catches it.
        /// </summary>
        public override bool Check(T value, object validatioInfo)
        {

            //check if  data is null or empty then return false which mean it is invalid 
            if (String.IsNullOrEmpty(value as string))
                return false;
            //check the compare value is less than 2 month from today
            int result = DateTime.Compare(DateTime.Parse(value as string), DateTime.Now.AddMonths(-2));
            return (result >= 0);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// For date of data collection must be &lt;= today
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleDateMustBeLessThanOrEqualToday<T> : ValidationRule<T>
    {
        /// <summary>
        /// The comparison is against DateTime.Now including the time. A date-only value for today
        /// parses as midnight, so it passes for the whole day.
        /// </summary>
        public override bool Check(T value, object validatioInfo)
        {

            //check if  data is null or empty then return false which mean it is invalid 
            if (String.IsNullOrEmpty(value as string))
                return false;
            //check the value is not later than now
            int result = DateTime.Compare(DateTime.Parse(value as string), DateTime.Now);
            return (result <= 0);
        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// For date of data collection must be unique
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleDatOfCollectionMustBeUnique<T> : ValidationRule<T>
    {
        /// <summary>
        /// Fails when the value parses to the same instant as any stored date. The match is exact
        /// to the tick, so the same day with different times counts as distinct.
        /// </summary>
        public override bool Check(T value, object validationInfor)
        {

            if (String.IsNullOrEmpty(value as string))
                return false;

            var info = (ValidationInfo)validationInfor;
            // A missing key throws KeyNotFoundException, and a result that is not a List<string>
            // throws InvalidCastException.
            Object valdatedData = info.CompareData[CompareFieldNames[0]].Invoke(CompareFieldNames[0]);
            var validatedDate = (List<string>)valdatedData;
            bool result = true;
            //check if the date is unique
            foreach (string d in validatedDate)
            {
                // Parsed inside the loop, so an empty list skips parsing altogether and any
                // non-empty value is treated as unique.
                DateTime validationToday = DateTime.Parse(value as string);

                if (DateTime.Compare(validationToday, DateTime.Parse(d)) == 0)
                {
                    result = false;
                    break;
                }
            }
            return result;

        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Value must be greater than or equal to zero
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleMustBeGreaterThanOrEqualToZero<T> : ValidationRule<T>
    {
        /// <summary>
        /// Input that HasValue rejects fails before GetFloat is reached.
        /// </summary>
        public override bool Check(T value, object validatioInfo)
        {
            if (!this.HasValue(value))
                return false;
            //Check the value is a number
            float valueToCompare = this.GetFloat(value);

            // Zero passes.
            return (valueToCompare >= 0);
        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }

    public class ValidationRuleConditionallyLessThan<T> : ValidationRule<T>
    {
        public override bool Check(T value, object validationInfor)
        {
            if (String.IsNullOrEmpty(value as string))
                return false;
            return Execute(value, validationInfor);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// For data colection must be less than or equal to regicteted memeber
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleMustBeLessThanOrEqualTo<T> : ValidationRule<T>
    {


        public override bool Check(T value, object validationInfor)
        {

            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;

            return Execute(value, validationInfor);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            // Equal values pass.
            return (value <= compareValue);
        }
    }

    public class ValidationRuleMustBeGreaterThanOrEqualTo<T> : ValidationRule<T>
    {

        public override bool Check(T value, object validationInfor)
        {

            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;


            // The value is run through RemovePercentageIfPresent before Execute. The less-than and
            // greater-than rules pass the raw value instead.
            return Execute(RemovePercentageIfPresent(value as string), validationInfor);
        }


        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            return (value >= compareValue);
        }
    }
    public class ValidationRuleMustBeGreaterThan<T> : ValidationRule<T>
    {

        public override bool Check(T value, object validationInfor)
        {

            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;
            return Execute(value, validationInfor);
        }


        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            // Equal values fail.
            return (value > compareValue);
        }
    }
    public class ValidationRuleMustBeLessThan<T> : ValidationRule<T>
    {

        public override bool Check(T value, object validationInfor)
        {
            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;
            return Execute(value, validationInfor);
        }


        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            return (value < compareValue);
        }
    }
    /// <summary>
    /// For data collection must be greater than ZERO
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleMustBeGreaterThanZero<T> : ValidationRule<T>
    {
        public override bool Check(T value, object validatioInfo)
        {
            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;

            //Check the value is a number
            float valueToCompare = this.GetFloat(value);

            // Zero fails, unlike the greater-than-or-equal-to-zero rule.
            return (valueToCompare > 0);
        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// For social cash fund balance &gt;= zero &lt;= total asset
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValidationRuleInclusiveRange<T> : ValidationRule<T>
    {
        public override bool Check(T value, object validationInfo)
        {

            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;

            return Execute(RemovePercentageIfPresent(value as string), validationInfo);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            return (value >= compareValue);
        }

    }
    public class ValidationRuleMustBePositive<T> : ValidationRule<T>
    {
        public override bool Check(T value, object validatioInfo)
        {
            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;


            //Check the value is a number
            float valueToCompare = this.GetFloat(value);

            // Zero passes. This matches the greater-than-or-equal-to-zero rule, except that
            // emptiness is tested with IsNullOrEmpty instead of HasValue.
            return (valueToCompare >= 0);
        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }

    public class ValidationRuleGeneral<T> : ValidationRule<T>
    {
        public override bool Check(T value, object validationInfo)
        {
            //check if value is null or empty return false
            if (String.IsNullOrEmpty(value as string))
                return false;
            return Execute(value, validationInfo);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }


    public class ValidationRuleTypeNumeric<T> : ValidationRule<T>
    {
        /// <summary>
        /// Empty input passes, leaving requiredness to separate rules. Only non-empty text has to
        /// parse as a float.
        /// </summary>
        public override bool Check(T value, object compareValue)
        {

            string valueAsString = value as string;

            float parsed;
            // float.TryParse uses the current culture, so whether a decimal comma or point is
            // accepted depends on the device settings.
            return String.IsNullOrEmpty(valueAsString) || float.TryParse(RemovePercentageIfPresent(valueAsString), out parsed);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }
    public class ValidationRuleDateType<T> : ValidationRule<T>
    {
        public override bool Check(T value, object compareValue)
        {
            string valueAsString = value as string;

            DateTime parsed;
            // Follows the same convention: empty passes, and otherwise the text must parse as a
            // date under the current culture.
            return String.IsNullOrEmpty(valueAsString) || DateTime.TryParse(valueAsString, out parsed);
        }

        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            throw new NotImplementedException();
        }
    }
}
