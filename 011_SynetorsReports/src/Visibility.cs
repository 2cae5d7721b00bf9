using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
	/// <summary>
	/// Visibility type.
	/// </summary>
    /// <remarks>
	/// A visibility element may be used to toggle display of a report item 
	/// such as a table column or another element in a report layout such 
	/// as text box or image. For example, you may want to toggle display 
	/// of product code columns in a table. To toggle display you must 
	/// define visibility on a text box in the table header rather than 
	/// on the table column in the table detail on row.
	/// 
	/// You can use <see cref="Hidden"/> expressions to dynamically determine 
	/// visibility. You can also use <see cref="ToggleItem"/> elements to define 
	/// visibility based on the state of another report element. <see cref="ToggleItem"/> 
	/// elements are typically used in conjunction with interactivity.
	/// </remarks>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    internal class Visibility : DataObject
    {
        // Members
        private Boolean _hidden;
        private String  _toggleItem;

        // Type
        /// <summary>
        /// Identifies the <see cref="DataType"/> object that represents the type of the current instance.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType(
             "Synetors.Reports", "Visibility", DataTypeKind.Default, typeof(Visibility), typeof(DataObject),
             null, (t) => new Visibility(), LoadTypeMembers, null);

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 2;

            // Members
            collection.Add(HiddenProperty);
            collection.Add(ToggleItemProperty);
        }

        // Constructors
        public Visibility()
        {
            this.Initialize();
        }

        public override DataType GetDataType()
        {
            return DataTypeInstance;
        }

        // Methods
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteBool(HiddenProperty, this._hidden);
            writer.WriteString(ToggleItemProperty, this._toggleItem);

            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch(prop.Name.Length)
            {
                case 6:
                    if (prop == HiddenProperty)
                        return this.Hidden;
                    break;
                case 10:
                    if (prop == ToggleItemProperty)
                        return this.ToggleItem;
                    break;
            }

            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 6:
                    if (prop == HiddenProperty)
                    {
                        this.Hidden = (Boolean)value;
                        return;
                    }
                    break;
                case 10:
                    if (prop == ToggleItemProperty)
                    {
                        this.ToggleItem = (String)value;
                        return;
                    }
                    break;
            }

            base.SetValue(prop, value);
        }

        private void Initialize()
        {
            this.ToggleItem = string.Empty;
        }

        // Properties
        /// <summary>
        /// Gets or sets whether the element is hidden.
        /// </summary>
        /// <value>
        /// True if report element is hidden; otherwise, false. Default is false. May not be null.
        /// </value>
        public Boolean Hidden
        {
            get { return this._hidden; }
            set 
            {
                if (this._hidden != value)
                {
                    DataObjectImpl.SetValue(this, HiddenProperty, (Boolean)value, null, ref this._hidden);
                }
            }
        }

        /// <summary>
        /// Gets or sets the toggle item for the element.
        /// </summary>
        /// <value>
        /// Name of the <see cref="ReportElement"/> that was toggled.  May not be null.
        /// </value>
        public String ToggleItem
        {
            get { return this._toggleItem; }
            set 
            {
                if (this._toggleItem != value)
                {
                    DataObjectImpl.ValidateStringValue((String)value, "ToggleItem");
                    DataObjectImpl.SetValue(this, ToggleItemProperty, (String)value, null, ref this._toggleItem);
                }
            }
        }

        // Fields
        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the Hidden property when read from and written to instances of the <see cref="Visibility"/> type.
        /// </summary>
        public static readonly DataProperty HiddenProperty = DataProperty.Create(
            DataTypeInstance, "Hidden", typeof(Boolean), false, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the ToggleItem property when read from and written to instances of the <see cref="Visibility"/> type.
        /// </summary>
        public static readonly DataProperty ToggleItemProperty = DataProperty.Create(
            DataTypeInstance, "ToggleItem", typeof(String), string.Empty, DataPropertyFlags.Default);
    }
}
