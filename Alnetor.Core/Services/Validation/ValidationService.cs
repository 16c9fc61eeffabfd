/*
 * Builds the rule sets a form validator consumes for three forms: cycle data, savings group and
 * dataset. Each set pairs per-field rules with cross-field complex rules. Per-field rules carry a
 * required flag, min and max, each with a message and level; complex rules are boolean expression
 * strings. Most limits are fixed, but some come from the data passed in, such as dates from the
 * savings group or cycle and member counts from the dataset. Complex rules are added only when
 * every input they need parses, with the numbers written into the expression text in the en-US
 * culture. Rules for configured screen fields come from a helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.ViewModels.DatasetManipulation.Contents;
using Alnetor.Core.Services.Validation.Exceptions;
using Alnetor.Core.Extensions;
using TalbeZo.Forms.Rules;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using System.Globalization;

namespace Alnetor.Core.Services.Validation
{
	public class ValidationService : IValidationService
	{
		/// <summary>
		/// One helper per service instance; GetScreenFieldRule passes every screen field through
		/// it.
		/// </summary>
		private ScreenFieldsValidationHelper ScreenFieldsValidationHelper { get; set; } = new ScreenFieldsValidationHelper ();
        /// <summary>
        /// Fixed culture for writing numbers into complex rule expressions, so a double such as
        /// 12.5 always appears with a period whatever the device culture. Under a comma-decimal
        /// culture the same value would be formatted as 12,5.
        /// </summary>
        private IFormatProvider culture = new CultureInfo ("en-US");


		/// <summary>
		/// Returns whatever the helper builds for the field; no caching or extra checks happen
		/// here.
		/// </summary>
		public FormFieldRules GetScreenFieldRule(IScreenField field)
        {
			return this.ScreenFieldsValidationHelper.GetFieldRules (field);
		}

		/// <summary>
		/// Builds fresh cycle-data rules on each call. The savings start date must lie between the
		/// group's DateFirstTrained and today, both read when the method runs. A rule set kept past
		/// midnight still holds the earlier day as its upper bound. savingsGroup is dereferenced
		/// while the list is built, so it must not be null.
		/// </summary>
		public FormValidationRules GetCycleDataValidationRules(CycleDataContent cycleData, ISavingsGroup savingsGroup)
		{
            FormValidationRules formValidationRules = new FormValidationRules()
            {
                FormName = "Cycle Data"
			};

			var fieldValidationRules = new List<FormFieldRules> ()
			{
				new FormFieldRules()
				{
					// nameof yields only the member name, "CycleNumber", so the field name follows
					// any rename of the property.
					FieldName = nameof(cycleData.CycleNumber),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.CycleNoRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.CycleNoMin, Value = "1"
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.DateSavingsStarted),
					Type = FormFieldType.Date,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.DateSavingsStartedRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = string.Format(AppResources.DateSavingsStartedMin, savingsGroup.DateFirstTrained.ToString("d")),
						Value = savingsGroup.DateFirstTrained.ToDFDateFormat(),
						Level = ValidationLevel.Error
					},
					Max = new RuleInfo<string>()
					{
						ErrorMessage = string.Format(AppResources.DateSavingsStartedMax, DateTime.Today.ToString("d")),
						Value = DateTime.Today.ToDFDateFormat(),
						Level = ValidationLevel.Error
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.GroupStatus),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.GroupStatusRequired, Value = true
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.MonitoredBy),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.MonitoredByRequired, Value = true
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.MembersAtStart),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.MembersAtStartRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.MembersAtStartMin, Value = "1"
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.SeedCapitalAtStart),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.SeedCapitalAtStartRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.SeedCapitalAtStartMin, Value = "0"
					}
				},
				new FormFieldRules()
				{
					FieldName = nameof(cycleData.PropertyAtStart),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
                        ErrorMessage = AppResources.PropertyAtStartRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.PropertyAtStartMin, Value = "0"
					}
				}
			};

			formValidationRules.FieldRules = fieldValidationRules;
			return formValidationRules;
		}

        /// <summary>
        /// The getter rebuilds the savings-group rules on every access. Each caller gets its own
        /// instance, and the today bound for DateFirstTrained is taken at read time.
        /// </summary>
        public FormValidationRules SavingGroup
        {
            get
            {
                FormValidationRules formValidationRules = new FormValidationRules()
                {
                    FormName = "SavingsGroup"
                };

				var fieldValidationRules = new List<FormFieldRules>()
				{
					new FormFieldRules()
					{
						// These field names are literal strings rather than nameof, so renaming
						// the matching properties won't update them and the compiler won't report
						// it.
						FieldName = "ValidableGroupName",
						Type = FormFieldType.Text,
						Required = new RuleInfo<bool>()
						{
                            ErrorMessage = AppResources.GroupNameRequired, Value = true
						}
					},
					new FormFieldRules()
					{
						FieldName = "ValidableSelectedTrainer",
						Type = FormFieldType.Number,
						Required = new RuleInfo<bool>()
						{
                            ErrorMessage = AppResources.GroupTrainedByRequired, Value = true
						},
						Min = new RuleInfo<string>()
						{
							ErrorMessage = AppResources.GroupTrainedByMin, Value = "1"
						}
					},
					new FormFieldRules()
					{
						FieldName = "ValidableDateFirstTrained",
						Type = FormFieldType.Date,
						Required = new RuleInfo<bool>()
						{
							Value = true, ErrorMessage = AppResources.DateFirstTrainedRequired
						},
						Max = new RuleInfo<string>()
						{
							ErrorMessage = AppResources.DateFirstTrainedMax, Value = DateTime.Today.ToDFDateFormat(), Level = ValidationLevel.Error
						}
					},
					new FormFieldRules()
					{
						FieldName = "ValidableMemberAtCreation",
						Type = FormFieldType.Number,
						Required = new RuleInfo<bool>()
						{
							Value = true, ErrorMessage = AppResources.MemberAtCreationRequired, Level = ValidationLevel.Error
						},
						Min = new RuleInfo<string>()
						{
							Value = "0", ErrorMessage = AppResources.MemberAtCreationMin, Level = ValidationLevel.Error
						}
					}
				};

				formValidationRules.FieldRules = fieldValidationRules;
                return formValidationRules;
            }
        }

		/// <summary>
		/// Builds the dataset rules from the dataset as entered and the cycle it belongs to. Field
		/// rules mostly set Required and non-negative minimums. Cross-field checks go into
		/// ComplexRules only for the values that parse at call time, so partly filled data yields
		/// fewer complex rules.
		/// </summary>
		public FormValidationRules GetDataSetValidationRules(DatasetDataContent dataSetDataContent, CycleDataContent cycleData, ISavingsGroup savingsGroup)
		{
			FormValidationRules formValidationRules = new FormValidationRules()
			{
				FormName = "Dataset"
			};

			var fieldValidationRules = new List<FormFieldRules>()
			{
				new FormFieldRules()
				{
					// DateOfDataCollection starts with Required and a Max of today only. Its Min
					// is attached below when the cycle has a start date.
					FieldName = nameof(dataSetDataContent.DateOfDataCollection),
					Type = FormFieldType.Date,
					Required = new RuleInfo<bool>()
					{
						ErrorMessage = AppResources.DateOfDataCollectionRequired, Value = true, Level = ValidationLevel.Error
					},
					Max = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.DateOfDataCollectionFuture, Level = ValidationLevel.Error, Value = DateTime.Today.ToDFDateFormat()
					}
				}
			};

			// Without a cycle start date no lower bound is set, so any past date passes the field
			// rules. DateTime.Parse throws a FormatException when the non-empty string isn't a
			// readable date.
			if (string.IsNullOrEmpty(cycleData.DateSavingsStarted) == false)
			{
				// First always finds the DateOfDataCollection rule because it is the only entry in
				// the list at this point. The Min is set on that existing object, not added as a
				// new rule.
				fieldValidationRules.First(field => field.FieldName == nameof(dataSetDataContent.DateOfDataCollection))
					.Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.DateOfDataCollectionMin,
						Value = DateTime.Parse(cycleData.DateSavingsStarted).ToDFDateFormat(),
						Level = ValidationLevel.Error
					};
			}

			// Members needs at least one; its Min reuses the MembersAtStartMin message from the
			// cycle rules.
			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.Members),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.MembersRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.MembersAtStartMin, Value = "1"
                    }
				});

			// The Max for Women, and for Attendance below, is the Members text exactly as entered,
			// not a parsed number.
			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.Women),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.WomenRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.WomenMin, Value = "0"
                    },
                    Max = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.WomenMax, Value = dataSetDataContent.Members
					}
				});

			fieldValidationRules.Add(new FormFieldRules()
			{
				FieldName = nameof(dataSetDataContent.Attendance),
				Type = FormFieldType.Number,
				Required = new RuleInfo<bool>
				{
					ErrorMessage = AppResources.AttendanceRequired, Value = true
				},
				Min = new RuleInfo<string>()
				{
					ErrorMessage = AppResources.AttendanceMin, Value = "1"
				},
				Max = new RuleInfo<string>()
				{
					ErrorMessage = AppResources.AttendanceMax, Value = dataSetDataContent.Members
                }
            });

			// Dropouts default to a minimum of 0 with the plain message. When both member counts
			// parse, the minimum becomes the net loss of members instead. Example: 20 at start and
			// 15 now give netChange 5, so at least 5 dropouts are expected; 15 at start and 20 now
			// give -5.
			string dropoutsMessage = AppResources.DropoutsMin;
			string dropoutValue = "0";
			int numMembersAtStart;
			int numMembersNow;
			if (int.TryParse (cycleData.MembersAtStart, out numMembersAtStart) && int.TryParse (dataSetDataContent.Members, out numMembersNow)) {
				int netChange = numMembersAtStart - numMembersNow;
				dropoutsMessage = AppResources.NetReductionMin;
				dropoutValue = netChange.ToString ();
			}
			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.Dropouts),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.DropoutsRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
					{
						ErrorMessage = dropoutsMessage,
						Value = dropoutValue
					}
				});

			fieldValidationRules.Add(new FormFieldRules()
				{
					FieldName = nameof(dataSetDataContent.Savings),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
						ErrorMessage = AppResources.SavingsRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.SavingsMin, Value = "0"
					}
				});

			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.ValueOfLoansOutstanding),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.ValueOfLoansOutstandingRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.ValueOfLoansOutstandingMin, Value = "0"
                    }
				});

			// When Members doesn't parse, TryParse leaves the count at 0, so the Max below becomes
			// "0". Example: Members "12" warns once more than 12 loans are outstanding.
			int numMembersAtDateOfCollection;
			int.TryParse (dataSetDataContent.Members, out numMembersAtDateOfCollection);
            fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.NoOfLoansOutstanding),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.NoOfLoansOutstandingRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.NoOfLoansOutstandingMin, Value = "0"
                    },
                    Max = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.NoOfLoansOutstandingMax, Value = numMembersAtDateOfCollection.ToString(), Level = ValidationLevel.Warning
                    }
				});

			fieldValidationRules.Add(new FormFieldRules()
				{
					FieldName = nameof(dataSetDataContent.WriteOffs),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
						ErrorMessage = AppResources.WriteOffsRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.WriteOffsMin, Value = "0"
					}
				});

			double loanFund;
			double bankBalance;
			double valueOfLoansOutstanding;
			double propertyNow;
			double socialBalance;
			double savings;
            // All six amounts must parse before any of the write-off, Ros or Rota rules are built.
            // If even one is blank or non-numeric, none of those complex rules is added.
            if (Double.TryParse (dataSetDataContent.LoanFund, out loanFund) && Double.TryParse (dataSetDataContent.BankBalance, out bankBalance)
                && Double.TryParse (dataSetDataContent.ValueOfLoansOutstanding, out valueOfLoansOutstanding) && Double.TryParse (dataSetDataContent.PropertyNow, out propertyNow)
                && Double.TryParse (dataSetDataContent.SocialBalance, out socialBalance) && Double.TryParse (dataSetDataContent.Savings, out savings)) {
				// This total includes the social balance and is the asset bound for write-offs.
				double totalAsset = loanFund + bankBalance + valueOfLoansOutstanding + propertyNow + socialBalance;
				double writeOffs;
				if (Double.TryParse (dataSetDataContent.WriteOffs, out writeOffs)) {
                    // Example: writeOffs 20, savings 400 and totalAsset 600 give "(20 <= 400) &&
                    // (20 <= 600)". The numbers are fixed into the text when the rules are built
                    // and are not read again from the fields.
                    var writeoffGroupComplexRuleValue = string.Format(culture, "({0} <= {1}) && ({2} <= {3})", writeOffs, savings, writeOffs, totalAsset);
                    formValidationRules.ComplexRules.Add (new ComplexRules ()
					{
                        ErrorMessage = AppResources.WriteOffsExceedSavingsOrAssets,
                        GroupFieldName = nameof(dataSetDataContent.WriteOffs),
                        Value = writeoffGroupComplexRuleValue,
						Level = ValidationLevel.Warning
					});
				}

				double allAssetExceptProfitMoney;
				double cycleDataPropertyAtStart;
				double dataSetDataContentExternalDebts;
				double totalAssetLessDebt;
				// This sum leaves out the social balance and forms the asset side of the money
				// difference below.
				allAssetExceptProfitMoney = loanFund + bankBalance + valueOfLoansOutstanding + propertyNow;
				// PropertyAtStart and ExternalDebts must also parse, otherwise neither percentage
				// rule is added.
				if (Double.TryParse(cycleData.PropertyAtStart, out cycleDataPropertyAtStart)
					&& Double.TryParse (dataSetDataContent.ExternalDebts, out dataSetDataContentExternalDebts)) {
					// The other side adds savings, the property held at cycle start and external
					// debts, and rosTotalInMoney is assets minus that. Example: assets
					// 100+50+300+50 = 500 and 400+20+30 = 450 give 50.
					totalAssetLessDebt = savings + cycleDataPropertyAtStart + dataSetDataContentExternalDebts;
					double rosTotalInMoney = allAssetExceptProfitMoney - totalAssetLessDebt;
					double rosInPercentage = 0;
					// Skipping zero savings avoids a double division by zero, which would write
					// Infinity or NaN into the expression. Example: 50 / 400 * 100 = 12.5, written
					// as "12.5 >=-5 && 12.5<=70".
					if (savings != 0) {
						rosInPercentage = rosTotalInMoney / savings * 100;
						var rosInPercentageComplexRuleValue = string.Format(culture, "{0} >=-5 && {0}<=70", rosInPercentage);
						formValidationRules.ComplexRules.Add (new ComplexRules ()
						{
							ErrorMessage = AppResources.RosOutsideTypicalRanges, GroupFieldName = "Ros",
							Value = rosInPercentageComplexRuleValue,
							Level = ValidationLevel.Warning
						});

					}

					// The zero check uses the sum without the social balance, and the divisor is
					// then replaced by the sum that includes it. Example: with a social balance of
					// 100, 50 / 600 * 100 ≈ 8.33, inside the -5 to 70 band.
					if (allAssetExceptProfitMoney != 0) {
						allAssetExceptProfitMoney = loanFund + bankBalance + valueOfLoansOutstanding + propertyNow + socialBalance;
						double rotaInPecentage = rosTotalInMoney / allAssetExceptProfitMoney * 100;
						var rotaInPecentageComplexRuleValue = string.Format(culture, "{0} >=-5 && {0}<=70", rotaInPecentage);
						formValidationRules.ComplexRules.Add (new ComplexRules ()
						{
							ErrorMessage = AppResources.RotaOutsideTypicalRanges, GroupFieldName = "Rota",
							Value = rotaInPecentageComplexRuleValue,
							Level = ValidationLevel.Warning
						});
					}
				}
			}

			// The remaining amount fields get their own Required and non-negative Min rules
			// whether or not the complex rules above were built.
			fieldValidationRules.Add(new FormFieldRules()
				{
					FieldName = nameof(dataSetDataContent.LoanFund),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
						ErrorMessage = AppResources.LoanFundRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.LoanFundMin, Value = "0"
					}
				});

			fieldValidationRules.Add(new FormFieldRules()
				{
					FieldName = nameof(dataSetDataContent.BankBalance),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
						ErrorMessage = AppResources.BankBalanceRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.BankBalanceMin, Value = "0"
					}
				});

			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.SocialBalance),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.SocialBalanceRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.SocialBalanceMin, Value = "0"
                    }
				});

			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.PropertyNow),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.PropertyNowRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.PropertyNowMin, Value = "0"
                    }
				});

			fieldValidationRules.Add(new FormFieldRules()
                {
                    FieldName = nameof(dataSetDataContent.ExternalDebts),
                    Type = FormFieldType.Number,
                    Required = new RuleInfo<bool>
                    {
                        ErrorMessage = AppResources.ExternalDebtsRequired, Value = true
                    },
                    Min = new RuleInfo<string>()
                    {
						ErrorMessage = AppResources.ExternalDebtsMin, Value = "0"
                    }
				});

			fieldValidationRules.Add(new FormFieldRules()
				{
					FieldName = nameof(dataSetDataContent.Dividends),
					Type = FormFieldType.Number,
					Required = new RuleInfo<bool>
					{
						ErrorMessage = AppResources.DividendsRequired, Value = true
					},
					Min = new RuleInfo<string>()
					{
						ErrorMessage = AppResources.DividendsMin, Value = "0"
					}
				});

			// IsEndOfCycle is a required checkbox; the shareout rule further down reads the same
			// value as text.
			fieldValidationRules.Add(new FormFieldRules()
            {
					FieldName = nameof(dataSetDataContent.IsEndOfCycle),
					Type = FormFieldType.CheckBox,
                    Required = new RuleInfo<bool>
                    {
						ErrorMessage = AppResources.IsEndOfCycleRequired, Value = true
                    }
				});

			//No. of loans outstanding can‟t be greater than 0 when value of loans outstanding equals 0. 
            double valueOfLoansOutstandingValue;
            int noOfLoansOutstandingValue;
            // Both values must parse for the loan-integrity rule. valueOfLoansOutstandingValue is
            // always assigned by the first call, holding 0 if parsing failed, and the shareout
            // rule reuses it.
            if(Double.TryParse(dataSetDataContent.ValueOfLoansOutstanding, out valueOfLoansOutstandingValue) && Int32.TryParse(dataSetDataContent.NoOfLoansOutstanding, out noOfLoansOutstandingValue))
            {
                var noOfLoansOutstandingErrorMessage =AppResources.NoOfLoansOutstandingZeroMessage;
                // The message points at whichever side looks wrong: a positive count with a zero
                // or negative value picks the value message, and every other case keeps the count
                // message.
                if (noOfLoansOutstandingValue > 0 && valueOfLoansOutstandingValue <=0)
                {
                    noOfLoansOutstandingErrorMessage = AppResources.ValueOfLoansOutstandingZeroMessage;
                }
                // The expression holds when both values are positive or both are zero. Example:
                // value 0 and count 2 give "(0 > 0 && 2 > 0) || (2 > 0 && 0 > 0) || (0 == 0 && 2
                // == 0)", which is false at Error level.
                var complexRuleValue = string.Format(culture, "({0} > 0 && {1} > 0) || ({1} > 0 && {0} > 0) || ({0} == 0 && {1} == 0)", valueOfLoansOutstandingValue, noOfLoansOutstandingValue);
                formValidationRules.ComplexRules.Add(new ComplexRules()
                {
                    ErrorMessage= noOfLoansOutstandingErrorMessage,
                    GroupFieldName = "LoanIntegrity",
                    Value = complexRuleValue,
                    Level = ValidationLevel.Error
                });
            }

            //A shareout (dataset.isendofcycle = true) should have no loans outstanding
            bool isShareout;
            // Built only when IsEndOfCycle parses as a boolean, "true" or "false" in any letter
            // case.
            if(Boolean.TryParse(dataSetDataContent.IsEndOfCycle, out isShareout))
            {
                // bool.ToString gives "True" or "False", so it is lower-cased for the expression.
                // Example: 150 outstanding on a shareout gives "!((150 > 0) && true)", which is
                // false and warns.
                var shareOutVsLoansOutstandingComplexRuleValue = string.Format(culture, "!(({0} > {1}) && {2})", valueOfLoansOutstandingValue, 0, isShareout.ToString().ToLower());
                // The message is filled with the outstanding value parsed above, or 0 if that text
                // didn't parse.
                var shareOutVsLoansOutstandingComplexRuleErrorMessage = string.Format(AppResources.IsShareoutVsLoansOutstanding, valueOfLoansOutstandingValue);
                    formValidationRules.ComplexRules.Add(new ComplexRules()
                {
                    ErrorMessage = shareOutVsLoansOutstandingComplexRuleErrorMessage,
                    GroupFieldName = "DatasetIsShareOut",
                    Value = shareOutVsLoansOutstandingComplexRuleValue,
                    Level = ValidationLevel.Warning
                });
            }

            //if collectionDate > 3months, raise warning
            DateTime dataSetDataContentCollectionDate;
            // The age check runs only when the collection date parses. A future date gives a
            // negative day count and passes here, leaving future dates to the field's Max.
            if(DateTime.TryParse(dataSetDataContent.DateOfDataCollection, out dataSetDataContentCollectionDate))
            {
                var timeDifference = DateTime.Now - dataSetDataContentCollectionDate; //3 months
                // Days counts whole days, truncated, so 91 days and 23 hours count as 91. Example:
                // a date 100 days back gives "100 < 92", which is false and warns.
                var timeDifferenceInDays = timeDifference.Days;
                var imporobableDateCollectionComplexRuleValue = string.Format(culture, "{0} < 92", timeDifferenceInDays);
                formValidationRules.ComplexRules.Add(new ComplexRules()
                {
                    ErrorMessage = AppResources.ImprobableCollectionDateMessage,
                    GroupFieldName = "ImprobableCollectionDate",
                    Value = imporobableDateCollectionComplexRuleValue,
                    Level = ValidationLevel.Warning
                });
            }

			// The field list is attached last, after every complex rule has been added to the same
			// object.
			formValidationRules.FieldRules = fieldValidationRules;
			return formValidationRules;
		}
	}
}
