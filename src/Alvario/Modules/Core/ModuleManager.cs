using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Alvario.Modules.Core
{
    /// <summary>
    /// Manager class to handle modules on module-orientated built applications (eg games).
    /// </summary>
    public static class ModuleManager
    {



        /// <summary>
        /// A dictionary associating a type to the particular module.
        /// </summary>
        static readonly Dictionary<Type, IModule> Modules = new Dictionary<Type, IModule>();

        /// <summary>
        /// Registers a new module.
        /// </summary>
        /// <typeparam name="T">The supertype to be used for associating in the dictionary. Make sure to explicitly use a sufficient type, because the default returned type of such a function will be T which is the specified type. Otherwise you'll get a type-cast exception.</typeparam>
        /// <param name="module">The module to be registered.</param>
        /// <returns>The module.</returns>
        public static T RegisterModule<T>(T module) where T : IModule
        {
            // A duplicate type makes Dictionary.Add throw before OnRegister, so a second module of
            // the same type is neither stored nor registered.
            try
            {
                // The key is the static type argument, not the runtime type; lookups must use that
                // same type.
                Modules.Add(typeof(T), module);
                module.OnRegister();
                Debug.Log("Registered: " + typeof(T));
            }
            catch (Exception e)
            {
                // Simply don't add second time.
                Debug.LogWarning("Module cannot be registered! " + e);
            }
            // The given module is returned even when registration failed.
            return module;
        }

        /// <summary>
        /// Returns a registered module, or `null` if none is registered for the type.
        /// </summary>
        /// <typeparam name="T">Does only return successfully registered modules.</typeparam>
        /// <returns></returns>
        public static T GetModule<T>() where T : IModule
        {
            try
            {
                IModule module;
                // TryGetValue leaves module null when nothing is registered, so the result is null
                // or default for T.
                Modules.TryGetValue(typeof(T), out module);
                // The cast throws if T is only a base of the registered key type and a different
                // module is stored.
                return (T)module;

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unregisters a single module.
        /// </summary>
        /// <typeparam name="T">The type of the module to be unregistered. If this isn't the exact same type as registered, the module won't be unregistered (since Dispose cannot be resolved over this type and the module wouldn't even find the module in the first place).</typeparam>
        public static void UnregisterModule<T>() where T : IModule
        {
            IModule module;
            // Only an exact match on the type used at registration is found.
            if (Modules.TryGetValue(typeof(T), out module))
            {
                Debug.Log("Unregistering " + module);
                // Disposed before removal, so the module is still registered while it cleans up.
                module.Dispose();
                Modules.Remove(typeof(T));
            }
        }
        /// <summary>
        /// Unregisters all modules.
        /// </summary>
        public static void UnregisterAllModules()
        {
            // Keys are copied first because the dictionary cannot be changed while it is
            // enumerated.
            Type[] moduleTypes = Modules.Keys.ToArray();
            Debug.Log("Unregistering all modules");
            // List is being modified, so this is for-instead-of-foreach.
            for (int i = moduleTypes.Length - 1; i >= 0; --i)
            {
                // Modules are disposed in reverse key order.
                Modules[moduleTypes[i]].Dispose();
                Modules.Remove(moduleTypes[i]);
            }
            // Shouldn't be necessary, but one shoot afterwards won't hurt. ;)
            Modules.Clear();
        }
        /// <summary>
        /// Calls OnGameInitialized on all modules registered - has to be called when the configurations have been loaded to prevent early references to not configured modules.
        /// </summary>
        public static void OnFinishLoading()
        {
            // No module may register or unregister another module during this loop, since that
            // changes the dictionary while it is enumerated.
            foreach (KeyValuePair<Type, IModule> kvp in Modules)
            {
                kvp.Value.OnGameInitialized();
            }
        }
    }
}
