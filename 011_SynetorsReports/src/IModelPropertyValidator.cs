/*
 * Checks a proposed property value in the context of a report, giving a result and an error
 * message.
 */
namespace Synetors.Reports
{
    internal interface IModelPropertyValidator
    {
        bool Validate( string propertyName, object value, Report report, out string errorMessage );
    }
}
