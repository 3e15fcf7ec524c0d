using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace eyeRelax
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The assembly name is cut at the first comma and its dots become underscores to match
            // the resource key, so "MouseKeyboardActivityMonitor, Version=..." looks up
            // "MouseKeyboardActivityMonitor".
            string dllName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");

            dllName = dllName.Replace(".", "_");

            // Satellite resource requests return null so the runtime falls back to its normal
            // lookup.
            if (dllName.EndsWith("_resources")) return null;

            ResourceManager rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", Assembly.GetExecutingAssembly());

            byte[] bytes = (byte[])rm.GetObject(dllName);

            return bytes == null ? null : Assembly.Load(bytes);
        }
    }
}
