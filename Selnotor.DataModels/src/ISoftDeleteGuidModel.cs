/*
 * A Guid model with a settable Deleted flag.
 */
namespace Selnotor.DataModels
{
    public interface ISoftDeleteGuidModel : IGuidModel
    {
        bool Deleted { get; set; }
    }
}
