using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Mono has no WPF, so a class whose fields are of a WPF type (DailyMeetingModel's BitmapImage, a
    /// view model's Window field) cannot even load there. Register answers the load of those WPF
    /// assemblies with empty classes of the listed names: such classes load, and any WPF member that
    /// is actually called still throws. It is registered when the test assembly loads, before any
    /// test can make Mono give up on those assemblies for good.
    /// </summary>
    public static class WpfTypeStandIns
    {
        static readonly Dictionary<string, string[]> Types = new Dictionary<string, string[]>
        {
            ["PresentationCore"] = new[] { "System.Windows.Media.Imaging.BitmapImage" },
            ["PresentationFramework"] = new[] { "System.Windows.Window", "System.Windows.Data.ListCollectionView", "System.Windows.Controls.Button",
                "System.Windows.Controls.ListBox", "System.Windows.FrameworkElement", "System.Windows.Markup.IStyleConnector" },
        };
        // Members that code run here names on a path it does not take (ItemInspectionDataModel's
        // InspectDate setter and its message box, ItemTypeViewModel's Edit and its form): they exist,
        // so that code compiles, and throw.
        static readonly Dictionary<string, (string Name, Type Returns, Type[] Args)[]> Members = new Dictionary<string, (string, Type, Type[])[]>
        {
            ["System.Windows.Window"] = new[] { ("ShowDialog", typeof(bool?), Type.EmptyTypes) },
            ["System.Windows.FrameworkElement"] = new[] { ("set_DataContext", typeof(void), new[] { typeof(object) }) },
        };
        // An interface a form implements (ItemDetailViewModel's manufacturer popup: IStyleConnector), with its
        // Connect, so the form's class, and the view model holding one in a field, load.
        const string StyleConnector = "System.Windows.Markup.IStyleConnector";
        static readonly Dictionary<string, Assembly> Built = new Dictionary<string, Assembly>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        public static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name);
                if (!Types.TryGetValue(name.Name, out var types)) return null;
                if (Built.TryGetValue(name.Name, out var done)) return done;
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name.Name) { Version = name.Version }, AssemblyBuilderAccess.Run);
                var module = assembly.DefineDynamicModule(name.Name);
                foreach (var type in types)
                {
                    var builder = module.DefineType(type, type == StyleConnector ? TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract : TypeAttributes.Public | TypeAttributes.Class);
                    if (type == StyleConnector)
                        builder.DefineMethod("Connect", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot | MethodAttributes.HideBySig,
                            typeof(void), new[] { typeof(int), typeof(object) });
                    if (Members.TryGetValue(type, out var members))
                        foreach (var (member, returns, args) in members)
                        {
                            var il = builder.DefineMethod(member, MethodAttributes.Public, returns, args).GetILGenerator();
                            il.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(Type.EmptyTypes));
                            il.Emit(OpCodes.Throw);
                        }
                    builder.CreateType();
                }
                return Built[name.Name] = assembly;
            };
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>net48 lacks it; the compiler only needs the name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
