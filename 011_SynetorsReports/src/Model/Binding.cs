using System;
using System.CodeDom.Compiler;
using Synetors.Reports.Expressions;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Fills the Target property of an item from the Source expression when the report runs.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Binding : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Binding"
   , DataTypeKind.Regular
   , typeof(Binding)
   , typeof(DataObject)
   , null
   , t => new Binding()
   , LoadTypeMembers
   , null);
  public Binding()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(SourceProperty);
   collection.Add(TargetProperty);
   collection.Add(ModeProperty);
  }
  public static readonly DataProperty SourceProperty = DataProperty.Create(DataTypeInstance, "Source", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty TargetProperty = DataProperty.Create(DataTypeInstance, "Target", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ModeProperty = DataProperty.Create(DataTypeInstance, "Mode", BindingModeDataType.Instance, default(BindingMode), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(SourceProperty, _source);
   writer.WriteString(TargetProperty, _target);
   writer.WriteEnum(ModeProperty, (int)_mode, false);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, ModeProperty)) return Mode;
    break;
   case 6:
    if (ReferenceEquals(prop, SourceProperty)) return Source;
    if (ReferenceEquals(prop, TargetProperty)) return Target;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, ModeProperty)) { Mode = ((BindingMode)value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, SourceProperty)) { Source = ((string)value); return; }
    if (ReferenceEquals(prop, TargetProperty)) { Target = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string Source
  {
   get { return _source; }
   set
   {
    if (_source != value)
    {
     DataObjectImpl.SetValue(this, SourceProperty, value, null, ref _source);
    }
   }
  }

  public string Target
  {
   get { return _target; }
   set
   {
    if (_target != value)
    {
     DataObjectImpl.SetValue(this, TargetProperty, value, null, ref _target);
    }
   }
  }

  public BindingMode Mode
  {
   get { return _mode; }
   set
   {
    if (_mode != value)
    {
     DataObjectImpl.SetValue(this, ModeProperty, value, null, ref _mode);
    }
   }
  }

  private string _source = string.Empty;
  private string _target = string.Empty;
  private BindingMode _mode;

  /// <summary>
  /// The parsed Source, kept by the validator for the processors; not saved.
  /// </summary>
  private ParseResult _expression;
  public static object GetExpression(Binding binding)
  {
   return binding._expression;
  }
  public static void SetExpression(Binding binding, ParseResult expression)
  {
   binding._expression = expression;
  }
 } // class Binding

} // namespace Synetors.Reports
