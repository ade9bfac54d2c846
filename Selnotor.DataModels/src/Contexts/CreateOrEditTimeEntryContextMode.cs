/*
 * Create or edit mode; Create is zero, the default value.
 */
namespace Selnotor.DataModels.Contexts
{
    public enum CreateOrEditTimeEntryContextMode
    {
        Create = 0,
        Edit = 10
    }
}
