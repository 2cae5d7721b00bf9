/*
 * Gives generated record types a ToString that lists every public instance property as name and
 * quoted value inside braces, e.g. {Id: "7", Price: "2.5"}.
 */
using System.Reflection;
using System.Text;

namespace Synetors.Reports.Engine.Data
{
    public abstract class DynamicClassBase
    {
        public override string ToString()
        {
            PropertyInfo[] propertyInfos = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            for( int i = 0; i < propertyInfos.Length; ++i )
            {
                if( i > 0 )
                    sb.Append(", ");
                sb.Append(propertyInfos[i].Name);
                sb.Append( ": \"");
                // GetValue runs the property getter; a null value appends nothing, which leaves an
                // empty pair of quotes.
                sb.Append( propertyInfos[i].GetValue( this, null ) );
                sb.Append("\"");
            }
            sb.Append("}");

            return sb.ToString();
        }
    }
}
