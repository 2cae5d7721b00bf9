using Synetors.Shared;
using Synetors.Serialization;

namespace Synetors.Models.Data.Serialization
{
    /// <summary>
    /// Defines an ID provider.
    /// </summary>
    public class IDataIdProvider
    {
    }
}
