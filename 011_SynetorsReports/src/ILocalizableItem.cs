/*
 * Settable language and calendar type for a report item.
 */
namespace Synetors.Reports
{
    internal interface ILocalizableItem
    {
        Language Language
        {
            get;
            set;
        }

        CalendarType Calendar
        {
            get;
            set;
        }
    }
}
