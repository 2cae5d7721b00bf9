/*
 * Collects what one evaluation of a binding depends on and hands the result back to the caller.
 * The caller attaches a binding with Prepare and may set a source and an item index. Evaluation
 * code then registers dependencies, bound properties and nested bindings. While no item is set
 * (index -1), registrations go to the dependency list, which GetDependencies turns into an array,
 * reusing one shared pooled array per length 1 to 4. With an item set, they go to the item-binding
 * list read by GetItemBindings. Validate and MarkInvalid clear the validity flag that Prepare
 * sets.
 */
using System;
using System.Collections.Generic;
using Synetors.Models.Data;

namespace Synetors.Models.Data.Bindings.Evaluation
{
	public class DataEvaluation : IConvertContext
	{
		/// <summary>
		/// Dependencies for the whole binding, gathered while _itemIndex is -1; registrations check
		/// Contains first, so an observer appears once, but each Bind call adds a new entry.
		/// </summary>
		private readonly List<IEvaluationDependency> _dependencies;
		/// <summary>
		/// Unbindable registrations for the current item; no duplicate check, and emptied by both
		/// SetItem and ResetItem.
		/// </summary>
		private readonly List<IDataUnbindable> _itemBindings;
		/// <summary>
		/// Returned for zero dependencies; its length 0 matches no case in ReleaseDependencyArray,
		/// so it is never pooled or cleared.
		/// </summary>
		private static readonly IEvaluationDependency[] _DependenciesPoolLength0 = new IEvaluationDependency[0];
		/// <summary>
		/// These four static slots are shared by every instance and hold at most one spare array
		/// each, for lengths 1 to 4. A null slot means its array is currently handed out or none
		/// has been released yet.
		/// </summary>
		private static IEvaluationDependency[] _DependenciesPoolLength1;
		private static IEvaluationDependency[] _DependenciesPoolLength2;
		private static IEvaluationDependency[] _DependenciesPoolLength3;
		private static IEvaluationDependency[] _DependenciesPoolLength4;

		private DataBinding _binding;
		private IEvaluationSource _source;
		/// <summary>
		/// -1 means no current item; any other value sends registrations to _itemBindings instead
		/// of _dependencies.
		/// </summary>
		private int _itemIndex;
		/// <summary>
		/// Set only by Prepare and cleared by Validate(false, ...) or MarkInvalid; Reset leaves it
		/// unchanged.
		/// </summary>
		private bool _isValid;

		#region Constructor
		public DataEvaluation()
		{
			_itemIndex = -1;
			_dependencies = new List<IEvaluationDependency>();
			_itemBindings = new List<IDataUnbindable>();
		}
		#endregion Constructor

		#region Internal methods
		/// <summary>
		/// Marks the evaluation valid again but keeps _dependencies, _source and the item state;
		/// only Reset, SetSource and ResetItem change those.
		/// </summary>
		internal void Prepare(DataBinding binding)
		{
			_binding = binding;
			_isValid = true;
		}

		/// <summary>
		/// Leaves _source, _isValid and the item state as they are; afterwards Source, Target,
		/// Settings and Context return null and Bind throws.
		/// </summary>
		internal void Reset()
		{
			_binding = null;
			_dependencies.Clear();
		}

		internal void ResetItem()
		{
			_itemIndex = -1;
			_itemBindings.Clear();
		}

		/// <summary>
		/// When non-null, this source is passed to observers in place of the binding, through the
		/// `_source ?? _binding` expressions below.
		/// </summary>
		internal void SetSource(IEvaluationSource source)
		{
			_source = source;
		}

		/// <summary>
		/// Discards item bindings collected for the previous item, so GetItemBindings has to be
		/// read before moving to the next index.
		/// </summary>
		internal void SetItem(int index)
		{
			_itemIndex = index;
			_itemBindings.Clear();
		}

		/// <summary>
		/// Example: with two dependencies, the pooled length-2 array is taken, both entries are
		/// copied in and the array is returned. If the slot is empty because another caller still
		/// holds it, a fresh ToArray copy is returned instead. A pooled array goes back to its slot
		/// only through ReleaseDependencyArray, so the caller must stop using it after releasing
		/// it.
		/// </summary>
		internal IEvaluationDependency[] GetDependencies()
		{
			IEvaluationDependency[] result;

			switch (_dependencies.Count)
			{
				case 0:
					return _DependenciesPoolLength0;
				case 1:
					// Interlocked.Exchange takes the array and leaves null in one atomic step, so
					// two threads can never receive the same pooled array.
					result = System.Threading.Interlocked.Exchange(ref _DependenciesPoolLength1, null);
					if (result == null)
						return _dependencies.ToArray();
					result[0] = _dependencies[0];
					return result;
				case 2:
					result = System.Threading.Interlocked.Exchange(ref _DependenciesPoolLength2, null);
					if (result == null)
						return _dependencies.ToArray();
					result[0] = _dependencies[0];
					result[1] = _dependencies[1];
					return result;
				case 3:
					result = System.Threading.Interlocked.Exchange(ref _DependenciesPoolLength3, null);
					if (result == null)
						return _dependencies.ToArray();
					result[0] = _dependencies[0];
					result[1] = _dependencies[1];
					result[2] = _dependencies[2];
					return result;
				case 4:
					result = System.Threading.Interlocked.Exchange(ref _DependenciesPoolLength4, null);
					if (result == null)
						return _dependencies.ToArray();
					result[0] = _dependencies[0];
					result[1] = _dependencies[1];
					result[2] = _dependencies[2];
					result[3] = _dependencies[3];
					return result;
				default:
					// Five or more dependencies always get a freshly allocated array.
					return _dependencies.ToArray();
			}
		}

