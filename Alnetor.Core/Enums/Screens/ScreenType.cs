/*
 * uint screen types 0 to 4; Network and Pn both equal Ndf, so the value 2 has three names.
 */
namespace Alnetor.Core.Enums.Screens
{
    public enum ScreenType : uint
    {
        None = 0,
        Mdf = 1,
        Ndf = 2,
        Sdf = 3,
        Udf = 4,
        Network = Ndf,
        Pn = Ndf
    }
}
