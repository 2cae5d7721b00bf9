/*
 * Exposes an item's rectangle in the definition and in the produced instance.
 */
using System.Windows;

namespace Synetors.Reports.Engine
{
    internal interface IDisplaceable
    {
        Rect DefinitionRect { get; }

        Rect InstanceRect { get; }
    }
}
