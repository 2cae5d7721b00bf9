#pragma warning disable 1591

namespace Synetors.Reports
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Runtime.Serialization;
    using Synetors.Models.Data;
    using Synetors.Models.Data.Serialization;

    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    internal class AreaSeries : Series
    {
        // Fields
        private Color _outline;
        private Measure _outlineThickness;
        private string _valueMemberPath;
        
        public static readonly DataType DataTypeInstance = new DataType("Synetors.Reports", "AreaSeries", DataTypeKind.Object, typeof(AreaSeries), typeof(global::Synetors.Reports.Series), (Type[])null, (t) => new AreaSeries(), LoadTypeMembers, null);

        public static readonly DataProperty OutlineProperty = DataProperty.Create(DataTypeInstance, "Outline", ColorDataType.Instance, DefaultOutlineColor, DataPropertyFlags.None);
        public static readonly DataProperty OutlineThicknessProperty = DataProperty.Create(DataTypeInstance, "OutlineThickness", MeasureDataType.Instance, DefaultThickness, DataPropertyFlags.None);
        public static readonly DataProperty ValueMemberPathProperty = DataProperty.Create(DataTypeInstance, "ValueMemberPath", typeof(string), string.Empty, DataPropertyFlags.None);

        // Methods
        public AreaSeries()
        {
            this.Initialize();
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 3;
            collection.Add(OutlineProperty);
            collection.Add(OutlineThicknessProperty);
            collection.Add(ValueMemberPathProperty);
        }

        public override DataType GetDataType()
        {
            return DataTypeInstance;
        }

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteObject(OutlineProperty, _outline);
            writer.WriteObject(OutlineThicknessProperty, _outlineThickness);
            writer.WriteString(ValueMemberPathProperty, _valueMemberPath);
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch (prop.Name.Length)
            {
                case 7:
                    if ((object)prop == (object)OutlineProperty)
                    {
                        return this.Outline;
                    }
                    break;
                case 15:
                    if ((object)prop == (object)ValueMemberPathProperty)
                    {
                        return this.ValueMemberPath;
                    }
                    break;
                case 16:
                    if ((object)prop == (object)OutlineThicknessProperty)
                    {
                        return this.OutlineThickness;
                    }
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 7:
                    if ((object)prop == (object)OutlineProperty)
                    {
                        Color color = (Color)value;
                        this.Outline = color;
                        return;
                    }
                    break;
                case 15:
                    if ((object)prop == (object)ValueMemberPathProperty)
                    {
                        string text = (string)value;
                        this.ValueMemberPath = text;
                        return;
                    }
                    break;
                case 16:
                    if ((object)prop == (object)OutlineThicknessProperty)
                    {
                        Measure measure = (Measure)value;
                        this.OutlineThickness = measure;
                        return;
                    }
                    break;
            }
            base.SetValue(prop, value);
        }

        private void Initialize()
        {
            this.Outline = DefaultOutlineColor;
            this.OutlineThickness = DefaultThickness;
            this.ValueMemberPath = string.Empty;
        }

        [ModelPropertyValidator(typeof(ColorValidator))]
        public Color Outline
        {
            get
            {
                return _outline;
            }
            set
            {
                if (_outline != value)
                {
                    DataObjectImpl.SetValue(this, OutlineProperty, value, null, ref _outline);
                }
            }
        }

        [ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
        public Measure OutlineThickness
        {
            get
            {
                return _outlineThickness;
            }
            set
            {
                if (_outlineThickness != value)
                {
                    DataObjectImpl.SetValue(this, OutlineThicknessProperty, value, null, ref _outlineThickness);
                }
            }
        }

        public string ValueMemberPath
        {
            get
            {
                return _valueMemberPath;
            }
            set
            {
                if (_valueMemberPath != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "ValueMemberPath");
                    DataObjectImpl.SetValue(this, ValueMemberPathProperty, value, null, ref _valueMemberPath);
                }
            }
        }
    }
}
