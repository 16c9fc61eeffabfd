/*
 * Defines the validation rules for a savings group's record: group details, cycle data,
 * per-dataset figures, and fields whose rules come from a configurable definition. Each public
 * Validate method attaches rule objects to the ValidableField it receives, then returns that
 * field's own Validate result. Each rule carries an Error with a resource message and a severity.
 * Cross-field rules name other inputs through FieldNames. Formula rules also pass a private
 * predicate that reads those inputs from a compareData dictionary of delegates keyed by field
 * name. Two instance fields carry state between calls: _fieldDefinition is set by
 * ValidateDataField for GetCompareFieldValue, and _validationObject is set by ValidateRota for
 * RotaValidation.
 */
using TalbeZo.Vsla.Validations.ValidableField;
using DataFieldDefinition = TalbeZo.Vsla.Validations.ValidableField.ValidationInfo.DataFieldDefinition;
using TalbeZo.Vsla.Validations.Validations;
using TalbeZo.Vsla.Validations.Validations.Enum;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using TalbeZo.Vsla.Validations.Properties;

namespace TalbeZo.Vsla.Validations.VslaValidations
{
    /// <summary>
    /// T is never inspected here; it is only passed through to ValidableField&lt;T&gt; and to each
    /// rule type, so one instance serves fields of a single value type.
    /// </summary>
    public class VslaValidations<T>
    {
        /// <summary>
        /// Definition of the field currently going through ValidateDataField. GetCompareFieldValue
        /// reads its Max and Min later, when the rules run inside Validate, so it must be assigned
        /// before the compare delegates are invoked.
        /// </summary>
        DataFieldDefinition _fieldDefinition;
        /// <summary>
        /// Field last passed to ValidateRota. RotaValidation's delegate parameters carry no
        /// ValidationInfo, so it reaches RotaMin, RotaMax and the compare data through this
        /// reference.
        /// </summary>
        ValidableField<T> _validationObject;
        public VslaValidations()
        {
        }

        #region Validation process
        //1
        #region Group validation
        public ValidityState ValidateGroupName(ValidableField<T> validationObject)
        {

            // Adds a single Required rule, so any non-empty group name passes; its message comes
            // from the GroupNameRequired resource.
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupNameRequired, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Only checks that a trainer has been chosen; the value itself is not compared with
        /// anything.
        /// </summary>
        public ValidityState ValidateSelectedTrainer(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupSelectedTrainerRequired, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// The first-training date is itself the lower bound used later by ValidateDateStart, so a
        /// mistake here can also fail the cycle start date.
        /// </summary>
        public ValidityState ValidateDateFirstTrained(ValidableField<T> validationObject)
        {
            // The Required rule is registered before the date rule, so an empty date gets the
            // required message as its first error.
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupDateFirstTrainedRequired, Seveirity = Seveirity.Error } });
            // Rejects a date after today; today itself passes, as the rule name states.
            validationObject.BuildValidations(new ValidationRuleDateMustBeLessThanOrEqualToday<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupDateFirstTrainedNotInFutue, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }
       
