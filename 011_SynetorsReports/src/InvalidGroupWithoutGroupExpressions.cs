/*
 * Reports a report group that has no group expressions. It keeps the group name and the report
 * item's name as data members, so the message can be rebuilt from stored data.
 */
namespace Synetors.Reports
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error message describing a group on the report which has no group expressions.<br/>
    /// </summary>
    [DataContract]
    public class InvalidGroupWithoutGroupExpressions : LocalizableEngineError
    {
        #region Construct

        /// <summary>
        /// GroupName must not be null. A null reportItem is accepted and gives an empty ItemName.
        /// </summary>
        internal InvalidGroupWithoutGroupExpressions(string groupName, ReportItem reportItem, ErrorSeverity errorSeverity)
            : base(reportItem, errorSeverity)
        {
            DataContract.NotNull(groupName, "groupName");
            this.GroupName = groupName;
            this.ItemName = reportItem == null ? string.Empty : reportItem.Name;
        }

        /// <summary>
        /// Same checks as the constructor above, but it also passes the caught exception on to the
        /// base error.
        /// </summary>
        internal InvalidGroupWithoutGroupExpressions(string groupName, System.Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity)
            : base(exception, reportItem, errorSeverity)
        {
            DataContract.NotNull(groupName, "groupName");
            this.GroupName = groupName;
            this.ItemName = reportItem == null ? string.Empty : reportItem.Name;
        }

        #endregion Construct

        #region Properties
        #region Public

        [DataMember(Name = "GroupName")]
        public string GroupName
        {
            get;
            set;
        }

        [DataMember(Name = "ItemName")]
        public string ItemName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a string containing the error message.<br/>
        /// </summary>
        public override string Message
        {
            // The SR template receives the item name first and the group name second.
            get { return SR.InvalidGroupWithoutGroupExpressions(this.ItemName, this.GroupName); }
        }

        #endregion Public
        #endregion Properties
    }
}
