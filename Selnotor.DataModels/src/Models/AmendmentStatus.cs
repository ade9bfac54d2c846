/*
 * Amendment states with explicit, gapped values; Creating is the zero default.
 */
namespace Selnotor.DataModels.Models
{
    public enum AmendmentStatus
    {
        Creating = 0,
        Open = 1,

        Accepted = 5,
        Rejected = 10,

        Closed = 50
    }
}