		/// <summary>
		/// Nulls the entries so the pool holds no dependency objects, then parks the array in its
		/// empty slot. If the slot is already filled, or the length is 0 or above 4, the array is
		/// just dropped. A fresh ToArray result of length 1 to 4 can enter the pool this way too.
		/// </summary>
		internal static void ReleaseDependencyArray(IEvaluationDependency[] array)
		{
			switch (array.Length)
			{
				case 1:
					if (_DependenciesPoolLength1 == null)
					{
						array[0] = null;
						_DependenciesPoolLength1 = array;
					}
					break;

				case 2:
					if (_DependenciesPoolLength2 == null)
					{
						array[0] = null;
						array[1] = null;
						_DependenciesPoolLength2 = array;
					}
					break;

				case 3:
					if (_DependenciesPoolLength3 == null)
					{
						array[0] = null;
						array[1] = null;
						array[2] = null;
						_DependenciesPoolLength3 = array;
					}
					break;

				case 4:
					if (_DependenciesPoolLength4 == null)
					{
						array[0] = null;
						array[1] = null;
						array[2] = null;
						array[3] = null;
						_DependenciesPoolLength4 = array;
					}
					break;
			}
		}

		internal IDataUnbindable[] GetItemBindings()
		{
			// Returns null, not an empty array, when nothing was registered for the current item;
			// otherwise it returns a copy.
			if (_itemBindings.Count == 0)
				return null;
			return _itemBindings.ToArray();
		}

		/// <summary>
		/// The order decides the observer. An object that is itself an IEvaluationObserver observes
		/// itself. A DependencyObject gets an ObserverDependencyObject. Any other object goes to
		/// ObserverObject.GetObserver.
		/// </summary>
		internal static IEvaluationObserver GetObserver(object obj)
		{
			IEvaluationObserver observer = obj as IEvaluationObserver;
			if (observer != null)
			{
				return observer;
			}

			System.Windows.DependencyObject dependencyObject = obj as System.Windows.DependencyObject;
			if (dependencyObject != null)
			{
				return GetDependencyObjectObserver(dependencyObject);
			}

			return ObserverObject.GetObserver(obj);
		}

		/// <summary>
		/// Kept apart from GetObserver because ObserverDependencyObject needs PresentationFramework,
		/// which is not everywhere: only DependencyObject sources load it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IEvaluationObserver GetDependencyObjectObserver(System.Windows.DependencyObject dependencyObject)
		{
			return ObserverDependencyObject.GetObserver(dependencyObject);
		}

		/// <summary>
		/// _binding is used without a null check, so this and the next method need a binding
		/// attached by Prepare.
		/// </summary>
		internal void NotifyBindingGroupCreatedObject(object source, object newObject)
		{
			_binding.Relation.Context.NotifyBindingGroupCreatedObject(source, newObject, this);
		}

		internal void NotifyBindingGroupAppliedObject(object source, object newObject)
		{
			_binding.Relation.Context.NotifyBindingGroupAppliedObject(source, newObject, this);
		}
		#endregion Internal methods

		#region Public properties

