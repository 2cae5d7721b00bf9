/*
 * Watches a WPF DependencyObject for changes to named members and forwards them to the base
 * ObserverObject's change notification. One observer per object is kept on the object itself in an
 * attached property. A member resolves when the owner type has a public static "<Name>Property"
 * field of type DependencyProperty. For such a member, a hidden FrameworkElement binds a per-name
 * callback property TwoWay to it, and the callback's change handler notifies the observer. Other
 * members fall back to the base class. Field lookups are cached per type and per name under locks.
 */
using System.Windows.Data;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Synetors.Models.Data.Bindings.Evaluation
{
	class ObserverDependencyObject : ObserverObject
	{
		#region Static
		/// <summary>
		/// Static and shared by all threads, so it is read and written only under its own lock in
		/// GetTypeInfo; entries are never removed.
		/// </summary>
		private static readonly Dictionary<Type, DependencyObjectTypeInfo> _TypeInfoCache;

		static ObserverDependencyObject()
		{
			_TypeInfoCache = new Dictionary<Type, DependencyObjectTypeInfo>();
		}
		#endregion Static

		#region Member variables
		private DependencyObjectTypeInfo _typeInfo;
		private ObserverElement _observerElement;
		#endregion Member variables

		#region Constructor
		public ObserverDependencyObject(object obj)
			: base(obj)
		{
		}
		#endregion Constructor

		#region Public methods
		/// <summary>
		/// The first call for an object creates the observer and stores it on that object, so every
		/// later call returns the same instance.
		/// </summary>
		public static ObserverDependencyObject GetObserver(DependencyObject obj)
		{
			var observer = ObserverElement.GetObserverInstance(obj);
			if (observer == null)
			{
				observer = new ObserverDependencyObject(obj);
				ObserverElement.SetObserverInstance(obj, observer);
			}
			return observer;
		}

		/// <summary>
		/// Returns true as soon as a matching DependencyProperty is found; otherwise the base class
		/// decides the result.
		/// </summary>
		public override bool RegisterDependency(object obj, Type extensionPropertyOwner, string memberName, IEvaluationSource source)
		{
			// The type info is looked up for the owner type passed on each call, so a different
			// extension owner is honoured.
			DependencyProperty dependencyProperty = GetDependencyProperty(extensionPropertyOwner ?? obj.GetType(), memberName);
			if (dependencyProperty != null)
			{
				RegisterDependencyPropertyCallback(memberName, dependencyProperty);

				RegisterSourceDependency(memberName, source);
				return true;
			}
			else
			{
				return base.RegisterDependency(obj, extensionPropertyOwner, memberName, source);
			}
		}

		/// <summary>
		/// Callbacks are cleared only for names that no longer appear in Dependencies, so the base
		/// removal must run first for the names it dropped to lose their bindings.
		/// </summary>
		public override void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
		{
			base.UnregisterDependencies(source1, source2);

			UnregisterDependencyPropertyCallbacks();
		}
		#endregion Public methods

		#region Private methods
		private static DependencyObjectTypeInfo GetTypeInfo(Type type)
		{
			lock (_TypeInfoCache)
			{
				DependencyObjectTypeInfo typeInfo;
				if (_TypeInfoCache.TryGetValue(type, out typeInfo))
				{
					return typeInfo;
				}

				typeInfo = new DependencyObjectTypeInfo(type);
				_TypeInfoCache.Add(type, typeInfo);
				return typeInfo;
			}
		}

		/// <summary>
		/// Overwrites _typeInfo on every call, so the field only holds the type info from the most
		/// recent lookup.
		/// </summary>
		private DependencyProperty GetDependencyProperty(Type propertyOwner, string propertyName)
		{
			_typeInfo = GetTypeInfo(propertyOwner);
			return _typeInfo.GetDependencyProperty(propertyName);
		}

		/// <summary>
		/// The helper element is created lazily on the first resolved member and reused for all
		/// later ones.
		/// </summary>
		private void RegisterDependencyPropertyCallback(string propertyName, DependencyProperty property)
		{
			if (_observerElement == null)
			{
				_observerElement = new ObserverElement(this);
			}

			_observerElement.RegisterPropertyChangedBinding(propertyName, property);
		}

		private void UnregisterDependencyPropertyCallbacks()
		{
			if (_observerElement != null)
			{
				_observerElement.UnregisterPropertyChangedBindings();
			}
		}
		#endregion Private methods

		#region Private classes
		/// <summary>
		/// Each slot pairs a watched DependencyProperty with its callback property. A null Property
		/// marks an unused slot, and the used slots form a prefix. A non-null PropertyName means
		/// the binding is active. Unregister clears only the name, so the pair stays for reuse.
		/// </summary>
		struct PropertyCallback
		{
			#region Private variables
			private DependencyProperty _callbackProperty;
			private DependencyProperty _property;
			private string _propertyName;
			#endregion Private variables

			#region Public properties
			public DependencyProperty CallbackProperty
			{
				get { return _callbackProperty; }
			}
			public DependencyProperty Property
			{
				get { return _property; }
			}
			public string PropertyName
			{
				get { return _propertyName; }
			}
			#endregion Public properties

			#region Public methods
			public bool IsRegistered
			{
				get { return _propertyName != null; }
			}

			public void Set(DependencyProperty property, DependencyProperty callbackProperty)
			{
				_property = property;
				_callbackProperty = callbackProperty;
			}

			public void Register(string propertyName)
			{
				_propertyName = propertyName;
			}

			public void Unregister()
			{
				_propertyName = null;
			}
			#endregion Public methods
		}

		internal class ObserverElement : FrameworkElement
		{
			#region Static
			/// <summary>
			/// Attached to the watched object and holds its single observer instance.
			/// </summary>
			public static readonly DependencyProperty ObserverInstanceProperty = DependencyProperty.RegisterAttached("ObserverInstance", typeof(ObserverDependencyObject), typeof(ObserverElement), null);
			/// <summary>
			/// Callback properties are keyed by name alone and registered once per process on
			/// ObserverElement, because DependencyProperty.Register rejects a second registration
			/// of the same name on the same owner type.
			/// </summary>
			private static readonly Dictionary<string, DependencyProperty> _DependencyProperties = new Dictionary<string, DependencyProperty>();

			public static ObserverDependencyObject GetObserverInstance(DependencyObject obj)
			{
				return (ObserverDependencyObject)obj.GetValue(ObserverInstanceProperty);
			}

			public static void SetObserverInstance(DependencyObject element, ObserverDependencyObject value)
			{
				element.SetValue(ObserverInstanceProperty, value);
			}
			#endregion Static

			#region Member variables
			private readonly ObserverDependencyObject _observerObject;
			private PropertyCallback[] _callbacks;
			#endregion Member variables

			#region Constructor
			public ObserverElement(ObserverDependencyObject observerObject)
			{
				_observerObject = observerObject;
			}
			#endregion Constructor

			#region Public methods
			/// <summary>
			/// Example: a first call for "Width" finds no array, so CreateCallback makes two slots
			/// and fills slot 0. The binding is then set and the slot marked active. A repeat call
			/// returns early. After an unregister, the slot is found again and only the binding is
			/// restored.
			/// </summary>
			public void RegisterPropertyChangedBinding(string propertyName, DependencyProperty property)
			{
				int firstUndefined;
				bool isRegistered;

				if (IsCallbackDefined(property, out firstUndefined, out isRegistered))
				{
					if (isRegistered)
					{
						return;
					}
				}
				else
				{
					CreateCallback(propertyName, property, firstUndefined);
				}

				// A change to the member on the observed object updates the callback property,
				// which fires OnPropertyChanged.
				var binding = new Binding(propertyName)
				{
					Source = _observerObject.Object,
					Mode = BindingMode.TwoWay
				};

				SetBinding(_callbacks[firstUndefined].CallbackProperty, binding);
				_callbacks[firstUndefined].Register(propertyName);
			}

			public void UnregisterPropertyChangedBindings()
			{
				if (_callbacks != null)
				{
					DataDependencyList dependencies = _observerObject.Dependencies;
					for (int i = 0; i < _callbacks.Length; i++)
					{
						DependencyProperty property = _callbacks[i].Property;
						if (property == null)
						{
							// Slots are filled front to back, so the first empty one ends the used
							// part.
							break;
						}

						string propertyName = _callbacks[i].PropertyName;
						// Keeps the binding while any dependency on this name remains.
						if (propertyName != null && !dependencies.HasDependency(propertyName))
						{
							// The name is cleared before ClearValue, so any change callback raised
							// by clearing hits the null-name check in ApplyPropertyChanged and
							// sends no notification.
							_callbacks[i].Unregister();
							ClearValue(_callbacks[i].CallbackProperty);
						}
					}
				}
			}
			#endregion Public methods

			#region Private methods

			#region Private methods -> OnPropertyChanged
			/// <summary>
			/// One static handler serves every ObserverElement; d is the element whose callback
			/// property changed.
			/// </summary>
			private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((ObserverElement)d).ApplyPropertyChanged(e.Property);
			}
			#endregion Private methods -> OnPropertyChanged

			/// <summary>
			/// Example: with slots [A, B, empty, empty], B gives index 1 and true, with registered
			/// taken from B's slot, while C gives index 2 and false. With four full slots and no
			/// match, the index is 4, equal to Length, which makes CreateCallback grow the array.
			/// </summary>
			private bool IsCallbackDefined(DependencyProperty property, out int insertIndex, out bool registered)
			{
				if (_callbacks == null)
				{
					insertIndex = 0;
					registered = false;
					return false;
				}

				for (int i = 0; i < _callbacks.Length; i++)
				{
					DependencyProperty callbackProperty = _callbacks[i].Property;
					if (callbackProperty == property)
					{
						insertIndex = i;
						registered = _callbacks[i].IsRegistered;
						return true;
					}
					else if (callbackProperty == null)
					{
						insertIndex = i;
						registered = false;
						return false;
					}
				}

				insertIndex = _callbacks.Length;
				registered = false;
				return false;
			}

			/// <summary>
			/// Capacity starts at 2 and doubles (2, 4, 8, …) when the insert index reaches the end;
			/// existing slots are copied over by value.
			/// </summary>
			private void CreateCallback(string propertyName, DependencyProperty property, int insertIndex)
			{
				if (_callbacks == null)
				{
					_callbacks = new PropertyCallback[2];
				}
				else if (insertIndex == _callbacks.Length)
				{
					var newCallbacks = new PropertyCallback[_callbacks.Length * 2];
					Array.Copy(_callbacks, 0, newCallbacks, 0, _callbacks.Length);
					_callbacks = newCallbacks;
				}

				DependencyProperty callbackProperty;
				lock (_DependencyProperties)
				{
					// Registered on first use of a name and reused afterwards, under the lock
					// because the dictionary is static.
					if (!_DependencyProperties.TryGetValue(propertyName, out callbackProperty))
					{
						callbackProperty = DependencyProperty.Register(propertyName, typeof(object), typeof(ObserverElement), new PropertyMetadata(OnPropertyChanged));
						_DependencyProperties.Add(propertyName, callbackProperty);
					}
				}

				_callbacks[insertIndex].Set(property, callbackProperty);
			}

			/// <summary>
			/// Finds the first slot using the changed callback property; an inactive slot (null
			/// name) stops the search with no notification.
			/// </summary>
			private void ApplyPropertyChanged(DependencyProperty property)
			{
				if (_callbacks != null)
				{
					for (int i = 0; i < _callbacks.Length; i++)
					{
						if (_callbacks[i].CallbackProperty == property)
						{
							string propertyName = _callbacks[i].PropertyName;
							if (propertyName == null)
								break;

							_observerObject.NotifyPropertyChanged(propertyName);
							return;
						}
					}
				}
			}
			#endregion Private methods
		}

		/// <summary>
		/// Caches, per type, each name's DependencyProperty, including null for names without a
		/// matching field, so repeated misses skip reflection.
		/// </summary>
		class DependencyObjectTypeInfo
		{
			#region Private variables
			private readonly Type _type;
			private readonly Dictionary<string, DependencyProperty> _dependencyPropertiesCache;
			#endregion Private variables

			#region Constructor
			public DependencyObjectTypeInfo(Type type)
			{
				_type = type;
				_dependencyPropertiesCache = new Dictionary<string, DependencyProperty>();
			}
			#endregion Constructor

			#region Public methods
			public DependencyProperty GetDependencyProperty(string name)
			{
				// Locks this instance because the static cache shares it across threads.
				lock (this)
				{
					DependencyProperty dependencyProperty;
					if (_dependencyPropertiesCache.TryGetValue(name, out dependencyProperty))
						return dependencyProperty;

					// Example: "Width" looks for a public static "WidthProperty" field, also among
					// inherited ones because of FlattenHierarchy.
					var field = _type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.GetField);

					// A field of any other type, or no field at all, caches null for this name.
					if (field != null && field.FieldType == typeof(DependencyProperty))
					{
						dependencyProperty = field.GetValue(null) as DependencyProperty;
					}
					else
					{
						dependencyProperty = null;
					}

					_dependencyPropertiesCache.Add(name, dependencyProperty);
					return dependencyProperty;
				}
			}
			#endregion Public methods
		}
		#endregion Private classes
	}
}
