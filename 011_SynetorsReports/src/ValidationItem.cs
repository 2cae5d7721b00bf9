using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// One finding of a validation, by its severity; ValidationState sums them up.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ValidationItem : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ValidationItem"
   , DataTypeKind.Regular
   , typeof(ValidationItem)
   , typeof(DataObject)
   , null
   , t => new ValidationItem()
   , LoadTypeMembers
   , null);
  public ValidationItem()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(SeverityProperty);
  }
  public static readonly DataProperty SeverityProperty = DataProperty.Create(DataTypeInstance, "Severity", ValidationErrorSeverityDataType.Instance, ValidationErrorSeverity.Valid, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(SeverityProperty, _severity);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   if (ReferenceEquals(prop, SeverityProperty)) return Severity;
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   if (ReferenceEquals(prop, SeverityProperty)) { Severity = ((ValidationErrorSeverity)value); return; }
   base.SetValue(prop, value);
  }

  public ValidationErrorSeverity Severity
  {
   get { return _severity; }
   set
   {
    if (_severity != value)
    {
     DataObjectImpl.SetValue(this, SeverityProperty, value, null, ref _severity);
    }
   }
  }

  private ValidationErrorSeverity _severity;
 } // class ValidationItem

	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal static class ValidationErrorSeverityDataType
	{
		public static readonly DataEnumType Instance;

		static ValidationErrorSeverityDataType()
		{
			Instance = new DataEnumType("Synetors.Reports", "ValidationErrorSeverity", typeof(ValidationErrorSeverity), delegate(DataType t)
				{
					return ValidationErrorSeverity.Valid;
				}, false);

			Instance.Values.Capacity = 3;
			Instance.Values.Add(new DataEnumValue("Valid", (int)ValidationErrorSeverity.Valid));
			Instance.Values.Add(new DataEnumValue("Warning", (int)ValidationErrorSeverity.Warning));
			Instance.Values.Add(new DataEnumValue("Error", (int)ValidationErrorSeverity.Error));
		}
	}

} // namespace Synetors.Reports
