/*
 * Tests of the app's dataset work: a collection date already taken by another dataset, a
 * downloaded user-defined answer kept beside standard ones, a date range taken from a screen
 * definition, errors against warnings when saving, deleting one dataset of a cycle, and the group
 * performance report. Several tests take their services from the Mvx container and put a group
 * (number 7), cycles and datasets straight into the database before driving a service or a view
 * model. View models are built with Mvx.IocConstruct, so their constructors get the registered
 * services. Where a command finishes on its own, the test polls the database or a flag until a
 * time limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Reports;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Synchronization.Download;
using Alnetor.Core.Services.Validation;
using Alnetor.Core.Enums;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.DatasetManipulation.Contents;
using Alnetor.Core.ViewModels.SavingsGroups;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using TalbeZo.Forms;
using TalbeZo.Forms.Rules;
using TalbeZo.Forms.Validation;
using Xunit;

namespace Alnetor.Tests.Core
{
    public class DatasetTests : CoreAppTestBase
    {
        [Fact]
        public void A_collection_date_already_used_by_another_dataset_is_caught()
        {
            // The one existing dataset, server id 5, is dated three days back. With values
            // assigned from null, a date one day later passes and that same day fails. Both dates
            // are entered in MM/dd/yyyy form.
            var day = DateTime.Today.AddDays(-3);
            var content = new DatasetDataContent(new CycleDataContent(), new List<ICycleGroupData> { new CycleGroupData { IdOnServer = 5, CollectionDate = day } });
            content.AsssignValues(null);
            var date = content.VbtfDataCollectionDate;
            date.CanValidate = true;

            date.Value = day.AddDays(1).ToString("MM/dd/yyyy");
            Assert.True(date.IsValid);
            date.Value = day.ToString("MM/dd/yyyy");
            Assert.False(date.IsValid);
        }

        [Fact]
        public async Task A_downloaded_dataset_keeps_its_user_defined_answer_beside_its_standard_ones()
        {
            var holder = new GroupsHolder();
            // The user-defined answer has a field id (14) but no server id. The five standard
            // answers below differ from it: they have server ids 1 to 5 and field ids 21 to 25,
            // and all belong to dataset 30.
            holder.Udfs.Add(new StandardDefinedField { FieldId = 14, GroupDataId = 30, Value = "Strong group", ScreenTypeEnum = Alnetor.Core.Enums.Screens.ScreenType.Udf });
            // the standard answers come with the server's ids
            holder.Sdfs.AddRange(Enumerable.Range(1, 5).Select(id => new StandardDefinedField { IdOnServer = id, FieldId = 20 + id, GroupDataId = 30, Value = "1" }));
            await new GroupsDownloadHandler().SaveDownloadResult(holder);

            // The answer is looked up by field id 14. The ?. makes a missing row give null, which
            // fails the Assert instead of throwing.
            Assert.Equal("Strong group", (await Mvx.Resolve<IDatabaseService>().GetSingleAsync<StandardDefinedField>(CriteriaBuilder.New().Add("FieldId", 14)))?.Value);
        }

        [Fact]
        public void A_screen_date_outside_the_range_the_server_gives_is_refused()
        {
            // A date field is turned into form rules; its screen definition allows 2000-01-01 to
            // 2100-12-31 at error level. 2021-01-15 lies inside that range, 1990-01-01 before it
            // and 2101-01-01 after it.
            var rule = new ScreenFieldsValidationHelper().GetFieldRules(new Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField
                { Name = "Last audit", FieldTypeId = "date", ValidationLevel = "error", MinDate = new DateTime(2000, 1, 1), MaxDate = new DateTime(2100, 12, 31) });
            var rules = new FormValidationRules { FieldRules = new List<FormFieldRules> { rule } };
            bool Valid(string date)
            {
                // The field is named after the rule's FieldName so the rule applies to it. The
                // invariant culture reads the ISO dates passed in.
                var field = new FormField { Name = rule.FieldName };
                field.SetValue(date);
                return new ValidatorFactory().Create(System.Globalization.CultureInfo.InvariantCulture).Validate(new List<FormField> { field }, rules);
            }

            Assert.True(Valid("2021-01-15"));
            Assert.False(Valid("1990-01-01"));
            Assert.False(Valid("2101-01-01"));
        }

        [Fact]
        public async Task Errors_refuse_a_dataset_and_warnings_need_accepting()
        {
            // Group number 7 and a GroupStatus dictionary with one entry are stored before the
            // view model is opened for a new dataset of group 7.
            await Mvx.Resolve<ISavingsGroupService>().SaveAsync(new SavingsGroup { GroupName = "Tumaini", GroupNo = 7, IdOnServer = 7 }, true);
            await Mvx.Resolve<IDatabaseService>().SaveAsync(new AppDictionary { IdOnServer = 1, DictionaryType = "GroupStatus", SerializedValue = "[{\"id\":1,\"name\":\"supervised\"}]" });
            var dataset = (DatasetViewModel)Mvx.IocConstruct(typeof(DatasetViewModel));
            dataset.Init(ViewModelNavType.New, 7, 0, 0, NavFromModel.GroupList);
            // With an empty form the save is refused even when AcceptAndSave is passed, so
            // accepting does not get past errors.
            Assert.False(dataset.ValidateAndSaveDataset(AppResources.AcceptAndSave));
            Assert.Contains(ValidationLevel.Error, dataset.ValidationErrors.SelectMany(e => e.Value).Select(e => e.Level));
            // the group has no trainer, so none is picked for "monitored by"
            Assert.Contains(AppResources.MonitoredByRequired, dataset.ValidationErrors.SelectMany(e => e.Value).Select(e => e.ErrorMessage));

            // Every field is now filled with consistent numbers. The cycle starts 200 days ago and
            // data is collected 100 days ago. The 15 women and 20 attending members are within the
            // 25 registered members. Trainer 1 is offered in DatasetTrainerList before it is
            // selected.
            var cycle = dataset.CycleData;
            dataset.DatasetTrainerList = new Dictionary<int, string> { { 1, "Ann" } };
            cycle.SelectedTrainerId = 1;
            cycle.VbtfCycleNumber.Value = "1";
            cycle.VbtfDateStart.Value = DateTime.Today.AddDays(-200).ToString("yyyy-MM-dd");
            cycle.VbtfMembersCount.Value = "20";
            cycle.VbtfSavingsReinvested.Value = "0";
            cycle.VbtfProperty.Value = "0";
            var data = dataset.DatasetDataContent;
            data.VbtfDataCollectionDate.Value = DateTime.Today.AddDays(-100).ToString("yyyy-MM-dd");
            data.VbtfRegisteredMember.Value = "25";
            data.VbtfRegisteredWomen.Value = "15";
            data.VbtfMembrsAttendance.Value = "20";
            data.VbtfNoOfLoansOutstanding.Value = "5";
            data.VbtfLoansOutstanding.Value = "600";
            data.VbtfSavings.Value = "1000";
            data.VbtfLoanFundCashInBox.Value = "300";
            data.VbtfBankBalance.Value = "200";
            data.VbtfPropertyNow.Value = "100";
            foreach (var zero in new[] { data.VbtfDropout, data.VbtfWriteOff, data.VbtfSocialFundBalance, data.VbtfExternlebts, data.VbtfDividendPaidThisCycle })
                zero.Value = "0";
            data.VbtfIsEndCycleDividend.Value = "No";
            // Without the accept argument the filled form is still refused, now with warnings
            // only. SavedDatasets waits one second and must find no dataset saved.
            Assert.False(dataset.ValidateAndSaveDataset());
            Assert.Equal(new[] { ValidationLevel.Warning }, dataset.ValidationErrors.SelectMany(e => e.Value).Select(e => e.Level).Distinct());
            Assert.Empty(await SavedDatasets(TimeSpan.FromSeconds(1)));

            // The same save with AcceptAndSave goes through. Its return value is not asserted,
            // because the dataset is written later and is polled for up to ten seconds.
            dataset.ValidateAndSaveDataset(AppResources.AcceptAndSave);
            Assert.Single(await SavedDatasets(TimeSpan.FromSeconds(10)));
        }

        static async Task<List<CycleGroupData>> SavedDatasets(TimeSpan wait)
        {
            // the save command runs on its own; wait for it, or for as long as a refused save may take
            var until = DateTime.Now + wait;
            List<CycleGroupData> saved;
            // The loop stops at the first read that finds rows, or once the deadline passes. It
            // returns what the last read found, so an empty list means nothing appeared in time.
            while ((saved = await Mvx.Resolve<IDatabaseService>().GetManyAsync<CycleGroupData>(RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying.CriteriaBuilder.New())).Count == 0 && DateTime.Now < until)
                await Task.Delay(50);
            return saved;
        }

        [Fact]
        public async Task Deleting_one_dataset_of_a_cycle_keeps_the_cycle_and_its_other_dataset()
        {
            var db = Mvx.Resolve<IDatabaseService>();
            await Mvx.Resolve<ISavingsGroupService>().SaveAsync(new SavingsGroup { GroupName = "Tumaini", GroupNo = 7, IdOnServer = 7 }, true);
            // Cycle 20 of group 7 holds dataset 30 (March) and dataset 31 (July); only 30 is
            // deleted below.
            await db.SaveAsync(new Cycle { IdOnServer = 20, GroupId = 7, DateSavingsStarted = new DateTime(2024, 1, 1) });
            await db.SaveAsync(new CycleGroupData { IdOnServer = 30, CycleId = 20, CollectionDate = new DateTime(2024, 3, 1) });
            await db.SaveAsync(new CycleGroupData { IdOnServer = 31, CycleId = 20, CollectionDate = new DateTime(2024, 7, 1) });
            var list = (SavingsGroupListingViewModel)Mvx.IocConstruct(typeof(SavingsGroupListingViewModel));
            list.SuppressViewDatasetNavigation = true;
            // The selected row is the group's number as text and then its name. After ViewDataset
            // is chosen, the loop waits up to ten seconds for StartViewDatasetNavigation before
            // Datasets is read.
            list.SelectedGroupListItem = new List<object> { "7", "Tumaini" };
            list.SelectedMenuItem = MenuItem.ViewDataset;
            for (var until = DateTime.Now.AddSeconds(10); !list.StartViewDatasetNavigation && DateTime.Now < until;)
                await Task.Delay(50);

            list.SelectedDataset = list.Datasets.Single(d => d.IdOnServer == 30);
            await list.DeleteDataset();

            // Both reads pass DatabaseQueryFlags.NotDeleted. Cycle 20 is still listed, and only
            // dataset 31 remains.
            Assert.Equal(new[] { 20 }, (await db.GetManyAsync<Cycle>(CriteriaBuilder.New(), DatabaseQueryFlags.NotDeleted)).Select(c => c.IdOnServer));
            Assert.Equal(new[] { 31 }, (await db.GetManyAsync<CycleGroupData>(CriteriaBuilder.New(), DatabaseQueryFlags.NotDeleted)).Select(d => d.IdOnServer));
        }

        [Fact]
        public async Task The_performance_report_reads_the_latest_of_two_datasets()
        {
            var db = Mvx.Resolve<IDatabaseService>();
            await Mvx.Resolve<ISavingsGroupService>().SaveAsync(new SavingsGroup { GroupName = "Tumaini", GroupNo = 7, IdOnServer = 7 }, true);
            await db.SaveAsync(new Cycle { IdOnServer = 20, GroupId = 7, MembersAtStart = 20, PropertyAtStart = 50, DateSavingsStarted = new DateTime(2024, 1, 1) });
            // The March dataset (22 members, savings 400) is older than the July one. Expected
            // values such as 25 registered members therefore show that the report read the July
            // dataset.
            await db.SaveAsync(new CycleGroupData { IdOnServer = 30, CycleId = 20, CollectionDate = new DateTime(2024, 3, 1), RegisteredMembers = 22, SavingsAmount = 400 });
            await db.SaveAsync(new CycleGroupData { IdOnServer = 31, CycleId = 20, CollectionDate = new DateTime(2024, 7, 1), RegisteredMembers = 25,
                RegisteredWomen = 15, AttendingMembers = 20, LoansCount = 5, SavingsAmount = 1000, LoansAmount = 600, Cash = 300, BankBalance = 200,
                PropertyNow = 100, ExternalDebts = 50, WriteOffs = 12 });

            var rows = (await Mvx.Resolve<IGroupPerformanceReportService>().GetReport(7)).ToDictionary(r => r.Label, r => r.Value);
            Assert.Equal("25", rows[AppResources.GprRegisteredMemberNow]);
            // 60% is 15 women out of 25 registered members, and the 80% below is 20 attending out
            // of 25.
            Assert.Equal("60%", rows[AppResources.GprWomen]);
            Assert.Equal("80%", rows[AppResources.GprAttendanceRate]);
            Assert.Equal("80", rows[AppResources.GprAverageAnnualizedSavingsPerMember]);
            Assert.Equal("20%", rows[AppResources.GprLoansOutstandingPerc]);
            Assert.Equal("58%", rows[AppResources.GprFundUtilizationRate]);
            Assert.Equal("100", rows[AppResources.GprEqualsProfitLoss]);
        }
    }
}
