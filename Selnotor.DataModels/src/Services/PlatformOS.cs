/*
 * Names three operating systems, iOS, Android and Windows, with implicit values 0 to 2.
 */
namespace Selnotor.DataModels.Services
{
    public enum PlatformOS
    {
        iOS,
        Android,
        Windows
    }
}
