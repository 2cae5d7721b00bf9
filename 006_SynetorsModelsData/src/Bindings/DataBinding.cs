namespace Synetors.Models.Data.Bindings
{
    using System;
    using System.Collections.Generic;
    using Synetors.Models.Data.Bindings.Evaluation;

    /// <summary>
    /// Represents a synchronization from source object to a target one.
    /// </summary>
    public class DataBinding : IEvaluationSource, IDataUnbindable
    {
        private readonly DataBindingRelation _relation;
        private readonly DataBindingDefinition _definition;

        /// <summary>
        /// Dependencies from the last update, null before the first update and after removal.
        /// </summary>
        IEvaluationDependency[] _dependencies;

        /// <summary>
        /// Set by Unbind: an update still called from a change being notified is then ignored.
        /// </summary>
        bool _unbound;

        internal DataBinding(
            DataBindingRelation relation,
            DataBindingDefinition definition)
        {
            _relation = relation;
            _definition = definition;
        }

        /// <summary>
        /// The binding relation associated with this binding.
        /// </summary>
        internal DataBindingRelation Relation { get { return _relation; } }

        /// <summary>
        /// The binding definition of this binding.
        /// </summary>
        internal DataBindingDefinition Definition { get { return _definition; } }

        /// <summary>
        /// Gets the binding context.
        /// </summary>
        internal DataBindingContext Context { get { return _relation.Context; } }

        /// <summary>
        /// Gets the dependencies registered by this binding.
        /// </summary>
        internal IEvaluationDependency[] Dependencies { get { return _dependencies; } }

        /// <summary>
        /// Returns true when the provided property contains a binding value, meaning obj_property = [bindingDef(sourceObj.sourceProp)].
        /// </summary>
        /// <param name="obj">Data object.</param>
        /// <param name="property">Data Property.</param>
        /// <returns><see langword="true"/> if the specified data inoject has binding value.</returns>
        public static bool HasBindingValue(DataObject obj, DataProperty property)
        {
            // Delegates to the data object.
            return obj.HasBindingValue(property);
        }

        /// <summary>
        /// Return the string representation of this data binding.
        /// </summary>
        /// <returns>String representation of this data binding.</returns>
        public override string ToString()
        {
            return _definition.GetType().Name + ": " + _relation.ToString();
        }

        /// <summary>
        /// Unbinds the binding relation.
        /// </summary>
        public virtual void Unbind()
        {
            _unbound = true;
            this.RemoveDependencies();
        }

        void IEvaluationSource.Update()
        {
            // Update the target from the latest source value.
            UpdateTarget();
        }

        /// <summary>
        /// Associates an array with bindings to an index for items above.
        /// </summary>
        /// <param name="index">Index for the array.</param>
        /// <param name="bindings">Array with bindings.</param>
        /// <param name="count">Minimum size for the <paramref name="itemBindings"/> array.</param>
        /// <param name="itemBindings">Array of arrays for each item of bindings.</param>
        internal static void SetItemBindings(int index, DataBinding[] bindings, int count, ref DataBinding[][] itemBindings)
        {
            if (itemBindings == null)
            {
                // First allocation has at least 4 slots, or count if larger.
                itemBindings = new DataBinding[Math.Max(4, count)][];
            }
            else if (index >= itemBindings.Length)
            {
                // Grows to double the length or to count, whichever is larger; for example length
                // 4, index 5, count 3 gives 8 slots. If index is still beyond that size, the
                // assignment below throws.
                var newBindings = new DataBinding[Math.Max(itemBindings.Length * 2, count)][];
                itemBindings.CopyTo(newBindings, 0);
                itemBindings = newBindings;
            }

            itemBindings[index] = bindings;
        }

        /// <summary>
        /// Internal method to update the source from the target value.
        /// </summary>
        internal void UpdateSource()
        {
            if (_unbound)
                return;

            // Old dependencies are dropped first so only those registered by this evaluation stay
            // active.
            RemoveDependencies();
            _dependencies = _definition.UpdateSource(this);
        }

        /// <summary>
        /// Internal method to update the target from the source value.
        /// </summary>
        internal void UpdateTarget()
        {
            if (_unbound)
                return;

            // Same order as UpdateSource: remove the old dependencies, then keep the ones the
            // definition returns, which may be null.
            RemoveDependencies();
            _dependencies = _definition.UpdateTarget(this);
        }

        /// <summary>
        /// Gets the object which will be updated by the arguments.
        /// </summary>
        /// <returns>Object evaluation notifications.</returns>
        internal virtual IEvaluationSource GetUpdateSource()
        {
            // By default the update is forbiden.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the object update object.
        /// </summary>
        /// <returns>Object evaluation notifications.</returns>
        internal virtual IEvaluationSource GetUpdateTarget()
        {
            return this;
        }

        /// <summary>
        /// Unregisters the dependencies (recursively when possible).
        /// </summary>
        internal virtual void UnregisterDependencies()
        {
            if (_dependencies != null)
            {
                for (int i = 0; i < _dependencies.Length; i++)
                {
                    // Passes this binding as the owner so each dependency removes only its
                    // registration for it.
                    _dependencies[i].UnregisterDependencies(this, null);
                }
            }
        }

        /// <summary>
        /// Removes the dependency registry based on the current value.
        /// </summary>
        private void RemoveDependencies()
        {
            // Unregisters before releasing, because the array is handed back to the pool and may
            // be reused.
            UnregisterDependencies();

            // Release the current dependencies array.
            if (_dependencies != null)
            {
                DataEvaluation.ReleaseDependencyArray(_dependencies);
                _dependencies = null;
            }
        }
    }
}
