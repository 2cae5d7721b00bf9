// Stand-in for Silverlight's System.Windows.Deployment. No UI thread runs here: each thread that
// asks gets a deployment of its own, whose Dispatcher is that thread's, so CheckAccess holds and
// work meant for the UI thread runs at once on the caller's. Its Parts are the assemblies loaded in
// the application domain; a part hands on an assembly whose GetTypes lists the types that load
// (on Mono, the types that derive from WPF's presentation types do not), so that type and MEF
// discovery over the parts works.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows
{
    public class Deployment : DependencyObject
    {
        [ThreadStatic]
        private static Deployment current;

        public static Deployment Current
        {
            get
            {
                // Mono's DispatcherObject finds its Dispatcher by thread, and a thread has none
                // until one is asked for; WPF's creates it in the constructor.
                _ = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                return current ?? (current = new Deployment());
            }
        }

        /// <summary>
        /// The dispatcher of the deployment's thread, as Silverlight's whose BeginInvoke takes an Action.
        /// </summary>
        public new DeploymentDispatcher Dispatcher
        {
            get { return new DeploymentDispatcher(base.Dispatcher); }
        }

        /// <summary>
        /// One part for each assembly loaded now, named by its file name as in a package manifest.
        /// </summary>
        public IEnumerable<AssemblyPart> Parts
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .Select(a => new AssemblyPart { Source = a.GetName().Name + ".dll", Assembly = LoadableTypesAssembly.Of(a) }).ToArray();
            }
        }
    }

    /// <summary>
    /// An assembly some of whose types cannot load or be read: GetTypes lists the others. Every
    /// other member answers as the assembly itself does.
    /// </summary>
    internal sealed class LoadableTypesAssembly : Assembly
    {
        private static readonly Dictionary<Assembly, Assembly> Loadable = new Dictionary<Assembly, Assembly>();

        private readonly Assembly _assembly;
        private readonly Type[] _types;

        private LoadableTypesAssembly(Assembly assembly, Type[] types)
        {
            _assembly = assembly;
            _types = types;
        }

        /// <summary>
        /// The assembly itself when all its types load and can be read, else one that lists those
        /// that can. The members of a type that name a presentation type cannot be read where WPF's
        /// presentation assemblies are missing, so in an assembly that references them each type
        /// is read through, as MEF reads a part.
        /// </summary>
        internal static Assembly Of(Assembly assembly)
        {
            lock (Loadable)
            {
                Assembly result;
                if (!Loadable.TryGetValue(assembly, out result))
                {
                    Type[] types;
                    bool complete = true;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                        complete = false;
                    }
                    if (assembly.GetReferencedAssemblies().Any(n => n.Name == "PresentationCore" || n.Name == "PresentationFramework"))
                    {
                        // Judged after all types are read, since reading them fails some classes.
                        var readable = types.Where(CanBeRead).ToArray().Where(FieldsSetUp).ToArray();
                        complete &= readable.Length == types.Length;
                        types = readable;
                    }
                    result = complete ? assembly : new LoadableTypesAssembly(assembly, types);
                    Loadable.Add(assembly, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Asking for an attribute that a member lacks makes Mono read the member's signature.
        /// </summary>
        private sealed class NotAppliedAttribute : Attribute
        {
        }

        /// <summary>
        /// Mono answers null for the base of a class whose base cannot load.
        /// </summary>
        private static bool Loads(Type type)
        {
            while (type.BaseType != null)
                type = type.BaseType;
            return type == typeof(object) || type.IsInterface || type.IsPointer;
        }

        private static bool CanBeRead(Type type)
        {
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            try
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    foreach (var member in t.GetMembers(declared))
                    {
                        member.IsDefined(typeof(NotAppliedAttribute), false);
                        var field = member as FieldInfo;
                        if (field != null && !Loads(field.FieldType))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether Mono sets up the classes of the fields of a type and of its bases. Reading the types
        /// fails some classes (Row, whose base RowBase has a CellsPanel), and a class with a field of a
        /// failed class fails when Mono lays it out (RowExpansionChangedEventArgs with its Row).
        /// </summary>
        private static bool FieldsSetUp(Type type)
        {
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            try
            {
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var field in t.GetFields(declared))
                        field.FieldType.GetFields(declared);
                return true;
            }
            catch (Exception e) when (e is IOException || e is TypeLoadException)
            {
                return false;
            }
        }

        public override Type[] GetTypes() { return (Type[])_types.Clone(); }
        public override Type[] GetExportedTypes() { return _types.Where(t => t.IsVisible).ToArray(); }
        public override bool ReflectionOnly { get { return false; } }
        public override string FullName { get { return _assembly.FullName; } }
        public override string Location { get { return _assembly.Location; } }
        public override string CodeBase { get { return _assembly.CodeBase; } }
        public override Module ManifestModule { get { return _assembly.ManifestModule; } }
        public override AssemblyName GetName() { return _assembly.GetName(); }
        public override AssemblyName GetName(bool copiedName) { return _assembly.GetName(copiedName); }
        public override Type GetType(string name) { return _assembly.GetType(name); }
        public override Type GetType(string name, bool throwOnError) { return _assembly.GetType(name, throwOnError); }
        public override Type GetType(string name, bool throwOnError, bool ignoreCase) { return _assembly.GetType(name, throwOnError, ignoreCase); }
        public override object[] GetCustomAttributes(bool inherit) { return _assembly.GetCustomAttributes(inherit); }
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) { return _assembly.GetCustomAttributes(attributeType, inherit); }
        public override bool IsDefined(Type attributeType, bool inherit) { return _assembly.IsDefined(attributeType, inherit); }
        public override IList<CustomAttributeData> GetCustomAttributesData() { return _assembly.GetCustomAttributesData(); }
        public override string[] GetManifestResourceNames() { return _assembly.GetManifestResourceNames(); }
        public override Stream GetManifestResourceStream(string name) { return _assembly.GetManifestResourceStream(name); }
        public override Stream GetManifestResourceStream(Type type, string name) { return _assembly.GetManifestResourceStream(type, name); }
        public override ManifestResourceInfo GetManifestResourceInfo(string resourceName) { return _assembly.GetManifestResourceInfo(resourceName); }
        public override Assembly GetSatelliteAssembly(CultureInfo culture) { return _assembly.GetSatelliteAssembly(culture); }
        public override AssemblyName[] GetReferencedAssemblies() { return _assembly.GetReferencedAssemblies(); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || _assembly.Equals(o); }
        public override int GetHashCode() { return _assembly.GetHashCode(); }
        public override string ToString() { return _assembly.ToString(); }
    }
}
