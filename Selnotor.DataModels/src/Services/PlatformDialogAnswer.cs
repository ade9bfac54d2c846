/*
 * Lists dialog answers; Canceled comes first, so it is the default value 0.
 */
namespace Selnotor.DataModels.Services
{
    public enum PlatformDialogAnswer
    {
        Canceled,
        Yes,
        No,
        Ok
    }
}
