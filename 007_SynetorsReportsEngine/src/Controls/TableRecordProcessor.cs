/*
 * Declares an empty internal TableRecordProcessor class with no members.
 */
namespace Synetors.Reports.Engine.Controls
{
    internal class TableRecordProcessor
    {
    }
}
