/*
 * Assigns delegates to the fields of a type found by metadata token in this assembly's manifest
 * module, which the static constructor captures before the first call.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    internal class DelegateCacheStore
    {
        internal delegate void CachedAnonymousMethodDelegate1(object o);
        internal static global::System.Reflection.Module module;

        /// <summary>
        /// Adds 0x02000000 to form a TypeDef token; each public field of that type gets a delegate
        /// bound to the method resolved from the field's token plus 0x06000000.
        /// </summary>
        internal static void __Initialize__DelegateCache(int typemdt)
        {
            global::System.Type type = module.ResolveType(typemdt + 0x02000000);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                System.Reflection.FieldInfo fi = fields[i];
                System.Reflection.MethodInfo method = (System.Reflection.MethodInfo)module.ResolveMethod(fi.MetadataToken + 0x06000000);
                fi.SetValue(null, global::System.Delegate.CreateDelegate(type, method));
            }
        }

        static DelegateCacheStore()
        {
            module = typeof(DelegateCacheStore).Assembly.ManifestModule;
        }
    }
}
