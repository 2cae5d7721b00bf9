using System;
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A type as the expression language sees it: its properties and the CLR type behind it.
    /// </summary>
    internal interface IType
    {
        string TypeName { get; }

        Type ToType();

        IPropertyInfo GetProperty(string name);

        IEnumerable<IPropertyInfo> GetProperties();
    }
}
