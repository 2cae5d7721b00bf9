/*
 * An element identified by its settable name.
 */
namespace Synetors.Reports
{
    internal interface ILocatableElement
    {
        string Name
        {
            get;
            set;
        }
    }
}