        /// <summary>
        /// Members at creation may be zero; this value also feeds the dropout formula as the
        /// starting member count.
        /// </summary>
        public ValidityState ValidateMemberAtCreation(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupMemberAtCreationRequired, Seveirity = Seveirity.Error } });
            // Zero is allowed here, unlike CycleNumber and MembersCount, which use the
            // strictly-greater-than-zero rule.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.GroupMemberAtCreationGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Adds no rules and does not call Validate. It returns a fresh valid state with an empty
        /// error collection, so this coordinate part is always accepted.
        /// </summary>
        public ValidityState ValidateGroupLatitude(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }

        /// <summary>
        /// Same as the whole-degree latitude: valid with an empty error list for any input.
        /// </summary>
        public ValidityState ValidateGroupLatitudeFraction(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }

        /// <summary>
        /// Direction is accepted unchecked; no rule is built for it.
        /// </summary>
        public ValidityState ValidateGroupLatitudeDirection(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }

        /// <summary>
        /// Longitude parts follow the latitude methods: each returns a new valid state with no
        /// errors.
        /// </summary>
        public ValidityState ValidateGroupLongitude(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }

        /// <summary>
        /// Fraction of longitude is accepted for any input.
        /// </summary>
        public ValidityState ValidateGroupLongitudeFraction(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }

        /// <summary>
        /// Direction of longitude is accepted for any input.
        /// </summary>
        public ValidityState ValidateGroupLongitudeDirection(ValidableField<T> validationObject)
        {
            return new ValidityState() { Isvalid = true, Errors = new System.Collections.ObjectModel.ObservableCollection<Error>() };
        }
        #endregion

        //2
        #region CycleData
        public ValidityState ValidateCycleNumber(ValidableField<T> validationObject)
        {
            // Cycle number must be present.
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataCycleNumberRequired, Seveirity = Seveirity.Error } });
            // Strictly greater than zero, so cycle 0 is rejected while cycle 1 passes.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataCycleNumberGreaterThanZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Start date is bounded on both sides: not after today and not before DateFirstTrained.
        /// </summary>
        public ValidityState ValidateDateStart(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataDateStartRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleDateMustBeLessThanOrEqualToday<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataDateStartNotInFuture, Seveirity = Seveirity.Error } });
            // Compares this field, by its own FieldName, against DateFirstTrained. For example,
            // first trained 10 March and start 1 March fails, while start 10 March passes because
            // equal dates are allowed.
            validationObject.BuildValidations(new ValidationRuleDateMustBeLaterThanOrEqualTo<T>() { ValidationFieldName = validationObject.FieldName, CompareFieldNames = new List<string>() { FieldNames.DateFirstTrained }, ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataDateStartLessThanDateFirstTrained, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Required only; no list of allowed statuses is checked here.
        /// </summary>
        public ValidityState ValidateGroupStatus(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataGroupStatusRequired, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Required only; the monitor's identity is not compared with the trainer.
        /// </summary>
        public ValidityState ValidateMonitoredBy(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataMonitoredByRequired, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// A cycle needs at least one member: 0 fails the second rule even though it satisfies
        /// Required.
        /// </summary>
        public ValidityState ValidateMembersCount(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataMembersCountRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataMembersCountGreaterThanZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Reinvested savings may be zero but not negative.
        /// </summary>
        public ValidityState ValidateSavingsReinvested(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataSavingsReinvestedRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataSavingsReinvestedGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }
        /// <summary>
        /// Property brought into the cycle may be zero. The Property field is also read as a
        /// liability by RotaValidation.
        /// </summary>
        public ValidityState ValidateProperty(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataPropertyRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.CycleDataPropertyGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }
        #endregion

        //3
        #region Dataset validation
        public ValidityState ValidateDataCollectionDate(ValidableField<T> validationObject)
        {
            // The collection date carries five rules. The first four raise errors; the last only
            // raises a warning.
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDataCollectionDateRequired, Seveirity = Seveirity.Error } });
            // A collection date after today is an error.
            validationObject.BuildValidations(new ValidationRuleDateMustBeLessThanOrEqualToday<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDataCollectionNotInFutue, Seveirity = Seveirity.Error } });
            // The collection date may not be before the cycle's DateStart; the same day is
            // allowed.
            validationObject.BuildValidations(new ValidationRuleDateMustBeLaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                CompareFieldNames = new List<string>() { FieldNames.DateStart },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDataCollectionDateLessThanDatestarted, Seveirity = Seveirity.Error }
            });
            // Uniqueness rule, which names DataCollectionDate itself as the compare field; the
            // comparison is done inside the rule class.
            validationObject.BuildValidations(new ValidationRuleDatOfCollectionMustBeUnique<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                CompareFieldNames = new List<string>() { FieldNames.DataCollectionDate },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDataCollectionDateMustBeUnique, Seveirity = Seveirity.Error }
            });
            // Date-window check from today with Warning severity, so failing it does not make the
            // value an error.
            validationObject.BuildValidations(new ValidationRuleDateMustLaterThan2MonthFromToday<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDataCollectionDateWithin2MonthFromToday, Seveirity = Seveirity.Warning } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Registered members must be at least 1. This value is the upper bound for women and
        /// attendance, and it is also read by the dropout and loan-count formulas.
        /// </summary>
        public ValidityState ValidateRegisteredMembers(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetRegisteredMembersRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetRegisteredMembersGreaterThanZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Registered women must lie between 0 and RegisteredMembers inclusive.
        /// </summary>
        public ValidityState ValidateRegisteredWomen(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetRegisteredWomenRequired, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetRegisteredWomenGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            // For example, 20 registered members with 21 women fails this rule, and 20 women
            // passes.
            validationObject.BuildValidations(new ValidationRuleMustBeLessThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetRegisteredWomenLessThanOrEqualToRegisteredMembers, Seveirity = Seveirity.Error }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Attendance uses the same 0 to RegisteredMembers range as registered women, with its own
        /// messages.
        /// </summary>
        public ValidityState ValidateMembersAttendance(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetMembersAttendance, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetMembersAttendanceGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeLessThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetMembersAttendanceLessThanOrEqualToRegisteredMembers, Seveirity = Seveirity.Error }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Dropouts must be non-negative and large enough to explain the fall in membership since
        /// creation.
        /// </summary>
        public ValidityState ValidateDropout(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDropout, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDropoutGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            // Pairs the formula with RegisteredMembers and MemberAtCreation, the two inputs it
            // reads from the compare data.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                ValidationFormular = DatasetDropoutGreaterThanOrEqualToMembersAtStartLessMembersNow,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers, FieldNames.MemberAtCreation },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDropoutGreaterThanOrEqualToMembersAtStartLessMembersNow, Seveirity = Seveirity.Error }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Savings may be zero. A zero value still passes here, although it is the divisor in the
        /// return-on-assets check.
        /// </summary>
        public ValidityState ValidateSavings(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetSavings, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetSavingsGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Loan amount must be present and non-negative. It must also be positive whenever a
        /// non-zero loan count was entered.
        /// </summary>
        public ValidityState ValidateLoansOutstanding(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetLoansOutstanding, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetLoansOutstandingGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            // The formula reads RegisteredMembers as well as NoOfLoansOutstanding, but its pass or
            // fail result depends only on the loan count and this amount.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                ValidationFormular = DatasetLoansOutstandingGreaterThanZeroWhenLoansCounted,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers, FieldNames.NoOfLoansOutstanding },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetLoansOutstandingGreaterThanOrEqualTo3TimeMembers, Seveirity = Seveirity.Error }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Loan count gets four rules: required, non-negative, the amount-dependent upper bound,
        /// and a warning when the count is not below the member count.
        /// </summary>
        public ValidityState ValidateNoOfLoansOutstanding(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetNoOfLoansOutstanding, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetNoOfLoansOutstandingGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            // Uses the formula that, when LoansOutstanding is positive, allows 1 to
            // 2×RegisteredMembers loans.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                ValidationFormular = DatasetNoOfLoansOutstandingLessThanOrEqualTo2TimeMembers,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers, FieldNames.LoansOutstanding },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetNoOfLoansOutstandingLessThanOrEqualToTimeMembers, Seveirity = Seveirity.Error }
            });
            // Warning only. For example, 20 members with 25 loans passes the formula (25 ≤ 40) but
            // raises this warning because 25 is not less than 20.
            validationObject.BuildValidations(new ValidationRuleMustBeLessThan<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                CompareFieldNames = new List<string>() { FieldNames.RegisteredMembers },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetNoOfLoansOutstandingGreaterThanMembersNow, Seveirity = Seveirity.Warning }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Write-off must be non-negative. Its upper bounds come from the formula, whose failure is
        /// only a warning.
        /// </summary>
        public ValidityState ValidateWriteOff(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetWriteOff, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetWriteOffGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            // The compare list holds the five asset inputs plus Savings, which is exactly what
            // WriteoffsGreaterThanTotalAsset reads.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                ValidationFormular = WriteoffsGreaterThanTotalAsset,
                CompareFieldNames = new List<string>() { FieldNames.LoanFundCashInBox, FieldNames.BankBalance, FieldNames.LoansOutstanding, FieldNames.PropertyNow, FieldNames.SocialFundBalance,FieldNames.Savings },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetWriteOffGreaterThanTotalAsset, Seveirity = Seveirity.Warning }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Cash in the loan fund box: required and non-negative, with no cross-field rule.
        /// </summary>
        public ValidityState ValidateLoanFundCashInBox(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetFundCashInBox, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetFundCashInBoxGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Bank balance: required and non-negative only.
        /// </summary>
        public ValidityState ValidateBankBalance(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetBankBalance, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetBankBalanceGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Social fund balance: required and non-negative. It counts toward the write-off asset
        /// total but not toward the return-on-assets asset total.
        /// </summary>
        public ValidityState ValidateSocialFundBalance(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetSocialFundBalance, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetSocialFundBalanceGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Current property value: required and non-negative. It is an asset in both the write-off
        /// and the return-on-assets formulas.
        /// </summary>
        public ValidityState ValidatePropertyNow(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetPropertyNow, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetPropertyNowGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// External debts: required and non-negative. It is one of the liabilities in
        /// RotaValidation.
        /// </summary>
        public ValidityState ValidateExternalDebts(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetExternalDebts, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetExternalDebtsGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// Dividend paid this cycle: required and non-negative; zero is accepted.
        /// </summary>
        public ValidityState ValidateDividendPaidThisCycle(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDividendPaidThisCycle, Seveirity = Seveirity.Error } });
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualToZero<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetDividendPaidThisCycleGreaterThanOrEqualToZero, Seveirity = Seveirity.Error } });
            return validationObject.Validate();
        }

        /// <summary>
        /// The end-of-cycle flag must be set. Setting it while loans are still outstanding only
        /// produces a warning.
        /// </summary>
        public ValidityState ValidateIsEndCycleDividend(ValidableField<T> validationObject)
        {
            validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetEndCycleDividend, Seveirity = Seveirity.Error } });
            // Lists IsEndCycleDividend and LoansOutstanding as compare fields; the predicate takes
            // the flag from its own value and reads only LoansOutstanding from the compare data.
            validationObject.BuildValidations(new ValidationRuleMustBeGreaterThanOrEqualTo<T>()
            {
                ValidationFieldName = validationObject.FieldName,
                ValidationFormular = DatasetEndCycleDividend,
                CompareFieldNames = new List<string>() { FieldNames.IsEndCycleDividend, FieldNames.LoansOutstanding },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetIsEndCycleWithLoans, Seveirity = Seveirity.Warning }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// Return-on-assets check with Warning severity. It is built as an inclusive-range rule
        /// whose formula does its own range test against RotaMin and RotaMax.
        /// </summary>
        public ValidityState ValidateRota(ValidableField<T> validationObject)
        {
            // Clears CompareDataMandatory before the rule is built. When any input is absent,
            // RotaValidation itself returns true rather than failing.
            validationObject.ValidationInfo.CompareDataMandatory = false;
            // Must be assigned before Validate on the next line, because RotaValidation runs
            // inside that call and reads this field.
            this._validationObject = validationObject;
            // The seven compare fields here match the list RotaValidation checks for presence and
            // reads.
            validationObject.BuildValidations(new ValidationRuleInclusiveRange<T>() {ValidationFieldName = validationObject.FieldName, ValidationFormular = RotaValidation,
                CompareFieldNames = new List<string>() { FieldNames.LoanFundCashInBox, FieldNames.BankBalance, FieldNames.LoansOutstanding, FieldNames.PropertyNow, FieldNames.Property, FieldNames.Savings, FieldNames.ExternalDebts },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetReturnsOutsideTypicalRanges, Seveirity = Seveirity.Warning }
            });
            return validationObject.Validate();
        }

        /// <summary>
        /// The value is cast straight to string and compared with "Yes", so the check expects a
        /// non-null string. Any other value, such as "No", passes without reading the loans.
        /// </summary>
        private bool DatasetEndCycleDividend(object value, Dictionary<string, Func<string, object>> compareData, List<string> arg3)
        {
            String isEndCycle = (String)value;
            if(isEndCycle.Equals("Yes"))
            {
                // The loan amount is converted with ToString and float.Parse, which uses the
                // current culture's number format.
                float loansOutstanding = float.Parse(compareData[FieldNames.LoansOutstanding](FieldNames.LoansOutstanding).ToString());
                // For example, "Yes" with loans 150 returns false and triggers the warning, while
                // "Yes" with loans 0 returns true.
                return !(loansOutstanding > 0);
            }
            return true;
        }

        /// <summary>
        /// Attaches a general rule that reuses the end-of-cycle predicate. That predicate looks
        /// only at the field's own value and at LoansOutstanding in the compare data.
        /// </summary>
        public ValidityState ValidateDataset(ValidableField<T> validationObject)
        {

            validationObject.BuildValidations(new ValidationRuleGeneral<T>() { ValidationFieldName = validationObject.FieldName, ValidationFormular = DatasetEndCycleDividend,
                CompareFieldNames = new List<string>() { FieldNames.LoanFundCashInBox, FieldNames.BankBalance, FieldNames.LoansOutstanding, FieldNames.PropertyNow, FieldNames.SocialFundBalance, FieldNames.Savings },
                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = Resources.DatasetIsEndCycleWithLoans, Seveirity = Seveirity.Warning }
            });
            return validationObject.Validate();
        }
        #endregion

        #region Datafield validation
        /// <summary>
        /// Compare-data delegate registered by ValidateDataField for the Max and Min keys. It
        /// answers from _fieldDefinition, and any other key yields null.
        /// </summary>
        private object GetCompareFieldValue(string arg)
        {
            object returObject = null;
            // Two separate if statements rather than else-if; the key can equal only one name
            // unless Max and Min share a value.
            if (arg == FieldNames.Max)
            {
                returObject = _fieldDefinition.Max;
            }
            if (arg == FieldNames.Min)
            {
                returObject = _fieldDefinition.Min;
            }
            return returObject;
        }
        /// <summary>
        /// Builds rules from the field's own definition: a Required rule when Mandatory is set, a
        /// type check for date or numeric types, and a min/max range rule when range validation is
        /// switched on. It then runs them all.
        /// </summary>
        public ValidityState ValidateDataField(ValidableField<T> validationObject)
        {
            // Stores the definition first, because the Max and Min delegates installed next read
            // it when the rules run.
            _fieldDefinition = validationObject.ValidationInfo.FieldValidationDefinition;
            // Replaces any existing CompareData on the field with a dictionary whose only keys are
            // Max and Min, both answered by GetCompareFieldValue.
            validationObject.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>() { { FieldNames.Max, GetCompareFieldValue }, { FieldNames.Min, GetCompareFieldValue } };

            // Only mandatory fields get the Required rule. The message is formatted with the
            // definition's Name.
            if (_fieldDefinition.Mandatory)
            {
                Debug.WriteLine("Validate field for mandatory" + _fieldDefinition.Mandatory);
                validationObject.BuildValidations(new ValidationRuleRequired<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = string.Format(Resources.DFrequiredField, _fieldDefinition.Name), Seveirity = Seveirity.Error } });
            }
            // Only these three type ids get a type check. Any other FieldTypeId skips both the
            // type and the range rules.
            if (_fieldDefinition.FieldTypeId == "date" || _fieldDefinition.FieldTypeId == "decimalPercentage" || _fieldDefinition.FieldTypeId == "localMoney")
            {
                if (_fieldDefinition.FieldTypeId == "date")
                {
                    Debug.WriteLine("Validate field type - date "+_fieldDefinition.FieldTypeId);
                    // A date field is checked with the date-type rule.
                    validationObject.BuildValidations(new ValidationRuleDateType<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = string.Format(Resources.IllgalValue), Seveirity = Seveirity.Error } });
                }
                else {
                    Debug.WriteLine("Validate field type - numeric "+_fieldDefinition.FieldTypeId);
                    // Both decimalPercentage and localMoney fall here and use the numeric type
                    // rule.
                    validationObject.BuildValidations(new ValidationRuleTypeNumeric<T>() { ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = string.Format(Resources.IllgalValue), Seveirity = Seveirity.Error } });
                }
            }
            
            // Range rules are added when either a validation level is given or the Validation flag
            // is true.
            if (!string.IsNullOrEmpty(_fieldDefinition.ValidationLevel) || _fieldDefinition.Validation)
            {
                Debug.WriteLine("validate other field properties "+_fieldDefinition.Validation);
                
                // Same type filter as above, so range checks exist only for date and the two
                // numeric types.
                if (_fieldDefinition.FieldTypeId == "date" || _fieldDefinition.FieldTypeId == "decimalPercentage" || _fieldDefinition.FieldTypeId == "localMoney")
                {
                    // Date fields get a range rule with the date predicate and the same Max/Min
                    // compare keys.
                    if (_fieldDefinition.FieldTypeId == "date")
                    {
                        //compare max min date
                        validationObject.BuildValidations(new ValidationRuleInclusiveRange<T>()
                        {
                            ValidationFormular = DfMinMaxDateValidation,
                            CompareFieldNames = new List<string>() { FieldNames.Max, FieldNames.Min },
                            ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = string.Format(Resources.DFrequiredErrorWarning, _fieldDefinition.Name, (_fieldDefinition.ValidationLevel == "warning") ? "warning" : "error", _fieldDefinition.ValidationMessage), Seveirity = ((_fieldDefinition.ValidationLevel == "warning") ? Seveirity.Warning : Seveirity.Error) }
                        });
                    }
                    else
                    {
                        // Numeric branch: wraps rule construction so any exception is only logged
                        // and the field is still validated with the rules already added.
                        Debug.WriteLine("validate other field properties "+_fieldDefinition.Validation);
                        // Severity follows ValidationLevel: exactly "warning" gives a Warning;
                        // anything else, including an empty level with Validation true, gives an
                        // Error.
                        try
                        {
                            //compare max min numeric validation
                            validationObject.BuildValidations(new ValidationRuleInclusiveRange<T>()
                            {
                                ValidationFormular = DfMinMaxValidation,
                                CompareFieldNames = new List<string>() { FieldNames.Max, FieldNames.Min },
                                ValidationError = new Error() { ErrorCode = ErrorCode.Invalid, ErrorMessage = string.Format(Resources.DFrequiredErrorWarning, _fieldDefinition.Name, (_fieldDefinition.ValidationLevel == "warning") ? "warning" : "error", _fieldDefinition.ValidationMessage), Seveirity = ((_fieldDefinition.ValidationLevel == "warning") ? Seveirity.Warning : Seveirity.Error) }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Logging only; the range rule is simply missing if construction
                            // threw.
                            Debug.WriteLine(ex);
                        }
                    }
                }
            }
            // Runs every rule added above in one call.
            ValidityState validationState = validationObject.Validate();
            return validationState;
        }

        private bool DfMinMaxDateValidation(object value, Dictionary<string, Func<string, object>> compareData, List<string> arg3)
        {
            
            return true;
        }

        /// <summary>
        /// Inclusive min/max test for numeric data fields. Max and Min come through the compare
        /// delegates from _fieldDefinition.
        /// </summary>
        private bool DfMinMaxValidation(object value, Dictionary<string, Func<string, object>> compareData, List<string> arg3)
        {
            try
            {
                Debug.WriteLine("called the DfMinMaxValidation");
                // `value as string` yields null for a non-string value, which makes float.Parse
                // throw. That exception, like any parse failure, is caught below and the method
                // returns false.
                float valueFloat = float.Parse(value as string);
                Debug.WriteLine("validate value "+valueFloat);
                float max = float.Parse(compareData[FieldNames.Max](FieldNames.Max).ToString());
                Debug.WriteLine("validate max "+max);
                float min = float.Parse(compareData[FieldNames.Min](FieldNames.Min).ToString());
                Debug.WriteLine("validate min "+min);
                Debug.WriteLine("validate min max rst "+(valueFloat >= min && valueFloat <= max));
                // For example, with min 0 and max 100, "45.5" and "100" pass, while "150" and "-1"
                // fail.
                return valueFloat >= min && valueFloat <= max;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            // Reached only after an exception, so unparsable input counts as out of range.
            return false;
        }

        /// <summary>
        /// the dropouts MUST be greater or equal to (members at start of cycle - current members)
        /// </summary>
        private bool DatasetDropoutGreaterThanOrEqualToMembersAtStartLessMembersNow(object value, Dictionary<string, Func<string, object>> compareData, List<string> list)
        {
            // For example, 25 members at creation and 20 now need at least 5 dropouts. If
            // membership grew, the difference is negative and any non-negative dropout count
            // passes.
            float dropout = float.Parse(value as string);
            float memberAtStartCycle = float.Parse(compareData[FieldNames.MemberAtCreation](FieldNames.MemberAtCreation).ToString());
            float membersNow = float.Parse(compareData[FieldNames.RegisteredMembers](FieldNames.RegisteredMembers).ToString());
            return dropout >= (memberAtStartCycle - membersNow);
        }

        /// <summary>
        /// dropouts must be less than or equal to (members at start of cycle - current members)
        /// </summary>
        private bool DatasetDropoutMoreThanMembersNowLessMembersAtStart(object value, Dictionary<string, Func<string, object>> compareData, List<string> list)
        {
            float dropout = float.Parse(value as string);
            Debug.WriteLine("Dropout " + dropout);
            float memberAtStartCycle = float.Parse(compareData[FieldNames.MemberAtCreation](FieldNames.MemberAtCreation).ToString());
            Debug.WriteLine("memberAtStartCycle " + memberAtStartCycle);
            float membersNow = float.Parse(compareData[FieldNames.RegisteredMembers](FieldNames.RegisteredMembers).ToString());
            Debug.WriteLine("membersNow " + membersNow);
            return dropout <= memberAtStartCycle - membersNow;
        }

        /// <summary>
        /// write offs must be less than or equal to savings and to total assets
        /// </summary>
        private bool WriteoffsGreaterThanTotalAsset(object value, Dictionary<string, Func<string, object>> compareData, List<string> arg3)
        {
            // Write-off is tested against two limits: savings, and the asset total of cash, bank,
            // loans, property and social fund. Savings is not counted in that total.
            float write_offs = float.Parse(value as string);
            float loanFundCashInBox = float.Parse(compareData[FieldNames.LoanFundCashInBox](FieldNames.LoanFundCashInBox).ToString());
            float bankBalance = float.Parse(compareData[FieldNames.BankBalance](FieldNames.BankBalance).ToString());
            float loansOutstanding = float.Parse(compareData[FieldNames.LoansOutstanding](FieldNames.LoansOutstanding).ToString());
            float propertyNow = float.Parse(compareData[FieldNames.PropertyNow](FieldNames.PropertyNow).ToString());
            float socialFundBalance = float.Parse(compareData[FieldNames.SocialFundBalance](FieldNames.SocialFundBalance).ToString());
            float savings = float.Parse(compareData[FieldNames.Savings](FieldNames.Savings).ToString());

            // For example, with cash 100, bank 200, loans 300, property 50 and social fund 20, the
            // total is 670. With savings 400, a write-off of 350 passes and 450 fails on the
            // savings limit.
            return write_offs <= savings && write_offs <= (loanFundCashInBox + bankBalance + loansOutstanding + propertyNow + socialFundBalance);
        }

        /// <summary>
        /// loans outstanding must be greater than zero when there are outstanding loans
        /// </summary>
        private bool DatasetLoansOutstandingGreaterThanZeroWhenLoansCounted(object value, Dictionary<string, Func<string, object>> compareData, List<string> list)
        {
            // The value must parse as a number even though only the sign of the comparison
            // matters.
            float loans_outstanding = float.Parse(value as string);
            // Parsed but not used in the result, though it still must parse; a non-numeric member
            // count throws here.
            float membersNow = float.Parse(compareData[FieldNames.RegisteredMembers](FieldNames.RegisteredMembers).ToString());
            float noOfLoansOutstanding = float.Parse(compareData[FieldNames.NoOfLoansOutstanding](FieldNames.NoOfLoansOutstanding).ToString());
            // With no loans counted, any loan amount passes. With one or more loans, the amount
            // must be strictly positive, so 3 loans and amount 0 fails.
            if (noOfLoansOutstanding > 0)
            {
                return loans_outstanding > 0;
            }
            return true;
        }

        /// <summary>
        /// when loans are outstanding, the number of loans must be greater than zero and at most twice the members
        /// </summary>
        private bool DatasetNoOfLoansOutstandingLessThanOrEqualTo2TimeMembers(object value, Dictionary<string, Func<string, object>> compareData, List<string> list)
        {
            // Applies only when an amount is outstanding. With an amount of 0, any loan count
            // passes this formula.
            float noOfLoansOutstanding = float.Parse(value as string);
            float membersNow = float.Parse(compareData[FieldNames.RegisteredMembers](FieldNames.RegisteredMembers).ToString());
            float loans_outstanding = float.Parse(compareData[FieldNames.LoansOutstanding](FieldNames.LoansOutstanding).ToString());
            if (loans_outstanding > 0)
            {
                // For example, with 20 members and an amount of 3000, counts 1 to 40 pass, and 0
                // or 41 fail.
                return noOfLoansOutstanding > 0 && noOfLoansOutstanding <= (2 * membersNow);
            }
            return true;
        }

        /// <summary>
        /// Computes a return on savings percentage and requires it to lie strictly between RotaMin
        /// and RotaMax from the stored field's ValidationInfo.
        /// </summary>
        private bool RotaValidation(object value, Dictionary<string, Func<string, object>> compareData, List<string> list)
        {
           // Presence is checked against _validationObject's ValidationInfo, while the values
           // below are read from the compareData parameter. Both are expected to hold the same
           // seven fields.
           bool isCompareDataPresent = IsComparaDataAvailable(_validationObject.ValidationInfo, new List<string>() { FieldNames.LoanFundCashInBox, FieldNames.BankBalance, FieldNames.LoansOutstanding, FieldNames.PropertyNow, FieldNames.Property, FieldNames.Savings, FieldNames.ExternalDebts });
            Debug.WriteLine("Rota Validation isComparaDataAvailable "+isCompareDataPresent);
            if (!isCompareDataPresent)
            {
                // Missing or empty inputs make the check pass rather than warn.
                return true;
            }
            // Convert.ToSingle on a string parses with the current culture, like float.Parse
            // elsewhere in this class.
            float loanFundCashInBox = Convert.ToSingle(compareData[FieldNames.LoanFundCashInBox](FieldNames.LoanFundCashInBox).ToString());
            float bankBalance = Convert.ToSingle(compareData[FieldNames.BankBalance](FieldNames.BankBalance).ToString());
            float loansOutstanding = Convert.ToSingle(compareData[FieldNames.LoansOutstanding](FieldNames.LoansOutstanding).ToString());
            float propertyNow = Convert.ToSingle(compareData[FieldNames.PropertyNow](FieldNames.PropertyNow).ToString());
            float property = Convert.ToSingle(compareData[FieldNames.Property](FieldNames.Property).ToString());
            float savings = Convert.ToSingle(compareData[FieldNames.Savings](FieldNames.Savings).ToString());
            float externalDebts = Convert.ToSingle(compareData[FieldNames.ExternalDebts](FieldNames.ExternalDebts).ToString());

            // Assets here are cash, bank, loans outstanding and current property. The social fund
            // is not included.
            float allAsset = loanFundCashInBox + bankBalance + loansOutstanding + propertyNow;
            // Savings, property brought in and external debts are all treated as liabilities.
            float allLiability = (savings + property + externalDebts);
            float profit = allAsset - allLiability;
            Debug.WriteLine("Rota Validation profit = "+ profit);
            // For example, assets 100+200+500+50=850 and liabilities 600+50+0=650 give profit 200,
            // so rota = 200/600×100 ≈ 33.3. With savings 0, the division gives infinity or NaN,
            // and the check below fails.
            float rotaValue = (profit / savings) * 100;
            Debug.WriteLine("Rota Validation rota value "+rotaValue);
            
            Debug.WriteLine("_validationObject.ValidationInfo.RotaMax "+_validationObject.ValidationInfo.RotaMax);
            Debug.WriteLine("_validationObject.ValidationInfo.RotaMin "+_validationObject.ValidationInfo.RotaMin);
            Debug.WriteLine("Rota Validation rota result " + (rotaValue < _validationObject.ValidationInfo.RotaMax && rotaValue > _validationObject.ValidationInfo.RotaMin));
            // Both bounds are exclusive, so a value exactly equal to RotaMin or RotaMax fails.
            return (rotaValue<_validationObject.ValidationInfo.RotaMax && rotaValue>_validationObject.ValidationInfo.RotaMin);
        }
        #endregion

        /// <summary>
        /// Returns true only when validationInfo is non-null, the name list is not empty, and for
        /// every name the CompareData dictionary exists, has the key, holds a non-null delegate,
        /// and that delegate returns a value whose string form is not empty.
        /// </summary>
        public bool IsComparaDataAvailable(ValidationInfo validationInfo, List<string> compareFieldNames)
        {
            bool returnFlag = true;
            // An empty name list counts as data not available and returns false.
            if (validationInfo != null && compareFieldNames.Count > 0)
            {
                Debug.WriteLine("Validation compare FIELD "+ compareFieldNames.Count);
                foreach (String compareFieldName in compareFieldNames)
                {
                        // The delegate is invoked up to three times per name in this condition,
                        // and once more for the debug line. It is therefore expected to return the
                        // same value on each call.
                        if (validationInfo.CompareData != null && validationInfo.CompareData.ContainsKey(compareFieldName) && validationInfo.CompareData[compareFieldName] != null && validationInfo.CompareData[compareFieldName](compareFieldName) != null && validationInfo.CompareData[compareFieldName](compareFieldName).ToString() != "")
                        {
                            Debug.WriteLine(compareFieldName+" = "+validationInfo.CompareData[compareFieldName](compareFieldName));
                        }
                        else
                        {
                            returnFlag = false;
                            // Stops at the first missing field; the remaining names are not
                            // checked.
                            break;
                        }
                }
            }
            else
            {
                returnFlag = false;
            }
            return returnFlag;
        }
        #endregion
    }

}
