/*
 * Menu actions numbered 1 to 6; the four trailing names are aliases, e.g. StartSurvey and
 * ADD_DATASET both equal AddDataset, 4.
 */
namespace Alnetor.Core.Enums
{
    public enum MenuItem
    {
        DeleteGroup = 1,
        EditStaticData,
        ViewDataset,
        AddDataset,
        ViewPerformanceRport,
        None,
        StartSurvey = AddDataset,
        ADD_DATASET = AddDataset,
        ViewSavingsGroupDataset = ViewDataset,
        ViewPerformanceReport = ViewPerformanceRport
    }
}
