/*
 * Emits a new class at run time with one get/set property per requested field, then returns either
 * the type or a fresh instance of it. CompileResultType gets a TypeBuilder in its own run-only
 * dynamic assembly and adds a public parameterless constructor. It then calls CreateProperty once
 * per field and seals the type with CreateType, so properties must all be added before that call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace WMonNet.Components
{
    public static class MyTypeBuilder
    {
        public class Field
        {
            public string Name;
            public Type Type;
        }

        public static object CreateNewObject(string type, IEnumerable<Field> fields)
        {
            var compiledType = CompileResultType(type, fields);
            // Uses the emitted default constructor, so every property starts at its type's
            // default: 0 for numbers, null for strings.
            return Activator.CreateInstance(compiledType);
        }

        public static Type CompileResultType(string type, IEnumerable<Field> fields)
        {
            TypeBuilder tb = GetTypeBuilder(type);
            // A public parameterless constructor that only chains to object's;
            // Activator.CreateInstance in CreateNewObject depends on it.
            ConstructorBuilder constructor = tb.DefineDefaultConstructor(MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName);

            foreach (var field in fields)
                CreateProperty(tb, field.Name, field.Type);

            return tb.CreateType();
        }

        private static TypeBuilder GetTypeBuilder(string type)
        {
            var an = new AssemblyName(type);
            // Each call defines a fresh dynamic assembly named after the type, so compiling twice
            // with the same name gives two distinct types.
            AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            TypeBuilder tb = moduleBuilder.DefineType(type
                                , TypeAttributes.Public |
                                    TypeAttributes.Class |
                                    TypeAttributes.AutoClass |
                                    TypeAttributes.AnsiClass |
                                    TypeAttributes.BeforeFieldInit |
                                    TypeAttributes.AutoLayout
                                , null);
            return tb;
        }

        private static void CreateProperty(TypeBuilder tb, string propertyName, Type propertyType)
        {
            // The backing field is the property name prefixed with an underscore; for a property
            // Temp the getter reads _Temp and the setter stores into it.
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
            MethodBuilder getPropMthdBldr = tb.DefineMethod("get_" + propertyName,
                MethodAttributes.Public |
                MethodAttributes.SpecialName |
                MethodAttributes.HideBySig,
                propertyType, Type.EmptyTypes);
            ILGenerator getIl = getPropMthdBldr.GetILGenerator();

            // Getter body: push this, read the backing field, return it.
            getIl.Emit(OpCodes.Ldarg_0);
            getIl.Emit(OpCodes.Ldfld, fieldBuilder);
            getIl.Emit(OpCodes.Ret);

            MethodBuilder setPropMthdBldr =
                tb.DefineMethod("set_" + propertyName,
                  MethodAttributes.Public |
                  MethodAttributes.SpecialName |
                  MethodAttributes.HideBySig,
                  null, new Type[] { propertyType });

            ILGenerator setIl = setPropMthdBldr.GetILGenerator();
            Label modifyProperty = setIl.DefineLabel();
            Label exitSet = setIl.DefineLabel();

            setIl.MarkLabel(modifyProperty);
            // Setter body: push this and the new value (argument 1), then store the value into the
            // backing field.
            setIl.Emit(OpCodes.Ldarg_0);
            setIl.Emit(OpCodes.Ldarg_1);
            setIl.Emit(OpCodes.Stfld, fieldBuilder);
            setIl.Emit(OpCodes.Nop);

            setIl.MarkLabel(exitSet);
            setIl.Emit(OpCodes.Ret);

            // Binding both accessors makes them a real property visible to reflection, not just
            // two loose methods.
            propertyBuilder.SetGetMethod(getPropMthdBldr);
            propertyBuilder.SetSetMethod(setPropMthdBldr);
        }
    }
}
