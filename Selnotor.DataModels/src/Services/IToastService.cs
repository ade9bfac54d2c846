/*
 * Declares a toast message call whose longDuration flag defaults to false.
 */
namespace Selnotor.DataModels.Services
{
    public interface IToastService
    {
        void Message(string text, bool longDuration = false);
    }
}
