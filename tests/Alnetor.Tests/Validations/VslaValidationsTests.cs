/*
 * Checks the VSLA validator one field name at a time. Validate wraps a value in a ValidableField
 * whose ValidationInfo carries optional comparison values and a data field definition. Single
 * asserts that the state is invalid and holds exactly one error.
 */
using System;
using System.Collections.Generic;
using TalbeZo.Vsla.Validations.ValidableField;
using TalbeZo.Vsla.Validations.Validations;
using TalbeZo.Vsla.Validations.Validations.Enum;
using TalbeZo.Vsla.Validations.VslaValidations;
using Xunit;

namespace Alnetor.Tests.Validations
{
    public class VslaValidationsTests
    {
        static ValidityState Validate(string field, string value, Dictionary<string, string> compare = null, ValidationInfo.DataFieldDefinition definition = null)
        {
            var info = new ValidationInfo { FieldValidationDefinition = definition };
            if (compare != null)
            {
                info.CompareData = new Dictionary<string, Func<string, object>>();
                // Each entry becomes a lookup that reads compare by the name it is asked for, so
                // any name the validator asks for must be a key of compare.
                foreach (var pair in compare) info.CompareData[pair.Key] = name => compare[name];
            }
            return new Validator<string>().Validate(new ValidableField<string> { FieldName = field, Value = value, ValidationInfo = info });
        }

        static Error Single(ValidityState state)
        {
            Assert.False(state.Isvalid);
            return Assert.Single(state.Errors);
        }

        [Fact]
        public void Required_field_reports_its_message()
        {
            Assert.True(Validate("GroupName", "Tumaini").Isvalid);
            Assert.Equal("Group name is required.", Single(Validate("GroupName", "")).ErrorMessage);
        }

        [Fact]
        public void Negative_dividend_reports_the_dividend_message()
        {
            Assert.Equal("Dividend paid this cycle must be zero or more.", Single(Validate("DividendPaidThisCycle", "-1")).ErrorMessage);
        }

        [Fact]
        public void Women_above_registered_members_fail()
        {
            var compare = new Dictionary<string, string> { ["RegisteredMembers"] = "10" };
            // 10 women with 10 registered members passes because the limit is inclusive; 12 fails.
            Assert.True(Validate("RegisteredWomen", "10", compare).Isvalid);
            Assert.Equal("Registered women cannot be more than the registered members.", Single(Validate("RegisteredWomen", "12", compare)).ErrorMessage);
        }

        [Fact]
        public void Write_offs_above_savings_are_a_warning()
        {
            // The assets add up to 100+200+500+50+150 = 1000, so 301 fails only against the
            // savings of 300.
            var compare = new Dictionary<string, string> { ["LoanFundCashInBox"] = "100", ["BankBalance"] = "200", ["LoansOutstanding"] = "500", ["PropertyNow"] = "50", ["SocialFundBalance"] = "150", ["Savings"] = "300" };
            Assert.True(Validate("WriteOff", "300", compare).Isvalid);
            var error = Single(Validate("WriteOff", "301", compare));
            Assert.Equal("Write-offs are more than the savings or the total assets.", error.ErrorMessage);
            Assert.Equal(Seveirity.Warning, error.Seveirity);
        }

        [Fact]
        public void Data_field_messages_carry_the_field_name()
        {
            // Name, level and message shape the text. The empty mandatory value gives "Loan size
            // is required.", and 150, outside 0 to 100, gives the warning text. Errors[0] is read
            // for the empty value because it is not checked for a single error.
            var definition = new ValidationInfo.DataFieldDefinition { Name = "Loan size", Mandatory = true, FieldTypeId = "localMoney", Validation = true, ValidationLevel = "warning", ValidationMessage = "check it", Min = 0, Max = 100 };
            Assert.Equal("Loan size is required.", Validate("DataField", "", definition: definition).Errors[0].ErrorMessage);
            var range = Single(Validate("DataField", "150", definition: definition));
            Assert.Equal("Loan size (warning): check it", range.ErrorMessage);
            // "abc" cannot be read as localMoney, so the error is "Illegal value."
            Assert.Equal("Illegal value.", Single(Validate("DataField", "abc", definition: new ValidationInfo.DataFieldDefinition { FieldTypeId = "localMoney" })).ErrorMessage);
        }
    }
}
