/*
 * Applies report bindings to an item: each binding's source text is parsed once and cached on the
 * binding, then evaluated. The result is written into the member reached by walking the binding's
 * dot-separated target path with reflection. When the value's runtime type differs from the member
 * type, it is converted, sometimes through a format string taken from the related report item. A
 * null result, or one that fails to parse, resets the member to a default. Member lookups are
 * cached per type and name, and the culture resolver's current item is set for one ResolveBindings
 * call and cleared at its end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Synetors.Models.Data;
using Synetors.Reports.Expressions;
using Synetors.Reports.Instance;
using Color = Synetors.Reports.Color;

namespace Synetors.Reports.Engine
{
    internal sealed class BindingManager : IBindingManager
    {
        /// <summary>
        /// Besides evaluating, its context supplies the culture used by Convert and the culture
        /// resolver used during binding.
        /// </summary>
        private readonly IExpressionEvaluator _evaluator;
        /// <summary>
        /// Per-type map from member name to the first MemberInfo found; names with no member are
        /// stored as null.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, MemberInfo>> _memberInfoCache;

        public BindingManager(IExpressionEvaluator evaluator)
        {
            _evaluator = evaluator;
            _memberInfoCache = new Dictionary<Type, Dictionary<string, MemberInfo>>();
        }

        /// <summary>
        /// Builds its own evaluator over the given context instead of receiving one.
        /// </summary>
        public BindingManager(IEvaluationContext evaluationContext)
        {
            _evaluator = new ExpressionEvaluator(evaluationContext);
            _memberInfoCache = new Dictionary<Type, Dictionary<string, MemberInfo>>();
        }

        public bool ResolveBindings(IBindable item)
        {
            return this.ResolveBindings(item, false);
        }

        /// <summary>
        /// Returns true if any processed binding has an expression that requires post-processing.
        /// When onlyPostProcessingBindings is true, only those bindings are evaluated and assigned,
        /// so a later pass can re-apply just them.
        /// </summary>
        public bool ResolveBindings(IBindable item, bool onlyPostProcessingBindings)
        {
            DataContract.NotNull(item, "item");
            var bindings = item.Bindings;

            bool bPostProcessingRequired = false;
            // Expressions evaluated below can see the item through the resolver; an item that is
            // not localizable sets it to null.
            this._evaluator.EvaluationContext.Globals.CultureResolver.CurrentItem = item as ILocalizableItem;
            foreach (Binding binding in bindings)
            {
                ParseResult parseResult = ParseSourceExpression(binding);
                // In the post-processing pass, bindings whose parse produced no expression are
                // skipped as well.
                if (onlyPostProcessingBindings && (parseResult.Expression == null || !parseResult.Expression.RequiresPostProcessing))
                    continue;
                bPostProcessingRequired = bPostProcessingRequired || (parseResult.Expression != null && parseResult.Expression.RequiresPostProcessing);
                // A parse with errors or no expression evaluates to null, which later resets the
                // target member to its default.
                object value = EvaluateExpression(parseResult);

                // A target such as "Style.Border.Color" becomes ["Style", "Border", "Color"]; the
                // empty segment from ".." is dropped.
                string[] members = ParseMembers(binding);
                Type type = item.GetType();

                MemberInfo memberInfo = null;
                // The walk starts at the item; each segment except the last replaces target with
                // that member's value, while type follows the declared member type.
                object target = item;
                for (int i = 0; i < members.Length; i++)
                {
                    string member = members[i];
                    // A segment containing brackets, such as "Items[key]", is split into the member
                    // name and its index arguments.
                    string[] split = member.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    // For "Items[key]" the split gives ["Items", "key"], so the index arguments
                    // are passed as strings.
                    bool isIndexer = (split.Length > 1);

                    member = isIndexer ? split[0] : member;

                    // memberInfo is looked up for each segment on the type found by walking the
                    // path.
                    memberInfo = null;
                    if (memberInfo == null)
                    {
                        memberInfo = this.GetMemberInfo(type, member);
                        // An unknown segment ends the walk for this binding without an error, and
                        // nothing is assigned.
                        if (memberInfo == null)
                            break;
                    }   
                    if (memberInfo.MemberType == MemberTypes.Field)
                    {
                        FieldInfo fieldInfo = (FieldInfo)memberInfo;
                        type = fieldInfo.FieldType;
                        if (i < members.Length - 1)
                            target = fieldInfo.GetValue(target);
                        else
                        {
                            // Conversion runs only when the runtime type differs, so an int bound
                            // to an int field is stored unchanged. GetFormat, which can record a
                            // binding value, is reached only on this path.
                            if (value != null && value.GetType() != type)
                                value = Convert(type, value, GetFormat(item, binding, fieldInfo.Name, value));

                            // Convert returns null when parsing fails, so a bad value also falls
                            // back to the default.
                            if (value == null)
                            {
                                SetDefaultValue(target, fieldInfo);
                            }
                            else
                            {
                                fieldInfo.SetValue(target, type.Name.Equals("String") ? value.ToString() : value);
                            }
                        }
                    }
                    else if (memberInfo.MemberType == MemberTypes.Property)
                    {
                        PropertyInfo propertyInfo = (PropertyInfo)memberInfo;
                        type = propertyInfo.PropertyType;
                        // Unlike the field branch, a property segment passes its bracket arguments
                        // as the index array when reading and writing.
                        if (i < members.Length - 1)
                            target = propertyInfo.GetValue(target, isIndexer ? split.Skip(1).Cast<object>().ToArray() : null);
                        else
                        {
                            if (value != null && value.GetType() != type)
                                value = Convert(type, value, GetFormat(item, binding, propertyInfo.Name, value));

                            if (value == null)
                            {
                                SetDefaultValue(target, propertyInfo);
                            }
                            else
                            {
                                propertyInfo.SetValue(
                                    target,
                                    value,
                                    isIndexer ? split.Skip(1).Cast<object>().ToArray() : null);
                            }
                        }
                    }
                }
            }
            // Clears the resolver so evaluations made outside this call do not see the item.
            this._evaluator.EvaluationContext.Globals.CultureResolver.CurrentItem = null;
            return bPostProcessingRequired;
        }

        /// <summary>
        /// Returns the format string named by a FormatPropertyAttribute on the related report
        /// item's property with the bound member's name. Returns an empty string when the item is
        /// not an instance ReportItem or no such attribute exists. When a format is found, a
        /// BindingValue for the binding target is also appended to the item's binding values.
        /// </summary>
        private static string GetFormat(IBindable item, Binding binding, string property,object processedValue)
        {
            string formatString = string.Empty;

            Instance.ReportItem instanceReportItem = item as Instance.ReportItem;
            if (instanceReportItem != null)
            {
                // get the format property name
                ReportItem relatedReportItem = instanceReportItem.RelatedReportItem;
                PropertyInfo pi = relatedReportItem.GetType().GetProperty(property);
                var formatAttributes = pi == null ? null : 
                    pi.GetCustomAttributes(true).Where(a => a.GetType() == typeof(FormatPropertyAttribute)).FirstOrDefault();

                FormatPropertyAttribute formatPropertyAttribute = formatAttributes as FormatPropertyAttribute;
                if (formatPropertyAttribute != null)
                {
                    PropertyInfo formatPropertyInfo = relatedReportItem.GetType().GetProperty(formatPropertyAttribute.FormatPropertyName);
                    formatString = formatPropertyInfo.GetValue(relatedReportItem, null) as string;

                    // The type name and the value are stored only when the value's full type name,
                    // such as "System.Double", is in the basic type list; otherwise Type is empty
                    // and Value is null.
                    string type = processedValue != null ? processedValue.GetType().FullName : null;
                    string typeStr = processedValue != null && type != null && 
                        BasicTypes.Instance.BasicTypeNames.Contains(type) ? type : string.Empty;

                    // when real time localizing we have to store information about the format property, the property type and property being bound
                    ReportItemProperties.GetBindingValues(instanceReportItem, true).Add(new BindingValue
                    {
                        Name = binding.Target,
                        Type = typeStr,
                        Value = string.IsNullOrEmpty(typeStr) ? null : processedValue
                    });
                }
            }

            return formatString;
        }

        /// <summary>
        /// DataObject targets with a matching data property get its declared default; other
        /// value-type fields get their zero value, for example 0 for int, and reference fields get
        /// null.
        /// </summary>
        private static void SetDefaultValue(object target, FieldInfo fieldInfo)
        {
            if (TrySetDragonDefaultValue(target, fieldInfo.Name))
                return;

            object value = null;
            if (fieldInfo.FieldType.IsValueType)
                value = Activator.CreateInstance(fieldInfo.FieldType);

            fieldInfo.SetValue(target, value);
        }

        /// <summary>
        /// Returns true only when the target is a DataObject whose data type has a property with
        /// this name; that property's DefaultValue is then applied.
        /// </summary>
        private static bool TrySetDragonDefaultValue(object target, string memberName)
        {
            DataObject dataObject = target as DataObject;
            if (dataObject != null)
            {
                DataProperty dataProperty = dataObject.GetDataType().GetProperty(memberName, true, false);
                if (dataProperty != null)
                {
                    dataProperty.SetValue(dataObject, dataProperty.DefaultValue);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same DataObject check as the field overload, then the property is written through
        /// reflection with no index arguments.
        /// </summary>
        private static void SetDefaultValue(object target, PropertyInfo propertyInfo)
        {
            if (TrySetDragonDefaultValue(target, propertyInfo.Name))
                return;

            object value = null;
            if (propertyInfo.PropertyType.GetType().IsValueType)
                value = Activator.CreateInstance(propertyInfo.PropertyType.GetType());

            propertyInfo.SetValue(target, value, null);
        }

        private static string[] ParseMembers(Binding binding)
        {
            return binding.Target.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Enums are parsed case-insensitively from the value's text, and String, Boolean, Color,
        /// Measure and Thickness are matched by simple type name. Any other type gets the value
        /// back unchanged. ArgumentException or FormatException from parsing yields null.
        /// </summary>
        private object Convert(Type type, object value, string formatString)
        {
            CultureInfo culture;

            try
            {
                culture = this._evaluator.EvaluationContext.Globals.Culture;
                
                if (type.IsEnum)
                    return Enum.Parse(type, value.ToString(), true);

                switch (type.Name)
                {
                    case "String":

                        if (!string.IsNullOrEmpty(formatString))
                        {
                            try
                            {
                                // With format "N2", value 3.14159 and an en-US culture, "{0:N2}"
                                // gives "3.14"; a format the value rejects yields an empty string.
                                return string.Format(culture, "{0:" + formatString + "}", value);
                            }
                            catch (FormatException)
                            {
                                return string.Empty;
                            }
                        }
                        else if (value is DateTime)
                        {
                            // Without a format, dates use the context culture's date format.
                            return ((DateTime)value).ToString(culture.DateTimeFormat);
                        }

                        return System.Convert.ToString(value, culture);
                    case "Boolean":
                        // Accepts "True" or "false" in any case; other text throws FormatException
                        // and ends as null.
                        return Boolean.Parse(value.ToString());
                    case "Color":
                        return new Color(value.ToString());
                    case "Measure":
                        return new Measure(value.ToString());
                    case "Thickness":
                        return new Thickness(value.ToString());
                    default:
                        return value;
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// The result is stored on the binding, so its source is parsed once and reused on later
        /// passes, including the post-processing pass.
        /// </summary>
        private ParseResult ParseSourceExpression(Binding binding)
        {
            ParseResult parseResult = Binding.GetExpression(binding) as ParseResult;


                if (parseResult == null)
                {
                    var parser = new ExpressionParser(this._evaluator.EvaluationContext);

                    parseResult = parser.ParseExpression(binding.Source, false);

                    Binding.SetExpression(binding, parseResult);
                }

            return parseResult;
        }

        private object EvaluateExpression(ParseResult parseResult)
        {
            // Evaluates only when parsing reported no errors and produced an expression; otherwise
            // returns null.
            if (!parseResult.Errors.Any() && parseResult.Expression != null)
            {
                var result = _evaluator.Evaluate(parseResult.Expression);
                return result.Value;
            }

            return null;
        }

        /// <summary>
        /// A name with no member is cached as null, so repeated lookups skip reflection and still
        /// return null. Of several same-named members, only the first returned by GetMember is
        /// kept.
        /// </summary>
        private MemberInfo GetMemberInfo(Type type, string member)
        {
            Dictionary<string, MemberInfo> members;
            MemberInfo memberInfo;
            bool found = _memberInfoCache.TryGetValue(type, out members);
            if (found)
            {
                bool foundMember = members.TryGetValue(member, out memberInfo);
                if (foundMember)
                    return memberInfo;

                memberInfo = type.GetMember(member).FirstOrDefault();
                members.Add(member, memberInfo);
            }
            else
            {
                memberInfo = type.GetMember(member).FirstOrDefault();
                members = new Dictionary<string, MemberInfo>{ { member, memberInfo }};
                _memberInfoCache.Add(type, members);
            }

            return memberInfo;
        }
    }
}
