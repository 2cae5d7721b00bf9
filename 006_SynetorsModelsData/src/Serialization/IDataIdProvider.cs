using Synetors.Shared;

namespace Synetors.Models.Data.Serialization
{
    /// <summary>
    /// Defines an ID provider.
    /// </summary>
    public class IDataIdProvider
    {
    }
}
