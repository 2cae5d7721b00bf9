/*
 * Contract for dividing report output into fragments. Sections are appended to the current
 * fragment, and subscribers learn of new fragments through an event. It also tracks the page
 * header and footer sections, the current fragment's height and available space against maximum
 * dimensions, and the total count. Fragments can be walked with MoveNext or fetched by position.
 * The manager is disposable, so its owner must release it.
 */
using System;
using Synetors.Reports.Instance;
using System.Windows;

namespace Synetors.Reports.Engine
{
    internal interface IFragmentsManager : IDisposable
    {
        #region events

        event EventHandler<FragmentAvailableEventArgs> FragmentAddedHanlder;

        #endregion // events

        #region properties

        Instance.Section PageHeader
        {
            get;
            set;
        }

        Instance.Section PageFooter
        {
            get;
            set;
        }

        Instance.Fragment CurrentFragment
        {
            get;
        }

        double CurrentFragmentHeight
        {
            get;
        }

        double MaximumFragmentWidth
        {
            get;
        }

        double MaximumFragmentHeight
        {
            get;
        }

        Rectangle CurrentFragmentAvailableSpace
        {
            get;
        }

        int TotalFragments
        {
            get;
        }

        #endregion // properties

        #region methods

        /// <summary>
        /// The bool argument is passed along with the section, so one call can both add the section
        /// and set the fragment's closing.
        /// </summary>
        void AddToCurrentFragment( Instance.Section section, bool closeFragment );

        void Reset( );

        void Finished();

        void Finish();

        bool MoveNext();

        Instance.Fragment GetFragment( int position );

        #endregion // methods

    }
}
