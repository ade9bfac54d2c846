using Selnotor.DataModels;

namespace Selnotor.DataCache
{
    /// <summary>
    /// Marks a filter over the items of a repository of <typeparamref name="T"/>.
    /// </summary>
    public interface IFilter<T>
        where T : class, IGuidModel
    {
    }
}
