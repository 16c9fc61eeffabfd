/*
 * Operation modes NEW 1, EDIT 2, DELETE 3; zero is unnamed.
 */
namespace Alnetor.Core.Enums.OnBoarding
{
    public enum OpMode
    {
        NEW = 1,
        EDIT,
        DELETE
    }
}
