/*
 * Holds one dataset of a savings group cycle as string-valued validatable fields, loads them from
 * a CycleGroupData record and writes them back to it. The constructor stores the parent cycle
 * model and the sibling datasets, then builds every field and its comparison map before listeners
 * are registered. Each CompareData map points at GetCompareFieldValue, which reads other values by
 * name when a validation runs. Nine fields also register ValidateRelatedFields, which revalidates
 * the fields that depend on them. AsssignValues must run before GetData, and before
 * DatasetCollectionDates in edit mode, because it sets the shared _cycleGroupData record and the
 * Mode those methods read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alnetor.Core.Constants;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using TalbeZo.Forms.Attributes;
using Alnetor.Core.ViewModels.Validation.Validations;
using MvvmCross.Core.ViewModels;
using Alnetor.Core.Enums;
using FieldValidations = TalbeZo.Vsla.Validations.VslaValidations.FieldNames;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents
{
    /// <summary>
    /// Data model representing values entered for a GroupCollection
    /// </summary>
	[ValidatableForm("Dataset")]
	public sealed class DatasetDataContent : DatasetViewModelContentBase

    {
        /// <summary>
        /// Created on the first read of ToggleDatePickerUi and reused after that.
        /// </summary>
        private MvxCommand _toggleDatePickerUi;

        /// <summary>
        /// Backing value for ShowDatePickerUi; the toggle command inverts it.
        /// </summary>
        private bool _showDatePickerUi;
        private ValidableProperty2<string> _vbtfDataCollectionDate;
        private ValidableProperty2<string> _vbtfRegisteredMember;
        private ValidableProperty2<string> _vbtfRegisteredWomen;
        private ValidableProperty2<string> _vbtfMembrsAttendance;
        private ValidableProperty2<string> _vbtfDropout;
        private ValidableProperty2<string> _vbtfSavings;
        private ValidableProperty2<string> _vbtfLoansOutstanding;
        private ValidableProperty2<string> _vbtfNoOfLoansOutstanding;
        private ValidableProperty2<string> _vbtfWriteOff;
        private ValidableProperty2<string> _vbtfLoanFundCashInBox;
        private ValidableProperty2<string> _vbtfBankBalance;
        private ValidableProperty2<string> _vbtfSocialFundBalance;
        private ValidableProperty2<string> _vbtfPropertyNow;
        private ValidableProperty2<string> _vbtfExternlebts;
		private ValidableProperty2<string> _vbtfDividendPaidThisCycle;
		private ValidableProperty2<string> _vbtfIsEndCycleDividend;
		/// <summary>
		/// Replaced with a new list, not cleared, whenever InitializeValidableFields runs.
		/// </summary>
		public List<ValidableProperty2<string>> Fields { get; private set; }
		/// <summary>
		/// These two flags stop LoansOutstanding and NoOfLoansOutstanding from revalidating each
		/// other without end. Both start true, each is cleared when its partner is revalidated, and
		/// ValidateRelatedFields resets both once it finds both cleared.
		/// </summary>
		private bool _executeTokenNoOfLoansOutstanding = true;
		private bool _executeTokenLoansOutstanding = true;
		/// <summary>
		/// The record being edited or created. Only AsssignValues sets it, and GetData and
		/// edit-mode DatasetCollectionDates both read it.
		/// </summary>
		private CycleGroupData _cycleGroupData;
        private string _modelName;

        public DatasetDataContent(CycleDataContent cycleDataContent, List<ICycleGroupData> datasets)
        {
			// The cycle model and dataset list are stored before the fields are built because the
			// compare functions wired there read them.
			CycleDataModel = cycleDataContent;
            Datasets = datasets;
            InitializeValidableFields();
            // Runs after InitializeValidableFields so the registration finds every field already
            // created.
            RegisterValidationPropertyChangeListener();
           

        }
        /// <summary>
        /// Initializes a given field
        /// </summary>
        public override void InitializeValidableFields()
        {
            // Each field takes its validation name from FieldValidations. Fields built with
            // PropertyType.Decimal hold money amounts; the rest use the default type.
            VbtfDataCollectionDate = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.DataCollectionDate,
			};
			VbtfDataCollectionDate.ValidationInfo.CheckValue = "42";
			// The collection date is compared with the cycle start date and with the other
			// datasets' dates. For the start date GetCompareFieldValue returns a string; for the
			// dataset dates it returns a list of strings.
			VbtfDataCollectionDate.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
			{
				{FieldValidations.DateStart, GetCompareFieldValue }
			, {FieldValidations.DataCollectionDate,GetCompareFieldValue }

			};
            VbtfRegisteredMember = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.RegisteredMembers,
			};
			VbtfRegisteredWomen = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.RegisteredWomen,
			};
			 // Women, attendance and dropouts are each checked against registered members, read
			 // live through GetCompareFieldValue when the validation runs.
			 VbtfRegisteredWomen.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.RegisteredMembers, GetCompareFieldValue }
             
            };
            VbtfMembrsAttendance = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.MembersAttendance,
			};
			VbtfMembrsAttendance.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.RegisteredMembers, GetCompareFieldValue }
             
            };
            VbtfDropout = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.Dropout,
			};
			// Dropouts are also compared with the member count recorded on the cycle model, which
			// falls back to "0".
			VbtfDropout.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.RegisteredMembers, GetCompareFieldValue },
                {FieldValidations.MemberAtCreation, GetCompareFieldValue }

            };
			VbtfSavings = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.Savings,
			};
            VbtfLoansOutstanding = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.LoansOutstanding,
			};
			VbtfNoOfLoansOutstanding = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.NoOfLoansOutstanding,
			};
			// Loan count and loan value name each other here, which is why ValidateRelatedFields
			// guards their mutual revalidation with the two token flags.
			VbtfNoOfLoansOutstanding.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.RegisteredMembers, GetCompareFieldValue },
                {FieldValidations.LoansOutstanding, GetCompareFieldValue}
            };
            // The compare delegates look up fields by name only at validation time, so neither
            // loan field has to exist before the other's map is built.
            VbtfLoansOutstanding.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.RegisteredMembers, GetCompareFieldValue },
                {FieldValidations.NoOfLoansOutstanding, GetCompareFieldValue}
            };
            VbtfLoanFundCashInBox = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.LoanFundCashInBox,
			};
            VbtfBankBalance = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.BankBalance,
			};
            VbtfSocialFundBalance = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.SocialFundBalance,
			};
            VbtfPropertyNow = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.PropertyNow,
			};
            VbtfExternlebts = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.ExternalDebts,
			};
            VbtfWriteOff = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.WriteOff,
			};
			// Write-offs are compared with six balance figures. Each of those six also registers
			// ValidateRelatedFields, which revalidates write-offs when that figure changes.
			VbtfWriteOff.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
			{
				
				{
					FieldValidations.LoanFundCashInBox,
					GetCompareFieldValue
				},
				{
					FieldValidations.BankBalance,
					GetCompareFieldValue
				},
				{
					FieldValidations.LoansOutstanding,
					GetCompareFieldValue
				},
				{
					FieldValidations.PropertyNow,
					GetCompareFieldValue
				},
				{
					FieldValidations.SocialFundBalance,
					GetCompareFieldValue
				},
				{
					FieldValidations.Savings,
					GetCompareFieldValue
				},
                
            };
			VbtfDividendPaidThisCycle = new ValidableProperty2<string>(PropertyType.Decimal)
            {
                FieldName = FieldValidations.DividendPaidThisCycle,
			};
			VbtfIsEndCycleDividend = new ValidableProperty2<string>()
            {
                FieldName = FieldValidations.IsEndCycleDividend,
            };
            // The share-out flag is compared with loans outstanding and with its own current
            // value, both read through GetCompareFieldValue.
            VbtfIsEndCycleDividend.ValidationInfo.CompareData = new Dictionary<string, Func<string, object>>()
            {
                {FieldValidations.LoansOutstanding, GetCompareFieldValue },
                {FieldValidations.IsEndCycleDividend, GetCompareFieldValue }
            };
            // Lists all sixteen fields built above so they can be handled as one collection.
            Fields = new List<ValidableProperty2<string>>()
            {
                VbtfDataCollectionDate,
                VbtfRegisteredMember,
                VbtfRegisteredWomen,
                VbtfMembrsAttendance,
                VbtfDropout,
                VbtfSavings,
                VbtfLoansOutstanding,
                VbtfNoOfLoansOutstanding,
                VbtfLoanFundCashInBox,
                VbtfBankBalance,
                VbtfSocialFundBalance,
                VbtfPropertyNow,
                VbtfExternlebts,
                VbtfWriteOff,
                VbtfDividendPaidThisCycle,
                VbtfIsEndCycleDividend
            };
            // The callbacks are attached only after every field exists, because
            // ValidateRelatedFields calls Validate directly on several other fields.
            VbtfRegisteredMember.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfMembrsAttendance.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfNoOfLoansOutstanding.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfLoansOutstanding.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfBankBalance.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfLoanFundCashInBox.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfSocialFundBalance.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfSavings.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
            VbtfPropertyNow.ValidationInfo.ValidalatedRelatedField = ValidateRelatedFields;
        }

        /// <summary>
        /// Revalidates the fields that depend on the one named by fieldName. It does so by matching
        /// that name against the FieldValidations constants in a series of independent ifs.
        /// </summary>
        private void ValidateRelatedFields(string fieldName)
        {
            // When both tokens are cleared, a loan count and loan value round trip has finished.
            // The flags are reset for the next edit and this call does nothing else, which ends
            // the back-and-forth.
            if(!_executeTokenNoOfLoansOutstanding && !_executeTokenLoansOutstanding)
            {
                _executeTokenNoOfLoansOutstanding = true;
                _executeTokenLoansOutstanding = true;
                return;
            }
            // A change in registered members revalidates every field compared against it, loans
            // outstanding included, without touching the tokens.
            if (fieldName == FieldValidations.RegisteredMembers)
            {
                VbtfMembrsAttendance?.Validate();
                VbtfRegisteredWomen?.Validate();
                VbtfDropout?.Validate();
                VbtfLoansOutstanding.Validate();
            }
            // Trace: an edit to the loan count arrives with both tokens true, clears
            // _executeTokenLoansOutstanding and revalidates the loan value. If that calls back
            // with LoansOutstanding, its token is still true, so it is cleared and the count is
            // revalidated. The next callback finds both tokens false and stops.
            if (fieldName == FieldValidations.NoOfLoansOutstanding && _executeTokenLoansOutstanding)
            {
                _executeTokenLoansOutstanding = false;
                VbtfLoansOutstanding.Validate();
            }
			
			// Besides the loan count, a change in loan value also revalidates the share-out flag
			// and write-offs, since both compare against it.
			if (fieldName == FieldValidations.LoansOutstanding && _executeTokenNoOfLoansOutstanding)
            {
                _executeTokenNoOfLoansOutstanding = false;
                VbtfNoOfLoansOutstanding.Validate();
                VbtfIsEndCycleDividend.Validate();
                VbtfWriteOff?.Validate();
            }
            // Each remaining balance figure feeds only the write-off comparison, so a change in
            // any of them revalidates write-offs alone.
            if (fieldName == FieldValidations.BankBalance)
            {
                VbtfWriteOff?.Validate();
            }
            if (fieldName == FieldValidations.LoanFundCashInBox)
            {
                VbtfWriteOff?.Validate();
            }
            if (fieldName == FieldValidations.PropertyNow)
            {
                VbtfWriteOff?.Validate();
            }
            if (fieldName == FieldValidations.SocialFundBalance)
            {
                VbtfWriteOff?.Validate();
            }
            if (fieldName == FieldValidations.Savings)
            {
                VbtfWriteOff?.Validate();
            }

        }
        /// <summary>
        /// Returns the current value for a compare-field name at the moment a validation runs.
        /// Names that none of the branches handle give null.
        /// </summary>
        private object GetCompareFieldValue(string fieldName)
        {
			object retVal = null;
			if (fieldName == FieldValidations.RegisteredMembers)
			{
				retVal = VbtfRegisteredMember.Value;

			}
			
			if (fieldName == FieldValidations.MembersAttendance)
			{
				retVal = VbtfMembrsAttendance.Value;
			}
			if (fieldName == FieldValidations.MemberAtCreation)
			{
				// Falls back to "0" when the cycle model or its member-count field is missing, or
				// when that field's value is null.
				if (CycleDataModel?.VbtfMembersCount != null)
				{
					retVal = CycleDataModel?.VbtfMembersCount.Value ?? "0";
				}
				else
				{
					retVal = "0";
				}

			}
			if (fieldName == FieldValidations.NoOfLoansOutstanding)
			{
				retVal = VbtfNoOfLoansOutstanding.Value;
			}
			if (fieldName == FieldValidations.LoansOutstanding)
			{
				retVal = VbtfLoansOutstanding.Value;
			}
			if (fieldName == FieldValidations.IsEndCycleDividend)
			{
				retVal = VbtfIsEndCycleDividend.Value;
			}
			// The start date is null when the cycle model or its date field is missing, but an
			// empty string when only the value is null.
			if (fieldName == FieldValidations.DateStart)
			{
				if (CycleDataModel?.VbtfDateStart != null)
				{
					retVal = CycleDataModel?.VbtfDateStart.Value ?? "";
				}
			}
			// Unlike the other branches, this returns a List<string> of the sibling datasets'
			// dates rather than a single value.
			if (fieldName == FieldValidations.DataCollectionDate)
			{
				retVal = DatasetCollectionDates();
			}
			if (fieldName == FieldValidations.LoanFundCashInBox)
			{
				retVal = VbtfLoanFundCashInBox.Value;

			}
			if (fieldName == FieldValidations.BankBalance)
			{
				retVal = VbtfBankBalance.Value;
			}
		
			if (fieldName == FieldValidations.PropertyNow)
			{
				retVal = VbtfPropertyNow.Value;
			}
			// Reads CycleDataModel without a null check, so the cycle model must be set before
			// this name is requested.
			if (fieldName == FieldValidations.Property)
			{
				retVal = CycleDataModel.VbtfProperty.Value;
			}
		
			if (fieldName == FieldValidations.SocialFundBalance)
			{
				retVal = VbtfSocialFundBalance.Value;
			}
			if (fieldName == FieldValidations.Savings)
			{
				retVal = VbtfSavings.Value;
			}
			if (fieldName == FieldValidations.ExternalDebts)
			{
				retVal = VbtfExternlebts.Value;
			}

			
			return retVal;

		}
		/// <summary>
		/// Builds the sibling datasets' dates for comparison with the date being entered. In new
		/// mode every dataset is included, formatted as MM/dd/yyyy. Example: editing the record
		/// with IdOnServer 7 among datasets 5, 7 and 9 yields two dates.
		/// </summary>
		public List<string> DatasetCollectionDates()
		{
			List<string> dateStrings = new List<string>();
		
			foreach (ICycleGroupData item in Datasets)
			{
				if (Mode == ViewModelNavType.New)
				{
					dateStrings.Add(item.CollectionDate.ToString("MM/dd/yyyy"));
				}
				else
				{
					// In edit mode the record being edited is skipped by matching IdOnServer, and
					// the remaining dates use DateTime's default ToString for the current culture.
					// This needs _cycleGroupData, which AsssignValues assigns before it sets edit
					// mode.
					if (item.IdOnServer != _cycleGroupData.IdOnServer)
					{
						dateStrings.Add(item.CollectionDate.ToString());
					}

				}

			}
			return dateStrings;
		}
		public List<ICycleGroupData> Datasets { get; set; }

		public MvxCommand ToggleDatePickerUi
        {
            // Running the command inverts ShowDatePickerUi, and that setter raises the change
            // notification.
            get { return _toggleDatePickerUi ?? (_toggleDatePickerUi = new MvxCommand(() => ShowDatePickerUi = !ShowDatePickerUi)); }
        }
        public bool ShowDatePickerUi
        {
            get { return _showDatePickerUi; }
            set
            {
                _showDatePickerUi = value;
                RaisePropertyChanged(() => ShowDatePickerUi);
            }
        }
        /// <summary>
        /// Each string property below is a read-only view of its backing field's Value, with no
        /// change notification of its own, and carries the form validation attributes.
        /// </summary>
        [ValidatableField]
        [ComplexValidation("ImprobableCollectionDate")]
		public string DateOfDataCollection
		{
			get { return VbtfDataCollectionDate.Value; }
		}

		/// <summary>
		/// Each field property setter notifies twice: through OnPropertyChanged with the name as a
		/// string, and through RaisePropertyChanged with an expression.
		/// </summary>
		public ValidableProperty2<string> VbtfDataCollectionDate
		{
			get { return _vbtfDataCollectionDate; }
			set
			{
				_vbtfDataCollectionDate = value;
				OnPropertyChanged("VbtfDataCollectionDate");
				RaisePropertyChanged(() => VbtfDataCollectionDate);
			}
		}
		[ValidatableField]
		public string Members
		{
			get { return VbtfRegisteredMember.Value; }
		}

		public ValidableProperty2<string> VbtfRegisteredMember
		{
			get { return _vbtfRegisteredMember; }
			set
			{
				_vbtfRegisteredMember = value;
				OnPropertyChanged("VbtfRegisteredMember");
				RaisePropertyChanged(() => VbtfRegisteredMember);
			}
		}
		[ValidatableField]
		public string Women
		{
			get { return VbtfRegisteredWomen.Value; }
		}

		public ValidableProperty2<string> VbtfRegisteredWomen
		{
			get { return _vbtfRegisteredWomen; }
			set
			{
				_vbtfRegisteredWomen = value;
				OnPropertyChanged("VbtfRegisteredWomen");
				RaisePropertyChanged(() => VbtfRegisteredWomen);
			}
		}
		[ValidatableField]
		public string Attendance
		{
			get { return VbtfMembrsAttendance.Value; }
		}

		public ValidableProperty2<string> VbtfMembrsAttendance
		{
			get { return _vbtfMembrsAttendance; }
			set
			{
				_vbtfMembrsAttendance = value;
				OnPropertyChanged("VbtfMembrsAttendance");
				RaisePropertyChanged(() => VbtfMembrsAttendance);
			}
		}
		[ValidatableField]
		public string Dropouts
		{
			get { return VbtfDropout.Value; }
		}

		public ValidableProperty2<string> VbtfDropout
		{
			get { return _vbtfDropout; }
			set
			{
				_vbtfDropout = value;
				OnPropertyChanged("VbtfDropout");
				RaisePropertyChanged(() => VbtfDropout);
			}
		}
		[ValidatableField]
        [ComplexValidation("Ros", "Rota")]
        public string Savings
		{
			get { return VbtfSavings.Value; }

		}

		public ValidableProperty2<string> VbtfSavings
		{
			get { return _vbtfSavings; }
			set
			{
				_vbtfSavings = value;
				OnPropertyChanged("VbtfSavings");
				RaisePropertyChanged(() => VbtfSavings);
			}
		}

		[ValidatableField]
        [ComplexValidation("WriteOffs", "Ros", "Rota", "LoanIntegrity","DatasetIsShareOut")]
        public string ValueOfLoansOutstanding
		{
			get { return VbtfLoansOutstanding.Value; }
		}

		public ValidableProperty2<string> VbtfLoansOutstanding
		{
			get { return _vbtfLoansOutstanding; }
			set
			{
				_vbtfLoansOutstanding = value;
				OnPropertyChanged("VbtfLoansOutstanding");
				RaisePropertyChanged(() => VbtfLoansOutstanding);
			}
		}
		[ValidatableField]
		 [ComplexValidation("LoanIntegrity")]
		public string NoOfLoansOutstanding
		{
			get { return VbtfNoOfLoansOutstanding.Value; }
		}

		public ValidableProperty2<string> VbtfNoOfLoansOutstanding
		{
			get { return _vbtfNoOfLoansOutstanding; }
			set
			{
				_vbtfNoOfLoansOutstanding = value;
				OnPropertyChanged("VbtfNoOfLoansOutstanding");
				RaisePropertyChanged(() => VbtfNoOfLoansOutstanding);
			}
		}
		[ValidatableField]
		  [ComplexValidation("WriteOffs")]
		public string WriteOffs
		{
			get { return VbtfWriteOff.Value; }
		}

		public ValidableProperty2<string> VbtfWriteOff
		{
			get { return _vbtfWriteOff; }
			set
			{
				_vbtfWriteOff = value;
				OnPropertyChanged("VbtfWriteOff");
				RaisePropertyChanged(() => VbtfWriteOff);
			}
		}
		[ValidatableField]
		 [ComplexValidation("WriteOffs", "Ros", "Rota")]
		public string LoanFund
		{
			get { return VbtfLoanFundCashInBox.Value; }
		}

		public ValidableProperty2<string> VbtfLoanFundCashInBox
		{
			get { return _vbtfLoanFundCashInBox; }
			set
			{
				_vbtfLoanFundCashInBox = value;
				OnPropertyChanged("VbtfLoanFundCashInBox");
				RaisePropertyChanged(() => VbtfLoanFundCashInBox);
			}
		}
		[ValidatableField]
		[ComplexValidation("WriteOffs", "Ros", "Rota")]
		public string BankBalance
		{
			get { return VbtfBankBalance.Value; }
		}

		public ValidableProperty2<string> VbtfBankBalance
		{
			get { return _vbtfBankBalance; }
			set
			{
				_vbtfBankBalance = value;
				OnPropertyChanged("VbtfBankBalance");
				RaisePropertyChanged(() => VbtfBankBalance);
			}
		}
		[ValidatableField]
		[ComplexValidation("WriteOffs", "Rota")]
		public string SocialBalance
		{
			get { return VbtfSocialFundBalance.Value; }
		}

		public ValidableProperty2<string> VbtfSocialFundBalance
		{
			get { return _vbtfSocialFundBalance; }
			set
			{
				_vbtfSocialFundBalance = value;
				OnPropertyChanged("VbtfSocialFundBalance");
				RaisePropertyChanged(() => VbtfSocialFundBalance);
			}
		}
		[ValidatableField]
		[ComplexValidation("WriteOffs", "Ros", "Rota")]
		public string PropertyNow
		{
			get { return VbtfPropertyNow.Value; }
		}

		public ValidableProperty2<string> VbtfPropertyNow
		{
			get { return _vbtfPropertyNow; }
			set
			{
				_vbtfPropertyNow = value;
				OnPropertyChanged("VbtfPropertyNow");
				RaisePropertyChanged(() => VbtfPropertyNow);
			}
		}
		[ValidatableField]
        [ComplexValidation("Ros", "Rota")]
        public string ExternalDebts
		{
			get { return VbtfExternlebts.Value; }
		}

		public ValidableProperty2<string> VbtfExternlebts
		{
			get { return _vbtfExternlebts; }
			set
			{
				_vbtfExternlebts = value;
				OnPropertyChanged("VbtfExternlebts");
				RaisePropertyChanged(() => VbtfExternlebts);
			}
		}
		[ValidatableField]
		public string Dividends
		{
			get { return VbtfDividendPaidThisCycle.Value; }
		}

		public ValidableProperty2<string> VbtfDividendPaidThisCycle
		{
			get { return _vbtfDividendPaidThisCycle; }
			set
			{
				_vbtfDividendPaidThisCycle = value;
				OnPropertyChanged("VbtfDividendPaidThisCycle");
				RaisePropertyChanged(() => VbtfDividendPaidThisCycle);
			}
		}
		[ValidatableField]
		[ComplexValidation("DatasetIsShareOut")]
		public string IsEndOfCycle
		{
			get { return VbtfIsEndCycleDividend.Value; }
		}

		public ValidableProperty2<string> VbtfIsEndCycleDividend
		{
			get { return _vbtfIsEndCycleDividend; }
			set
			{
				_vbtfIsEndCycleDividend = value;
				OnPropertyChanged("VbtfIsEndCycleDividend");
				RaisePropertyChanged(() => VbtfIsEndCycleDividend);
			}
		}

		/// <summary>
		/// Rota amount calculation
		/// </summary>
		/// <returns></returns>
		public double CalculateRota()
		{
            // The result is (cash + bank + loans outstanding + property now − savings − property −
            // external debts) as a percentage of savings. CycleDataModel must be set because its
            // property field is one of the terms. Example: cash 100, bank 200, loans 300, property
            // now 50, property 100, savings 400, debts 50 gives (650 − 550) / 400 × 100 = 25.
            List<ValidableProperty2<string>> vbtfs = new List<ValidableProperty2<string>>()
            {
                VbtfLoanFundCashInBox,
                VbtfBankBalance,
                VbtfLoansOutstanding,
                VbtfPropertyNow,
                CycleDataModel.VbtfProperty,
                VbtfSavings,
                VbtfExternlebts
            };
            // Non-empty text that float.TryParse rejects counts as zero rather than stopping the
            // calculation.
            Func<ValidableProperty2<string>, float> parse = v =>
            {
                float parsedValue;
                if (float.TryParse(v.Value, out parsedValue))
                {
                    return parsedValue;
                }
                else
                {
                    return 0f;
                }
            };
            
            // If any of the seven values is null or empty, the method returns 0.0 before any
            // parsing, so a partly filled form yields no figure.
            if(vbtfs.Any(a => string.IsNullOrEmpty(a.Value)))
            {
                return 0.0;
            }
            
            // The indexes follow the list order above, so reordering that list changes which
            // figure lands in which term.
            float cih = parse(vbtfs[0]);
            float bb = parse(vbtfs[1]);
            float ol = parse(vbtfs[2]);
            float pn = parse( vbtfs[3]);
            float pr = parse(vbtfs[4]);
            float s = parse(vbtfs[5]);
            float ed = parse(vbtfs[6]);
            // The arithmetic is done in float and widened to double only on return.
            return ((cih + bb + ol + pn) - (s + pr + ed)) / s * 100;
		}
		public CycleDataContent CycleDataModel { get; set; }
		/// <summary>
		///build and return object, using the properties assigned.
		/// </summary>
		/// <param name="parentId"></param>
		/// <returns></returns>
		public override object GetData(int parentId)
		{
			// Writes into the record set by AsssignValues, so the returned object is the one
			// passed in there or created there.
			_cycleGroupData.CycleId = parentId;
			// An IdOnServer of 0 becomes -1; any other id, an existing -1 included, is kept.
			_cycleGroupData.IdOnServer = _cycleGroupData.IdOnServer != 0 ? _cycleGroupData.IdOnServer : -1;
			// A null field is skipped and leaves the record's earlier value in place. Non-null
			// text is parsed, and the parse throws if the text is not valid.
			if (VbtfDataCollectionDate.Value != null)
			{
				// DateTime.Parse reads the date text using the current culture.
				_cycleGroupData.CollectionDate = DateTime.Parse(VbtfDataCollectionDate.Value);
			}
			if (VbtfRegisteredMember.Value != null)
			{
				// Counts have their formatting removed first and are then parsed as whole numbers.
				// Int32.Parse throws on text that is not an integer or is out of Int32 range.
				_cycleGroupData.RegisteredMembers = Int32.Parse(GetUnformattedDecimalString(VbtfRegisteredMember.Value));
			}
			if (VbtfRegisteredWomen.Value != null)
			{
				_cycleGroupData.RegisteredWomen = Int32.Parse(GetUnformattedDecimalString(VbtfRegisteredWomen.Value));
			}
			if (VbtfMembrsAttendance.Value != null)
			{
				_cycleGroupData.AttendingMembers = Int32.Parse(GetUnformattedDecimalString(VbtfMembrsAttendance.Value));
			}
			if (VbtfDropout.Value != null)
			{
				_cycleGroupData.CycleDropouts = Int32.Parse(GetUnformattedDecimalString(VbtfDropout.Value));
			}
			if (VbtfSavings.Value != null)
			{
				// Money amounts go through GetAmountFromString instead of Int32.Parse.
				_cycleGroupData.SavingsAmount = GetAmountFromString(VbtfSavings.Value);
			}
			if (VbtfLoansOutstanding.Value != null)
			{
				_cycleGroupData.LoansAmount = GetAmountFromString(VbtfLoansOutstanding.Value);
			}
			if (VbtfNoOfLoansOutstanding.Value != null)
			{
				_cycleGroupData.LoansCount = Int32.Parse(GetUnformattedDecimalString(VbtfNoOfLoansOutstanding.Value));
			}
			if (VbtfBankBalance.Value != null)
			{
					_cycleGroupData.BankBalance = GetAmountFromString(VbtfBankBalance.Value);
			}
			if (VbtfLoanFundCashInBox.Value != null)
			{
					_cycleGroupData.Cash = GetAmountFromString(VbtfLoanFundCashInBox.Value);
			}
			if (VbtfSocialFundBalance.Value != null)
			{
					_cycleGroupData.SocialFundBalance = GetAmountFromString(VbtfSocialFundBalance.Value);
			}
			if (VbtfDividendPaidThisCycle.Value != null)
			{
					_cycleGroupData.Dividend = GetAmountFromString(VbtfDividendPaidThisCycle.Value);
			}
			if (VbtfPropertyNow.Value != null)
			{
					_cycleGroupData.PropertyNow = GetAmountFromString(VbtfPropertyNow.Value);
			}
			if (VbtfExternlebts.Value != null)
			{
					_cycleGroupData.ExternalDebts = GetAmountFromString(VbtfExternlebts.Value);
			}
			if (VbtfWriteOff.Value != null)
			{
					_cycleGroupData.WriteOffs = GetAmountFromString(VbtfWriteOff.Value);
			}
			
			// Only the exact text "Yes" marks a share-out; "No", null or any other text stores
			// false.
			_cycleGroupData.IsShareOut = VbtfIsEndCycleDividend.Value == "Yes";
			// Set on every call, whether or not any field was written.
			_cycleGroupData.UtcConvertionsDone = true;
			return _cycleGroupData;
		}

		/// <summary>
		/// AsssignValues sets this to New when it receives null and to Edit after it loads a
		/// record.
		/// </summary>
		private ViewModelNavType Mode { get; set; }

		public override string ModelName
		{
			get { return _modelName; }
			set
			{
				_modelName = value;
				RaisePropertyChanged(() => ModelName);
			}
		}
		/// <summary>
		/// Given null, it switches to new mode and returns a fresh CycleGroupData, leaving the
		/// fields as they are. Otherwise it casts the object, which throws for any other type, and
		/// copies each stored value into its field.
		/// </summary>
		public override object AsssignValues(object obj)
		{
			
			if (obj == null)
			{
				Mode = ViewModelNavType.New;
				return _cycleGroupData= new CycleGroupData();
			}
			_cycleGroupData = (CycleGroupData)obj;
			// The collection date is shown through GetShortDateWithoutTime rather than the full
			// DateTime text.
			VbtfDataCollectionDate.Value = GetShortDateWithoutTime(_cycleGroupData.CollectionDate);
			VbtfRegisteredMember.Value = _cycleGroupData.RegisteredMembers.ToString();
			// Each number is first written with a plain ToString and then passed to FormatValue
			// with the current UI culture.
			FormatValue(VbtfRegisteredMember, CultureInfo.CurrentUICulture);
			VbtfRegisteredWomen.Value = _cycleGroupData.RegisteredWomen.ToString();
			FormatValue(VbtfRegisteredWomen, CultureInfo.CurrentUICulture);
			VbtfMembrsAttendance.Value = _cycleGroupData.AttendingMembers.ToString();
			FormatValue(VbtfMembrsAttendance, CultureInfo.CurrentUICulture);
			VbtfDropout.Value = _cycleGroupData.CycleDropouts.ToString();
			FormatValue(VbtfDropout, CultureInfo.CurrentUICulture);
			VbtfSavings.Value = _cycleGroupData.SavingsAmount.ToString();
			FormatValue(VbtfSavings, CultureInfo.CurrentUICulture);
			VbtfLoansOutstanding.Value = _cycleGroupData.LoansAmount.ToString();
			FormatValue(VbtfLoansOutstanding, CultureInfo.CurrentUICulture);
			VbtfNoOfLoansOutstanding.Value = _cycleGroupData.LoansCount.ToString();
			FormatValue(VbtfNoOfLoansOutstanding, CultureInfo.CurrentUICulture);
			VbtfLoanFundCashInBox.Value = _cycleGroupData.Cash.ToString();
			FormatValue(VbtfLoanFundCashInBox, CultureInfo.CurrentUICulture);
			VbtfBankBalance.Value = _cycleGroupData.BankBalance.ToString();
			FormatValue(VbtfBankBalance, CultureInfo.CurrentUICulture);
			VbtfSocialFundBalance.Value = _cycleGroupData.SocialFundBalance.ToString();
			FormatValue(VbtfSocialFundBalance, CultureInfo.CurrentUICulture);
			VbtfDividendPaidThisCycle.Value = _cycleGroupData.Dividend.ToString();
			FormatValue(VbtfDividendPaidThisCycle, CultureInfo.CurrentUICulture);
			VbtfPropertyNow.Value = _cycleGroupData.PropertyNow.ToString();
			FormatValue(VbtfPropertyNow, CultureInfo.CurrentUICulture);
			VbtfExternlebts.Value = _cycleGroupData.ExternalDebts.ToString();
			FormatValue(VbtfExternlebts, CultureInfo.CurrentUICulture);
			VbtfWriteOff.Value = _cycleGroupData.WriteOffs.ToString();
			FormatValue(VbtfWriteOff, CultureInfo.CurrentUICulture);


			// The boolean becomes "Yes" or "No", the same text GetData reads back when it builds
			// the record.
			VbtfIsEndCycleDividend.Value = _cycleGroupData.IsShareOut ? "Yes" : "No";
			// Edit mode is set only after _cycleGroupData is assigned, so DatasetCollectionDates
			// can exclude this record by its IdOnServer.
			Mode = ViewModelNavType.Edit;

			return _cycleGroupData; 
		
		}

	}




}
