/*
 * Holds analytics names as string constants: screen names, then click, selection, entry, success,
 * failure, change, error-box and sync events, then timing names and result tags. Because these are
 * const fields, their values are compiled into any code that uses them, so changing a value means
 * rebuilding that code.
 */
namespace Alnetor.Core.Constants
{
    public class AnalyticsStrings
    {
        //SCREENS

        public const string LoginScreen = "screen_login";
        public const string PerformanceReportScreen = "screen_performance_report";
        public const string GroupListScreen = "screen_group_list";
        public const string AddGroupScreen = "screen_add_group";
        public const string EditGroupScreen = "screen_edit_group";
        public const string AddDatasetScreen = "screen_add_dataset";
        public const string HomeScreen = "screen_home_screen";
        public const string AddDatasetFromHomeScreen = "screen_add_dataset_from_home";


        //Click
        public const string ClickRefreshMis = "click_refresh_mis_button";

        //Selection
        public const string SelectMis = "select_mis";

        //ENTER

        public const string EnterUsername = "enter_username";
        public const string EnterPassword = "enter_password";

        //Succeess

        public const string LoginSuccess = "login_success";

        //Failed
        public const string LoginFailed = "login_failed";

        //Change
        public const string ChangeFOOnline = "change_fo_online";
        public const string ChangeFOOffline = "change_fo_offline";

        //Click
        public const string ClickViewDataset = "click_view_dataset";
        public const string ClickAddDatasetOnViewDataset = "click_add_dataset_in_view_dataset";
        public const string ClickDeleteDataset = "click_delete_dataset";
        public const string ClickEditDataset = "click_edit_dataset";

        //Search
        public const string GroupClickWithSearch = "group_click_with_search";

        //Save Group
        public const string SaveGroupSuccess = "save_group_success";
        public const string SaveGroupFailed = "save_group_failed";

        //Error/Warning
        public const string MininizeErrorWarningBox = "minimize_error_and_warning_box";
        /// <summary>
        /// The value is spelled "maximise", while the name uses Maximize and the value above uses
        /// "minimize", so any code that matches raw text must use this exact spelling.
        /// </summary>
        public const string MaximizeErrorWarningBox = "maximise_error_and_warning_box";

        //Sync

        public const string SyncButtonClicked = "synchronize_button_clicked";

        //TIMINGS
        public const string LoginTimingTag = "login";
        /// <summary>
        /// Timing names differ from the event names above: the login timing is "login", while the
        /// login events are "login_success" and "login_failed".
        /// </summary>
        public const string InitialDataDownload = "initial_data_download";
        public const string ChangeFO = "change_fo";
        public const string AddGroup = "add_group";
        public const string GPS = "get_gps";
        public const string Sync = "synchronize";

        //TAGS
        public const string SuccessFulLoginParameter = "successful_login";
        public const string FailedLoginParameter = "failed_login";


        public const string SuccessfulDataDownload = "successful_download";
        public const string FailedDataDownload = "failed_download";


        /// <summary>
        /// Several result tags share the same text: "successful" and "failed" appear for change FO,
        /// add group and GPS, so a tag alone cannot show which operation it belongs to.
        /// </summary>
        public const string SuccessChangeFo = "successful";
        public const string FailedChangeFo = "failed";

        public const string AddGroupSuccess = "successful";
        public const string AddGroupFailed = "failed";

        public const string SuccessfulyGetGps = "successful";
        public const string FailedToGetGps = "failed";
        public const string SkippedGps = "skipped";

        /// <summary>
        /// Sync success uses "success", not the "successful" used by the other groups.
        /// </summary>
        public const string SyncSuccess = "success";
        public const string SyncFailed = "failed";
    }
}
