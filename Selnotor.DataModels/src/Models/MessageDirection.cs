/*
 * Direction of an amendment message; ControllerToUser is the zero default.
 */
namespace Selnotor.DataModels.Models
{
    public enum MessageDirection
    {
        ControllerToUser = 0,
        UserToController = 1
    }
}
