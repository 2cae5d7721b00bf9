using System;
using System.Collections.Generic;

namespace Synetors.Models.Data.Bindings.Evaluation
{
    /// <summary>
    /// The properties of one object whose value is written by a binding, each with the
    /// evaluation source (the binding) that registered it.
    /// </summary>
    /// <remarks>
    /// A binding registers the property as it writes it, so the first write after the
    /// registration is the binding's own. Any later write replaces the binding value, and the
    /// property then no longer has one.
    /// </remarks>
    internal class DataBoundPropertyList
    {
        private readonly List<BoundProperty> _properties = new List<BoundProperty>(2);

        /// <summary>
        /// Registers a property written by a binding. The owner type is given for extension
        /// properties and null for the object's own properties.
        /// </summary>
        public void Add(Type extensionPropertyOwner, string propertyName, IEvaluationSource source)
        {
            for (int i = 0; i < _properties.Count; i++)
            {
                var property = _properties[i];

                if (property.Source == source && property.Name == propertyName && property.Owner == extensionPropertyOwner)
                {
                    property.WritePending = true;
                    _properties[i] = property;
                    return;
                }
            }

            _properties.Add(new BoundProperty { Owner = extensionPropertyOwner, Name = propertyName, Source = source, WritePending = true });
        }

        /// <summary>
        /// Returns whether the property holds a value written by a binding.
        /// </summary>
        public bool HasBindingValue(DataProperty property)
        {
            for (int i = 0; i < _properties.Count; i++)
            {
                if (_properties[i].Matches(property))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Called on every write of the property: the pending write of a binding is taken as the
        /// binding value, any other write drops the registration.
        /// </summary>
        public void NotifyValueWritten(DataProperty property)
        {
            for (int i = _properties.Count - 1; i >= 0; i--)
            {
                var boundProperty = _properties[i];

                if (boundProperty.Matches(property))
                {
                    if (boundProperty.WritePending)
                    {
                        boundProperty.WritePending = false;
                        _properties[i] = boundProperty;
                    }
                    else
                    {
                        _properties.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the registrations made by either source.
        /// </summary>
        public void RemoveWithSource(IEvaluationSource source1, IEvaluationSource source2)
        {
            _properties.RemoveAll(p => p.Source == source1 || (source2 != null && p.Source == source2));
        }

        private struct BoundProperty
        {
            public Type Owner;
            public string Name;
            public IEvaluationSource Source;
            public bool WritePending;

            public bool Matches(DataProperty property)
            {
                if (Name != property.Name)
                    return false;

                // Registrations by name alone match any property of that name; an owner type
                // must be the one that declares the extension property.
                return Owner == null || (property.IsExtension && property.OwnerDataType.InstanceType == Owner);
            }
        }
    }
}
