/*
 * Checks the form validator end to end. A GroupForm with three marked properties is validated
 * against the rules that Rules builds. Each test changes one field of a passing form or adds a
 * complex rule, then asserts on the boolean result and on the errors the validator collected.
 * Validate builds a new validator for each call, so errors never carry from one test into the
 * next.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalbeZo.Forms.Attributes;
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using Xunit;

namespace Alnetor.Tests.Forms
{
    /// <summary>
    /// The form name "Group" matches FormName in Rules. ComplexValidation("Ros") on Members ties
    /// that property to any complex rule whose GroupFieldName is "Ros".
    /// </summary>
    [ValidatableForm("Group")]
    class GroupForm
    {
        [ValidatableField] public string Name { get; set; }
        [ValidatableField, ComplexValidation("Ros")] public string Members { get; set; }
        [ValidatableField] public string Formed { get; set; }
    }

    public class ValidatorTests
    {
        /// <summary>
        /// Limits are strings read by field type: Members "10" as a number and Formed "2020-12-31"
        /// as a date. With no arguments, ComplexRules is an empty list.
        /// </summary>
        static FormValidationRules Rules(params ComplexRules[] complex) => new FormValidationRules
        {
            FormName = "Group",
            // the app's names for the field types (Integer, DateTime) reach the same validators as Numeric and Date
            FieldRules = new List<FormFieldRules>
            {
                new FormFieldRules { FieldName = "Name", Type = FormFieldType.Text, Required = new RuleInfo<bool> { Value = true, ErrorMessage = "name required" } },
                new FormFieldRules { FieldName = "Members", Type = FormFieldType.Integer, Max = new RuleInfo<string> { Value = "10", ErrorMessage = "too many" } },
                new FormFieldRules { FieldName = "Formed", Type = FormFieldType.DateTime, Max = new RuleInfo<string> { Value = "2020-12-31", ErrorMessage = "too late", Level = ValidationLevel.Warning } },
            },
            ComplexRules = complex.ToList()
        };

        static (bool, List<Error>) Validate(GroupForm form, params ComplexRules[] complex)
        {
            var validator = new ValidatorFactory().Create(CultureInfo.InvariantCulture);
            // Tuple elements are evaluated left to right, so Errors is read only after Validate
            // has filled it.
            return (validator.Validate(form, Rules(complex)), validator.Errors);
        }

        /// <summary>
        /// Each value sits exactly on its limit, so this form passing shows the limits are
        /// inclusive. Each failing test steps one past one of them.
        /// </summary>
        static GroupForm Good() => new GroupForm { Name = "Tumaini", Members = "10", Formed = "2020-12-31" };

        [Fact]
        public void Valid_form_passes_simple_type_and_complex_rules()
        {
            var (ok, errors) = Validate(Good(), new ComplexRules { Value = "(5 <= 10) && true", GroupFieldName = "Ros" });
            Assert.True(ok);
            Assert.Empty(errors);
        }

        [Fact]
        public void Required_text_fails_when_empty()
        {
            // A lone space still fails Required, so whitespace-only text counts as empty.
            var form = Good(); form.Name = " ";
            var (ok, errors) = Validate(form);
            Assert.False(ok);
            Assert.Equal("name required", Assert.Single(errors).ErrorMessage);
        }

        [Fact]
        public void Number_above_max_fails()
        {
            // 11 is one above the Max of "10".
            var form = Good(); form.Members = "11";
            var (ok, errors) = Validate(form);
            Assert.False(ok);
            Assert.Equal("too many", Assert.Single(errors).ErrorMessage);
        }

        [Fact]
        public void Date_after_max_fails_with_its_level()
        {
            // This date is one day past the Max date, and a Warning-level failure still makes
            // Validate return false.
            var form = Good(); form.Formed = "2021-01-01";
            var (ok, errors) = Validate(form);
            Assert.False(ok);
            Assert.Equal(ValidationLevel.Warning, Assert.Single(errors).Level);
        }

        [Fact]
        public void False_complex_expression_fails_and_names_its_group_fields()
        {
            // 12.5 >= -5 is true but 12.5 <= 10 is false, so the whole expression is false. The
            // "-5" written directly after ">=" also has to parse.
            var (ok, errors) = Validate(Good(), new ComplexRules { Value = "12.5 >=-5 && 12.5<=10", GroupFieldName = "Ros", ErrorMessage = "ros out of range" });
            Assert.False(ok);
            var error = Assert.Single(errors);
            Assert.Equal("ros out of range", error.ErrorMessage);
            // Members is the only property carrying ComplexValidation("Ros"), so it is the single
            // field the error names.
            Assert.Equal("Members", Assert.Single(error.Fields).Name);
        }
    }
}
