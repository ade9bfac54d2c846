/*
 * A model whose Id is a string instead of a Guid.
 */
namespace Selnotor.DataModels
{
    public interface IStringModel
    {
        string Id { get; set; }
    }
}
