// Stand-in of the POS front program (the host of the plug-in, not rebuilt here): it does the host's part and no more.
// Usage: mono Resto.Front.Stub.exe <plug-in assembly> <front model .json>
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Resto.CashServer.Plugins;
using Resto.CashServer.Services;

namespace Resto.CashServer.Plugins
{
    public class PluginEnvironment
    {
        public string PluginDirectory { get; set; }
    }

    public interface ICashServerPluginContext : IDisposable
    {
        void InitContext(PluginEnvironment pluginEnvironment);
        void AfterModelsCreated(IServiceProvider serviceProvider);
        void AfterServerStarted();
    }
}

namespace Resto
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Resto.Front.Stub.exe <plug-in assembly> <front model .json>");
                Environment.Exit(2);
            }

            ServiceFactory.Load(args[1]);
            var assembly = Assembly.LoadFrom(args[0]);
            var type = assembly.GetTypes().First(x => typeof(ICashServerPluginContext).IsAssignableFrom(x) && !x.IsAbstract);
            var plugin = (ICashServerPluginContext)Activator.CreateInstance(type);

            plugin.InitContext(new PluginEnvironment { PluginDirectory = System.IO.Path.GetDirectoryName(assembly.Location) });
            plugin.AfterModelsCreated(new ServiceProvider());
            plugin.AfterServerStarted();
            Console.WriteLine("Front started with plug-in " + type.FullName);
            Thread.Sleep(Timeout.Infinite);
        }

        private class ServiceProvider : IServiceProvider
        {
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(ServiceFactory.Instance) ? ServiceFactory.Instance : null;
        }
    }
}
