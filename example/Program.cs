// Example host, a stand-in for the CAD host: it loads the plug-in's assembly, creates the
// plug-in class by its full name and calls its four methods once each.
using System;
using System.Reflection;

namespace ExampleHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(args[0]);
            Type type = plugin.GetType("Subassembly.RStO12_Tafel_3_Zeile_1_V2020_1", true);
            object subassembly = Activator.CreateInstance(type);
            foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                type.GetMethod(method).Invoke(subassembly, null);
        }
    }
}