		#region Public properties -> Source
		#region Public properties -> Source -> Getter
		/// <summary>
		/// Source, Target, Settings and Context all return null from construction or Reset until
		/// the next Prepare.
		/// </summary>
		public object Source
		{
			get
			{
				if (_binding == null)
				{
					return null;
				}
				return _binding.Relation.Source;
			}
		}
		#endregion Public properties -> Source -> Getter
		#endregion Public properties -> Source
		#region Public properties -> Target
		#region Public properties -> Target -> Getter
		public object Target
		{
			get
			{
				if (_binding == null)
				{
					return null;
				}
				return _binding.Relation.Target;
			}
		}
		#endregion Public properties -> Target -> Getter
		#endregion Public properties -> Target
		#region Public properties -> Settings
		#region Public properties -> Settings -> Getter
		public DataObject Settings
		{
			get
			{
				if (_binding == null)
				{
					return null;
				}
				return _binding.Relation.Context.Settings;
			}
		}
		#endregion Public properties -> Settings -> Getter
		#endregion Public properties -> Settings
		#region Public properties -> Context
		#region Public properties -> Context -> Getter
		public DataBindingContext Context
		{
			get
			{
				if (_binding == null)
				{
					return null;
				}
				return _binding.Relation.Context;
			}
		}
		#endregion Public properties -> Context -> Getter
		#endregion Public properties -> Context
		#region Public properties -> IsValid
		#region Public properties -> IsValid -> Getter
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
		}
		#endregion Public properties -> IsValid -> Getter
		#endregion Public properties -> IsValid
		#region Public properties -> BindingContext
		#region Public properties -> BindingContext -> Getter
		/// <summary>
		/// Returns the same value as Context.
		/// </summary>
		internal DataBindingContext BindingContext
		{
			get
			{
				if (_binding == null)
				{
					return null;
				}
				return _binding.Relation.Context;
			}
		}
		#endregion Public properties -> BindingContext -> Getter
		#endregion Public properties -> BindingContext
		#endregion Public properties

		#region Public methods

		#region Public methods -> Validate
		/// <summary>
		/// Example: Validate(false, x, f) clears _isValid and returns default(TResult) without
		/// calling f. Validate(true, x, f) returns f(x, this) and leaves the flag alone, so an
		/// earlier failure stays in place.
		/// </summary>
		public TResult Validate<TObj, TResult>(bool isValid, TObj obj, Func<TObj, IConvertContext, TResult> calculateValue)
		{
			if (!isValid)
			{
				_isValid = false;
				return default(TResult);
			}

			return calculateValue(obj, this);
		}
		#endregion Public methods -> Validate

		#region Public methods -> MarkInvalid
		public void MarkInvalid()
		{
			_isValid = false;
		}
		#endregion Public methods -> MarkInvalid

		#region Public methods -> RegisterDependency
		/// <summary>
		/// The DataObject passes itself as its own observer. An extension property is looked up on
		/// the property's owner type and any other property on the object's runtime type.
		/// </summary>
		public void RegisterDependency<T>(T obj, DataProperty property) where T : DataObject
		{
			if (property.IsExtension)
			{
				RegisterDependencyInternal(obj, obj, property.OwnerDataType.InstanceType, property.Name);
			}
			else
			{
				RegisterDependencyInternal(obj, obj, obj.GetType(), property.Name);
			}
		}
		#endregion Public methods -> RegisterDependency

		#region Public methods -> RegisterDependency<T>
		/// <summary>
		/// The observer comes from GetObserver, and the null owner type leaves the observer to use
		/// the object's own type.
		/// </summary>
		public T RegisterDependency<T>(T obj, string propertyName)
		{
			RegisterDependencyInternal(GetObserver(obj), obj, null, propertyName);
			return obj;
		}
		#endregion Public methods -> RegisterDependency<T>

		#region Public methods -> RegisterDependency<T>
		public T RegisterDependency<T>(T obj, Type extensionPropertyOwner, string propertyName)
		{
			RegisterDependencyInternal(GetObserver(obj), obj, extensionPropertyOwner, propertyName);
			return obj;
		}
		#endregion Public methods -> RegisterDependency<T>

		#region Public methods -> RegisterDependency
		/// <summary>
		/// The observer subscribes itself to the current source first. It is then stored as a
		/// dependency, once only, while no item is set, or added as an item binding otherwise.
		/// Either cast throws InvalidCastException if the observer lacks that interface.
		/// </summary>
		public void RegisterDependency(IEvaluationCustomObserver observer)
		{
			observer.RegisterDependency(_source ?? (IEvaluationSource)_binding);

			if (_itemIndex == -1)
			{
				if (!_dependencies.Contains((IEvaluationDependency)observer))
				{
					_dependencies.Add((IEvaluationDependency)observer);
				}
			}
			else
			{
				_itemBindings.Add((IDataUnbindable)observer);
			}
		}
		#endregion Public methods -> RegisterDependency

		#region Public methods -> RegisterDependency
		/// <summary>
		/// Same routing as the overload above, but nothing is subscribed here; the dependency is
		/// only recorded.
		/// </summary>
		public void RegisterDependency(IEvaluationDependency dependency)
		{
			if (_itemIndex == -1)
			{
				if (!_dependencies.Contains(dependency))
				{
					_dependencies.Add(dependency);
				}
			}
			else
			{
				_itemBindings.Add((IDataUnbindable)dependency);
			}
		}
		#endregion Public methods -> RegisterDependency

