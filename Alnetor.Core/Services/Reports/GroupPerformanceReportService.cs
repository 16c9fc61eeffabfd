/*
 * Builds the rows of a group performance report from a savings group, its latest cycle and that
 * cycle's latest collected group data. GetReport first loads all three, then derives membership,
 * savings, loan and fund ratios with a guard against each zero divisor. It then emits formatted
 * rows through the ReportRow extension methods: header rows for the group, then the metric rows,
 * then a profit section that lists the terms of the profit sum. When no group data exists, only
 * the name and number rows are returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;

namespace Alnetor.Core.Services.Reports
{
    public class GroupPerformanceReportService : IGroupPerformanceReportService
    {
        internal ISavingsGroupService GroupService { get; set; }
        internal ICyclesService CycleService { get; set; }

        /// <summary>
        /// Resolves both services from the Ioc container.
        /// </summary>
        public GroupPerformanceReportService()
        {
            GroupService = Ioc.Resolve<ISavingsGroupService>();
            CycleService = Ioc.Resolve<ICyclesService>();
        }

        /// <summary>
        /// Lets code in the same assembly supply the services directly instead of resolving them.
        /// </summary>
        internal GroupPerformanceReportService(ISavingsGroupService sgs, ICyclesService cs)
        {
            this.GroupService = sgs;
            this.CycleService = cs;
        }

        /// <summary>
        /// Returns an empty list when the group is not found, even though the cycle lookups have
        /// already run by then.
        /// </summary>
        public async Task<List <ReportRow>> GetReport(int groupId)
        {
            var reportRows = new List<ReportRow>();

            // get the group
            SavingsGroup group = await this.GroupService.GetGroupById(groupId, DatabaseQueryFlags.NotDeleted);

            // get the latest cycle
            var latestCycle = await this.CycleService.GetLatestCycle(groupId);

            // get the latest group data
            ICycleGroupData latestGroupData = latestCycle != null ? await this.CycleService.GetLatestGroupData(latestCycle.IdOnServer) : null;

            // create the item
            if (group == null)
                return reportRows;

            // Metrics that are left null show as blank cells, because the nullable AddRow
            // overloads turn null into an empty string.
            int registeredMemberNow = 0,
                registeredMembersStartCycle = 0;
            int? registeredWomenPerc = null,
                attendanceRate = null,
                averageAnnalizedSavingsPerMember = null,
                loansOutstandingPerc = null;
            decimal? membershipGrowthRate = null;
            // These three start at zero rather than null. When their divisor is zero, the report
            // shows 0.0% or 0% instead of a blank.
            decimal? writeoffRate = 0,
                returnOnSavings = 0;
            int? fundUtilizationrate = 0;
            decimal? loansOutstanding = null,
                loanFundCashBox = null,
                bankBalance = null,
                propertyNow = null,
                valueOfSavingsCycle = null,
                propertyStartCycle = null,
                externalDebt = null;

            // do we need the latest data
            if (latestCycle != null && latestGroupData != null)
            {
                // The counts are copied into decimals so the ratios below use decimal division.
                // With ints, 12 women out of 20 members would give 0 instead of 0.6.
                decimal attendingMembers = latestGroupData.AttendingMembers,
                    registeredMembers = latestGroupData.RegisteredMembers,
                    membersAtStart = latestCycle.MembersAtStart,
                    registeredWomen = latestGroupData.RegisteredWomen;

                // first calculate the main values
                registeredMemberNow = latestGroupData.RegisteredMembers;
                registeredMembersStartCycle = latestCycle.MembersAtStart;

                // Guards every ratio over registered members against division by zero. With no
                // members, these metrics stay null and print blank.
                if (registeredMembers != decimal.Zero)
                {
                    registeredWomenPerc = (registeredWomen / registeredMembers).FracToIntegerPerc();
                    attendanceRate = (attendingMembers / registeredMembers).FracToIntegerPerc();

                    // calculate the average annualized savings per member
                    var dateStartWithCollectedDate = latestGroupData.CollectionDate - latestCycle.DateSavingsStarted;
                    // The cast drops partial days. If collection falls on or before the savings
                    // start date, the count is not positive and the average stays null.
                    var numberOfDaysSinceSavingsStarted = (int)dateStartWithCollectedDate.TotalDays;
                    if (numberOfDaysSinceSavingsStarted > 0)
                    {
                        // Only the savings above the seed capital are scaled to a year, then the
                        // seed is added back and the total is split per member. Example: savings
                        // 1200, seed 200, 73 days and 10 members give (1000 × 365 / 73 + 200) / 10
                        // = 520 before rounding.
                        var annualizedSavingsAmount = ((latestGroupData.SavingsAmount - latestCycle.SeedCapitalAtStart) 
                            * (new decimal(365) / numberOfDaysSinceSavingsStarted) + latestCycle.SeedCapitalAtStart) / registeredMembers;
                        averageAnnalizedSavingsPerMember = annualizedSavingsAmount.ToRoundedInt();
                    }

                    // Divides the number of loans, not the loan amount, by registered members.
                    loansOutstandingPerc = ((decimal)latestGroupData.LoansCount / registeredMembers).FracToIntegerPerc();
                }

                // membership growth
                if (membersAtStart != decimal.Zero)
                {
                    // Example: 25 members now against 20 at the start passes 0.25 to
                    // FracToDecimalPerc with one decimal place.
                    membershipGrowthRate = ((registeredMembers - membersAtStart) / membersAtStart).FracToDecimalPerc(1); ;
                }

                // funds
                var loanFund = latestGroupData.Cash + latestGroupData.BankBalance + latestGroupData.LoansAmount + latestGroupData.PropertyNow;

                // Example: cash 100, bank 200, loans 600 and property 100 make a fund of 1000, so
                // utilization passes (600 + 100) / 1000 = 0.7.
                if(loanFund != decimal.Zero)
                {
                    writeoffRate = (latestGroupData.WriteOffs / loanFund).FracToDecimalPerc(1);
                    fundUtilizationrate = ((latestGroupData.LoansAmount + latestGroupData.PropertyNow) / loanFund).FracToIntegerPerc();
                }

                if(latestGroupData.SavingsAmount != decimal.Zero)
                {
                    // The numerator is the same as the profit row built below, divided here by
                    // savings. Example: assets of 1000, savings of 800, property at start of 50
                    // and no debts give 150 / 800 = 0.1875.
                    returnOnSavings = ((latestGroupData.Cash + latestGroupData.BankBalance + latestGroupData.PropertyNow 
                        + latestGroupData.LoansAmount - latestGroupData.SavingsAmount - latestCycle.PropertyAtStart - latestGroupData.ExternalDebts)
                        / latestGroupData.SavingsAmount).FracToDecimalPerc(1);
                }

                // return data
                loansOutstanding = latestGroupData.LoansAmount;
                loanFundCashBox = latestGroupData.Cash;
                bankBalance = latestGroupData.BankBalance;
                propertyNow = latestGroupData.PropertyNow;
                valueOfSavingsCycle = latestGroupData.SavingsAmount;
                // Property at the start is the only amount taken from the cycle rather than from
                // the group data.
                propertyStartCycle = latestCycle.PropertyAtStart;
                externalDebt = latestGroupData.ExternalDebts;
            }
            else
            {
                registeredMemberNow = group.MembersAtFormation;
            }

            // start filling the result          
            reportRows.AddRow(AppResources.GprGroupNameLabel, group.GroupName, ReportLabelType.Header, ReportValueType.Text);
            reportRows.AddRow(AppResources.GprGroupNumberLabel, group.GroupNo, ReportLabelType.Header, ReportValueType.Text);

            // only add these when there is a dataset
            if (latestGroupData != null)
            {
                // Group data is only loaded when a latest cycle was found, so every value computed
                // in the branch above is available from here on.
                reportRows.AddRow(AppResources.GprGroupDateOfFirstTraining, group.DateFirstTrained.ToDisplayDateFormat(), ReportLabelType.Header, ReportValueType.Text);
                reportRows.AddRow(AppResources.GprDateOfDataCollection, latestGroupData.CollectionDate.ToDisplayDateFormat(), ReportLabelType.Header, ReportValueType.Text);

                // the values
                reportRows.AddRow(AppResources.GprRegisteredMemberNow, registeredMemberNow, ReportLabelType.Normal, ReportValueType.Integer);
                reportRows.AddRow(AppResources.GprWomen, registeredWomenPerc, ReportLabelType.Normal, ReportValueType.PercentageInteger);
                reportRows.AddRow(AppResources.GprRegisteredMembersStartCycle, registeredMembersStartCycle, ReportLabelType.Normal, ReportValueType.Integer);
                // Decimal percentage rows keep the scale of their value when formatted, while
                // integer percentage rows print whole numbers.
                reportRows.AddRow(AppResources.GprMembershipGrowthRate, membershipGrowthRate, ReportLabelType.Normal, ReportValueType.PercentageDecimal);
                reportRows.AddRow(AppResources.GprAttendanceRate, attendanceRate, ReportLabelType.Normal, ReportValueType.PercentageInteger);
                reportRows.AddRow(AppResources.GprAverageAnnualizedSavingsPerMember, averageAnnalizedSavingsPerMember, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprLoansOutstandingPerc, loansOutstandingPerc, ReportLabelType.Normal, ReportValueType.PercentageInteger);
                reportRows.AddRow(AppResources.GprWriteoffRate, writeoffRate, ReportLabelType.Normal, ReportValueType.PercentageDecimal);
                reportRows.AddRow(AppResources.GprReturnOnSavings, returnOnSavings, ReportLabelType.Normal, ReportValueType.PercentageDecimal);
                reportRows.AddRow(AppResources.GprFundUtilizationRate, fundUtilizationrate, ReportLabelType.Normal, ReportValueType.PercentageInteger);

                // the variables for profit calculations
                reportRows.AddRow(AppResources.GprProfitCalculation, string.Empty, ReportLabelType.SectionHeader, ReportValueType.Text);

                reportRows.AddRow(AppResources.GprSumOf, string.Empty, ReportLabelType.Header, ReportValueType.Text);
                reportRows.AddRow(AppResources.GprLoansOutstanding, loansOutstanding, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprLoanFundCashBox, loanFundCashBox, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprBankBalance, bankBalance, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprPropertyNow, propertyNow, ReportLabelType.Normal, ReportValueType.Money);

                reportRows.AddRow(AppResources.GprMinusSumOf, string.Empty, ReportLabelType.Header, ReportValueType.Text);
                reportRows.AddRow(AppResources.GprValueOfSavingsCycle, valueOfSavingsCycle, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprPropertyStartCycle, propertyStartCycle, ReportLabelType.Normal, ReportValueType.Money);
                reportRows.AddRow(AppResources.GprExternalDebt, externalDebt, ReportLabelType.Normal, ReportValueType.Money);

                // Nullable arithmetic would give null if any term were null, but inside this block
                // every term was set from the cycle and the group data.
                decimal? profit = loanFundCashBox + bankBalance + propertyNow + loansOutstanding - valueOfSavingsCycle - propertyStartCycle - externalDebt;

                reportRows.AddRow(AppResources.GprEqualsProfitLoss, profit, ReportLabelType.Header, ReportValueType.Money);
            }

            return reportRows;
        }
    }
}
