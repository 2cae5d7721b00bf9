/*
 * Builds record types at run time with Reflection.Emit. GenerateDynamicDataTypeBuilder creates a
 * public DynamicRecord type that derives from DynamicClassBase, each call in a new run-only
 * dynamic assembly. GenerateDynamicProperty is then called once per field to add a private backing
 * field and a public read/write property over it. The builder must be finished with CreateType
 * after all properties are added before the type can be instantiated.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace Synetors.Reports.Engine.Data
{
	internal static class DynamicDataTypeHelper
	{
		public static TypeBuilder GenerateDynamicDataTypeBuilder()
		{
			var assemblyName = new AssemblyName {Name = "dataAssembly"};
			// AssemblyBuilderAccess.Run keeps the generated assembly in memory only; it cannot be
			// saved.
			AssemblyBuilder assemblyBuilder = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("dataModule");
			var typeBuilder = moduleBuilder.DefineType("DynamicRecord", TypeAttributes.Public, typeof (DynamicClassBase));
			return typeBuilder;
		}

		public static void GenerateDynamicProperty(TypeBuilder typeBuilder, string fieldName, Type fieldType)
		{
			/////////////////////////////////////////////////////////////////////////////////
			DataContract.NotNull(typeBuilder, "typeBuilder");
			DataContract.NotNull(fieldName, "fieldName");
			DataContract.NotNull(fieldType, "fieldType");
			/////////////////////////////////////////////////////////////////////////////////

			FieldBuilder privateFieldBuilder = typeBuilder.DefineField("_" + fieldName, fieldType, FieldAttributes.Private);
			PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(fieldName, PropertyAttributes.None, fieldType, new Type[] { fieldType });
			
            // Each getter is named get_ plus the property name, so every property on one type
            // has its own accessor.
            MethodBuilder getterBuilder = typeBuilder.DefineMethod("get_" + fieldName, MethodAttributes.Public | MethodAttributes.HideBySig, fieldType, Type.EmptyTypes);
			ILGenerator getterILGenerator = getterBuilder.GetILGenerator();
			// Getter IL loads this, reads the backing field and returns its value.
			getterILGenerator.Emit(OpCodes.Ldarg_0);
			getterILGenerator.Emit(OpCodes.Ldfld, privateFieldBuilder);
			getterILGenerator.Emit(OpCodes.Ret);
			
            // Each setter is named set_ plus the property name, so two fields of the same type
            // still give two distinct methods.
            MethodBuilder setterBuilder = typeBuilder.DefineMethod("set_" + fieldName, MethodAttributes.Public | MethodAttributes.HideBySig, null, new Type[] { fieldType });
			ILGenerator setterILGenerator = setterBuilder.GetILGenerator();
			// Setter IL loads this and the value argument, then stores the value in the backing
			// field.
			setterILGenerator.Emit(OpCodes.Ldarg_0);
			setterILGenerator.Emit(OpCodes.Ldarg_1);
			setterILGenerator.Emit(OpCodes.Stfld, privateFieldBuilder);
			setterILGenerator.Emit(OpCodes.Ret);

			// Linking the accessors makes them the property's get and set methods for reflection,
			// which is what DynamicClassBase.ToString enumerates.
			propertyBuilder.SetGetMethod(getterBuilder);
			propertyBuilder.SetSetMethod(setterBuilder);
		}
	}
}
