// Stand-in for the CAD host's ProxyDllTemplate.tpl, not the host's own template: the host's
// drawing engine is not rebuilt. Each method prints one line naming itself and the three tokens.
using System;
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        private static void Say(string method)
        {
            Console.WriteLine(method + ": %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }

        public void GetLogicalNames() { Say("GetLogicalNames"); }
        public void GetInputParameters() { Say("GetInputParameters"); }
        public void GetOutputParameters() { Say("GetOutputParameters"); }
        public void Draw() { Say("Draw"); }
    }
}