		#region Public methods -> RegisterBoundProperty<T>
		/// <summary>
		/// The DataObject is its own observer. Unlike RegisterDependency, a non-extension property
		/// passes a null owner type rather than the runtime type.
		/// </summary>
		public void RegisterBoundProperty<T>(T obj, DataProperty property) where T : DataObject
		{
			if (property.IsExtension)
			{
				RegisterBoundPropertyInternal(obj, obj, property.OwnerDataType.InstanceType, property.Name);
			}
			else
			{
				RegisterBoundPropertyInternal(obj, obj, null, property.Name);
			}
		}
		#endregion Public methods -> RegisterBoundProperty<T>

		#region Public methods -> RegisterBoundProperty<T>
		public T RegisterBoundProperty<T>(T obj, string propertyName) where T : DataObject
		{
			RegisterBoundPropertyInternal(obj, obj, null, propertyName);
			return obj;
		}
		#endregion Public methods -> RegisterBoundProperty<T>

		#region Public methods -> RegisterBoundProperty<T>
		public T RegisterBoundProperty<T>(T obj, Type extensionPropertyOwner, string propertyName)
		{
			RegisterBoundPropertyInternal(GetObserver(obj), obj, extensionPropertyOwner, propertyName);
			return obj;
		}
		#endregion Public methods -> RegisterBoundProperty<T>

		#region Public methods -> Bind
		/// <summary>
		/// Creates one binding per definition on the relation for source and target, on the
		/// prepared binding's context.
		/// </summary>
		public void Bind(object source, object target, DataBindingDefinition[] bindingDefinitions)
		{
			if (_binding == null)
				throw new InvalidOperationException(SR.BindNotSupportedInEvaluation);

			DataBindingContext context = _binding.Relation.Context;
			if (_itemIndex == -1)
			{
				// Bindings made for the whole binding are kept together in one BindDependency so
				// that removing it unbinds all of them; null results stay in the array and are
				// skipped on unbind.
				var bindings = new DataBinding[bindingDefinitions.Length];
				var relation = context.GetRelation(source, target);
				for (int i = 0; i < bindingDefinitions.Length; i++)
				{
					bindings[i] = context.Bind(relation, bindingDefinitions[i]);
				}
				_dependencies.Add(new BindDependency(bindings));
			}
			else
			{
				// In item mode each non-null binding is stored on its own as an item binding
				// instead.
				var relation = context.GetRelation(source, target);
				for (int i = 0; i < bindingDefinitions.Length; i++)
				{
					var binding = context.Bind(relation, bindingDefinitions[i]);
					if (binding != null)
						_itemBindings.Add((IDataUnbindable)binding);
				}
			}
		}
		#endregion Public methods -> Bind

		#region Private methods -> RegisterDependencyInternal
		/// <summary>
		/// Records the observer only when its RegisterDependency reports true and it is not already
		/// listed; a false result leaves the list untouched.
		/// </summary>
		private void RegisterDependencyInternal(IEvaluationObserver observer, object obj, Type extensionPropertyOwner, string propertyName)
		{
			if (observer.RegisterDependency(obj, extensionPropertyOwner, propertyName, _source ?? (IEvaluationSource)_binding) && !_dependencies.Contains((IEvaluationDependency)observer))
			{
				_dependencies.Add((IEvaluationDependency)observer);
			}
		}
		#endregion Private methods -> RegisterDependencyInternal

		#region Private methods -> RegisterBoundPropertyInternal
		/// <summary>
		/// Same rule as RegisterDependencyInternal, but the observer's RegisterBoundProperty is
		/// called instead.
		/// </summary>
		private void RegisterBoundPropertyInternal(IEvaluationObserver observer, object obj, Type extensionPropertyOwner, string propertyName)
		{
			if (observer.RegisterBoundProperty(obj, extensionPropertyOwner, propertyName, _source ?? (IEvaluationSource)_binding) && !_dependencies.Contains((IEvaluationDependency)observer))
			{
				_dependencies.Add((IEvaluationDependency)observer);
			}
		}
		#endregion Private methods -> RegisterBoundPropertyInternal

		#endregion Public methods

		#region Private classes

		/// <summary>
		/// Groups the bindings made by one Bind call; UnregisterDependencies ignores both source
		/// arguments and simply unbinds every non-null binding.
		/// </summary>
		class BindDependency : IEvaluationDependency, IDataUnbindable
		{
			private readonly DataBinding[] _bindings;

			public BindDependency(DataBinding[] bindings)
			{
				_bindings = bindings;
			}

			public void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
			{
				Unbind();
			}

			public void Unbind()
			{
				for (int i = 0; i < _bindings.Length; i++)
				{
					var binding = _bindings[i];
					if (binding != null)
					{
						_bindings[i].Unbind();
					}
				}
			}
		}
		#endregion Private classes
	}
}
