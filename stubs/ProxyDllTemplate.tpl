// Stand-in for the proxy template that Subassembly Composer installs beside Civil 3D:
// in place of running the subassembly's XAML, each method writes one line naming it.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        private static void Run(string method)
        {
            System.Console.WriteLine("%SubassemblyClassName_Proxy%." + method + " %XamlFileName_Proxy%.xaml %Version_Proxy%");
        }

        public void Draw() { Run("Draw"); }

        public void GetLogicalNames() { Run("GetLogicalNames"); }

        public void GetInputParameters() { Run("GetInputParameters"); }

        public void GetOutputParameters() { Run("GetOutputParameters"); }
    }
}
