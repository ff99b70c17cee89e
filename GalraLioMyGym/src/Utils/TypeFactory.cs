using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace GalraLio.MyGym.Utils
{
    public static class TypeFactory
    {
        private static Dictionary<string, ModuleBuilder> builders = new Dictionary<string, ModuleBuilder>();

        private static AssemblyBuilder AssemblyBuilder;

        /// <summary>
        /// Defines and builds an empty public subclass of baseType at runtime. Modules are cached
        /// by name inside one shared run-only assembly. Defining the same type name twice in a
        /// module throws. This needs a runtime that supports Reflection.Emit.
        /// </summary>
        public static Type CreateType(string name, Type baseType, string moduleName = "Module")
        {
            if (!builders.TryGetValue(moduleName, out var _module))
            {
                if (AssemblyBuilder == null)
                    AssemblyBuilder = System.Reflection.Emit.AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Assembly"), AssemblyBuilderAccess.Run);
                _module = AssemblyBuilder.DefineDynamicModule(moduleName);

                builders.Add(moduleName, _module);
            }

            TypeBuilder builder = _module.DefineType(name, TypeAttributes.Public, baseType);
            return builder.CreateType();
        }
    }
}
