using System;
using System.Globalization;
using System.Linq;

namespace Synetors.Reports
{
    /// <summary>
    /// Represents Reports version
    /// </summary>
    internal class ReportVersion : IComparable
    {
        /// <summary>
        /// Current version of model
        /// </summary>
        public static ReportVersion CurrentVersion
        {
            get
            {
                // Builds a new instance on each call, because Major and Minor are settable and a
                // shared instance could be altered by callers.
                return new ReportVersion(1, 0);
            }
        }

        /// <summary>
        /// Gets or sets major revision number
        /// </summary>
        public int Major { get; set; }

        /// <summary>
        /// Gets or sets minor revision number
        /// </summary>
        public int Minor { get; set; }

        /// <summary>
        /// Parses version from string in format "2.1.2"
        /// </summary>
        /// <param name="version">Version string</param>
        /// <returns>Parsed version</returns>
        public static ReportVersion Parse(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            // Only the first two dot-separated parts are read: "2.1.2" yields 2.1, while "2"
            // throws FormatException.
            string[] versionParts = version.Split('.');
            if (versionParts.Length < 2)
            {
                throw new FormatException(SR.ReportVersionInvalidFormatErrorMsg(version));
            }

            // Parts are parsed with the current culture; a non-numeric part throws FormatException
            // and a value beyond int range throws OverflowException.
            int major = int.Parse(versionParts[0], CultureInfo.CurrentCulture);
            int minor = int.Parse(versionParts[1], CultureInfo.CurrentCulture);

            return new ReportVersion {Major = major, Minor = minor,};
        }

        /// <summary>
        /// Compares two objects
        /// </summary>
        /// <param name="version1">Left object</param>
        /// <param name="version2">Right object</param>
        /// <returns>Equal or not</returns>
        public static bool operator ==(ReportVersion version1, ReportVersion version2)
        {
            // Casting to object makes this a reference test, so the check does not re-enter this
            // operator.
            if ((object)version1 == null)
            {
                return (object)version2 == null;
            }
            return version1.Equals(version2);
        }

        /// <summary>
        /// Compares two objects for difference
        /// </summary>
        /// <param name="version1">Left object</param>
        /// <param name="version2">Right object</param>
        /// <returns>Equal or not</returns>
        public static bool operator !=(ReportVersion version1, ReportVersion version2)
        {
            return !(version1 == version2);
        }

        /// <summary>
        /// Compares two objects for lesser
        /// </summary>
        /// <param name="version1">Left object</param>
        /// <param name="version2">Right object</param>
        /// <returns>Less or not</returns>
        public static bool operator <(ReportVersion version1, ReportVersion version2)
        {
            // This comparison goes through the overloaded ==, which handles null; a null operand
            // throws instead of sorting first.
            if (version1 == null)
            {
                throw new ArgumentNullException("version1");
            }

            if (version2 == null)
            {
                throw new ArgumentNullException("version2");
            }

            return version1.CompareTo(version2) < 0;
        }

        /// <summary>
        /// Compares two objects for greater
        /// </summary>
        /// <param name="version1">Left object</param>
        /// <param name="version2">Right object</param>
        /// <returns>Greater or not</returns>
        public static bool operator >(ReportVersion version1, ReportVersion version2)
        {
            if (version1 == null)
            {
                throw new ArgumentNullException("version1");
            }

            if (version2 == null)
            {
                throw new ArgumentNullException("version2");
            }

            return version1.CompareTo(version2) > 0;
        }

        /// <summary>
        /// Default .ctor
        /// </summary>
        public ReportVersion()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportVersion"/> class.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        public ReportVersion(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        /// <summary>
        /// Converts version to string
        /// </summary>
        public override string ToString()
        {
            // Produces text that Parse reads back to an equal version, e.g. Major 1, Minor 0 gives
            // "1.0".
            return this.Major + "." + this.Minor;
        }

        /// <summary>
        /// Tests objects for equality
        /// </summary>
        /// <param name="obj">Another item to test on equality</param>
        /// <returns>Equal or not</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact type, so a derived instance never equals a ReportVersion and
            // equality stays symmetric.
            if (obj.GetType() != typeof(ReportVersion))
            {
                return false;
            }

            return Equals((ReportVersion)obj);
        }

        /// <summary>
        /// Tests this for equality
        /// </summary>
        /// <param name="other">Instance to check equality</param>
        /// <returns>Equal or not</returns>
        public bool Equals(ReportVersion other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.Major == this.Major && other.Minor == this.Minor;
        }

        /// <summary>
        /// Returns object hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets a large Major wrap instead of throwing; e.g. 1.2 hashes to (1 *
                // 397) ^ 2 = 399.
                return (this.Major * 397) ^ this.Minor;
            }
        }

        /// <summary>
        /// Performs comparison with other object
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Comparison result</returns>
        public int CompareTo(object obj)
        {
            var other = obj as ReportVersion;
            // Null or any non-ReportVersion object throws ArgumentException.
            if (other == null)
            {
                throw new ArgumentException(SR.ReportVersionInvalidArgumentErrorMsg);
            }

            int result;
            // Major decides the order and Minor only breaks ties, so 1.10 sorts after 1.9 and 2.0
            // after 1.10.
            result = this.Major.CompareTo(other.Major);
            if (result != 0)
            {
                return result;
            }

            result = this.Minor.CompareTo(other.Minor);
            return result;
        }
    }
}
