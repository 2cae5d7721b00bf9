/*
 * Holds one untyped value in a settable Data property.
 */
namespace Synetors.Reports.Engine.Data
{
    internal class BasicTypeWrapper
    {
        public object Data
        {
            get;
            set;
        }
    }
}
