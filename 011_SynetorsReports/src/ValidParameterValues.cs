/*
 * Decides whether two ValidParameterValues hold the same data. Unchanged returns false for null or
 * an object of another type. It then requires both to have, or both to lack, a
 * DataSourceReference. It compares the ParameterValues collections with
 * ValidParameterValueComparer, which checks an ordinal Label plus Value. When a reference is
 * present it also requires MyEquals on the two references.
 */
using System;
using Synetors.Models.Data;
using Synetors.Models.Data.Bindings;
using Synetors.Models.Data.Bindings.Evaluation;
using Synetors.Models.Data.Serialization;
using System.Linq;

namespace Synetors.Reports
{
    /// <summary>
    /// Represents a data-bound parameter values
    /// </summary>
    internal partial class ValidParameterValues : DataObject
    {
        //Helper method whether or not the 2 parameter values have the same ValidParameterValues
        internal bool Unchanged(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ValidParameterValues pv = obj as ValidParameterValues;
            if (pv == null)
            {
                return false;
            }

            //Since this is... guaranteed... this isn't null
            if (this.DataSourceReference != null && pv.DataSourceReference == null)
            {
                return false;
            }
            if (this.DataSourceReference == null && pv.DataSourceReference != null)
            {
                return false;
            }

            //Compare
            bool res;
            // The comparison is element by element, so the same values in a different order count
            // as changed.
            res = this.ParameterValues.SequenceEqual(pv.ParameterValues, new ValidParameterValueComparer());
            if (this.DataSourceReference != null)
            {
                res &= this.DataSourceReference.MyEquals(pv.DataSourceReference);
            }
            else if (pv.DataSourceReference != null)
            {
                res &= pv.DataSourceReference.MyEquals(this.DataSourceReference);
            }

            return res;
        }
    }
}
