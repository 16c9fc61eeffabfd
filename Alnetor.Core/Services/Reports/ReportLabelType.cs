/*
 * Normal is 0, the default; Category aliases Header and CategorySummary aliases SectionHeader.
 */
namespace Alnetor.Core.Services.Reports
{   
    public enum ReportLabelType
    {
        Normal = 0,
        SectionHeader,
        Header,
        CategoryAverage,
        Category = Header,
        CategorySummary = SectionHeader
    }
}
