using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A font handed to the PDF export: the TrueType data of one family, one file for each style and weight.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 public class EmbeddedFont : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "EmbeddedFont"
   , DataTypeKind.Regular
   , typeof(EmbeddedFont)
   , typeof(DataObject)
   , null
   , t => new EmbeddedFont()
   , LoadTypeMembers
   , null);
  public EmbeddedFont()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 5;
   collection.Add(NameProperty);
   collection.Add(RegularProperty);
   collection.Add(BoldProperty);
   collection.Add(ItalicProperty);
   collection.Add(BoldItalicProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty RegularProperty = DataProperty.Create(DataTypeInstance, "Regular", typeof(byte[]), null, DataPropertyFlags.None);
  public static readonly DataProperty BoldProperty = DataProperty.Create(DataTypeInstance, "Bold", typeof(byte[]), null, DataPropertyFlags.None);
  public static readonly DataProperty ItalicProperty = DataProperty.Create(DataTypeInstance, "Italic", typeof(byte[]), null, DataPropertyFlags.None);
  public static readonly DataProperty BoldItalicProperty = DataProperty.Create(DataTypeInstance, "BoldItalic", typeof(byte[]), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   if (_regular != null)
   {
    writer.WriteByteArray(RegularProperty, _regular);
   }
   if (_bold != null)
   {
    writer.WriteByteArray(BoldProperty, _bold);
   }
   if (_italic != null)
   {
    writer.WriteByteArray(ItalicProperty, _italic);
   }
   if (_boldItalic != null)
   {
    writer.WriteByteArray(BoldItalicProperty, _boldItalic);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    if (ReferenceEquals(prop, BoldProperty)) return Bold;
    break;
   case 6:
    if (ReferenceEquals(prop, ItalicProperty)) return Italic;
    break;
   case 7:
    if (ReferenceEquals(prop, RegularProperty)) return Regular;
    break;
   case 10:
    if (ReferenceEquals(prop, BoldItalicProperty)) return BoldItalic;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) { Name = ((string)value); return; }
    if (ReferenceEquals(prop, BoldProperty)) { Bold = ((byte[])value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, ItalicProperty)) { Italic = ((byte[])value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, RegularProperty)) { Regular = ((byte[])value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, BoldItalicProperty)) { BoldItalic = ((byte[])value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string Name
  {
   get { return _name; }
   set
   {
    if (_name != value)
    {
     DataObjectImpl.SetValue(this, NameProperty, value, null, ref _name);
    }
   }
  }

  public byte[] Regular
  {
   get { return _regular; }
   set
   {
    if (_regular != value)
    {
     DataObjectImpl.SetValue(this, RegularProperty, value, null, ref _regular);
    }
   }
  }

  public byte[] Bold
  {
   get { return _bold; }
   set
   {
    if (_bold != value)
    {
     DataObjectImpl.SetValue(this, BoldProperty, value, null, ref _bold);
    }
   }
  }

  public byte[] Italic
  {
   get { return _italic; }
   set
   {
    if (_italic != value)
    {
     DataObjectImpl.SetValue(this, ItalicProperty, value, null, ref _italic);
    }
   }
  }

  public byte[] BoldItalic
  {
   get { return _boldItalic; }
   set
   {
    if (_boldItalic != value)
    {
     DataObjectImpl.SetValue(this, BoldItalicProperty, value, null, ref _boldItalic);
    }
   }
  }

  private string _name = string.Empty;
  private byte[] _regular;
  private byte[] _bold;
  private byte[] _italic;
  private byte[] _boldItalic;

  /// <summary>
  /// Keeps the font data for the style and weight, in place of any held before.
  /// </summary>
  public void AddFontData(FontStyle fontStyle, FontWeight fontWeight, byte[] fontData)
  {
   bool bold = fontWeight == FontWeight.Bold;
   if (fontStyle == FontStyle.Italic)
   {
    if (bold) this.BoldItalic = fontData; else this.Italic = fontData;
   }
   else
   {
    if (bold) this.Bold = fontData; else this.Regular = fontData;
   }
  }
  /// <summary>
  /// The font data for the style and weight, or null when none was added.
  /// </summary>
  public byte[] GetFontData(FontStyle fontStyle, FontWeight fontWeight)
  {
   bool bold = fontWeight == FontWeight.Bold;
   if (fontStyle == FontStyle.Italic) return bold ? this.BoldItalic : this.Italic;
   return bold ? this.Bold : this.Regular;
  }
 } // class EmbeddedFont

} // namespace Synetors.Reports
