using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Synetors.Models.Data.Adapters
{
	/// <summary>
	/// Provides methods for creating and obtaining the dynamic adapters.
	/// </summary>
	public static class DynamicAdapterCreator
	{
		private static ModuleBuilder _Builder;

		/// <summary>
		/// Gets the adapter for the <paramref name="source"/> object which implements the interface specified in the generic parameter.
		/// If the type of <paramref name="source"/> implements the specified interface, then <paramref name="source"/> is immediately returned. Otherwise dynamic adapter will be created.
		/// </summary>
		/// <typeparam name="T">The type of the interface to be implemented by the adapter.</typeparam>
		/// <param name="source">Source object to create adapter against.</param>
		/// <param name="newTypeName">Optional name of a new adapter type. Used for generating a dynamic type.
		/// <para>Note: Make sure no separate <TypeAdapter> and <newTypeName> combinations are the same.</para></param>
		/// <param name="typeAttributes">Optional <see cref="Type[]"/> collection to use for generating new adapter type attributes.</param>
		/// <returns>
		/// Adapter for the specified <paramref name="source"/>.
		/// </returns>
		public static T Adapt<T>(
				object source, string newTypeName = null,
				Type[] typeAttributes = null)
			where T : class
		{
			// Only interfaces can be implemented by forwarding methods.
			if (!typeof(T).IsInterface)
			{
				throw new ArgumentException(SR.AdaptTypeMustBeAnInterface("T"));
			}

			// try to cast the source object as type of <T> - maybe there is no need to build dynamic adapter.
			T test = source as T;
			if (test != null)
			{
				return test;
			}

			// A null source throws here, unless it was already handled by the cast above.
			Type sourceType = source.GetType();
			ModuleBuilder moduleBuilder = GetModuleBuilder();

			// try get existing use one, otherwise create
			string adapterTypeName = newTypeName
				?? sourceType.Namespace + "_" + sourceType.Name + "AdapterTo" + typeof(T).Name;

			// Types are reused by name. Two different source and interface pairs given the same
			// name get the first type built, and its casts then fail.
			Type assemblyType = moduleBuilder.Assembly.GetType(adapterTypeName, false);

			if (assemblyType == null)
			{
				TypeBuilder typeBuilder = moduleBuilder.DefineType(adapterTypeName,
								TypeAttributes.Public, typeof(DynamicAdapter), new[] { typeof(T) });

				typeBuilder.AddInterfaceImplementation(typeof(T));

				if (typeAttributes != null)
				{
					for (int i = 0; i < typeAttributes.Length; i++)
					{
						var customAttrConstructor = typeAttributes[i].GetConstructor(Type.EmptyTypes);
						typeBuilder.SetCustomAttribute(new CustomAttributeBuilder(customAttrConstructor, null));
					}
				}

				// Methods declared on T and on its base interfaces are forwarded.
				foreach (var method in typeof(T).GetMethods().Concat(typeof(T).GetInterfaces().SelectMany(x => x.GetMethods())))
				{
					var methodPars = method.GetParameters();
					var methodParTypes = new Type[methodPars.Length];

					for (int i = 0; i < methodPars.Length; i++)
					{
						methodParTypes[i] = methodPars[i].ParameterType;
					}

					var methodBuilder = typeBuilder.DefineMethod(method.Name,
											MethodAttributes.Public | MethodAttributes.Virtual,
											method.ReturnType, methodParTypes);

					var ilGenerator = methodBuilder.GetILGenerator();

					// first argument - the adapter (dynamic adapter is always on first place)
					ilGenerator.Emit(OpCodes.Ldarg_0);

					// call the Adapted property to push it on the runtime stack
					ilGenerator.Emit(OpCodes.Callvirt, typeof(DynamicAdapter).GetProperty("Adapted").GetGetMethod());

					// cast to source type
					ilGenerator.Emit(OpCodes.Castclass, sourceType);

					// push remaining method arguments if any
					for (int i = 1; i < methodPars.Length + 1; ++i)
					{
						ilGenerator.Emit(OpCodes.Ldarg, (short)i);
					}

					// method in the source type - of the same
					var sourceMethod = sourceType.GetMethod(method.Name, methodParTypes);
					// The source must have a public method with the same name and exact parameter
					// types; a missing one aborts the whole type.
					if (sourceMethod == null)
					{
						throw new MissingMethodException(SR.AdaptSourceTypeMissingMethod(sourceType.FullName, sourceType.Name));
					}

					// call the source method
					if (method.IsVirtual)
					{
						ilGenerator.Emit(OpCodes.Callvirt, sourceMethod);
					}
					else
					{
						ilGenerator.Emit(OpCodes.Call, sourceMethod);
					}

					// return from the adapter method
					ilGenerator.Emit(OpCodes.Ret);
				}

				assemblyType = typeBuilder.CreateType();
			}

			// Requires a public parameterless constructor, which the DynamicAdapter base supplies.
			var adapter = (DynamicAdapter)Activator.CreateInstance(assemblyType);

			// the adapted object
			adapter.Adapted = source;

			return adapter as T;
		}

		private static ModuleBuilder GetModuleBuilder()
		{
			// Not synchronized; two threads could each create a dynamic assembly.
			if (_Builder == null)
			{
				AssemblyName assemblyName = new AssemblyName(typeof(DynamicAdapterCreator).Namespace + ".DynamicAdapters");
				AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
				_Builder = assemblyBuilder.DefineDynamicModule(typeof(DynamicAdapterCreator).Namespace + ".DynamicAdapters.dll");
			}

			return _Builder;
		}
	}
}
