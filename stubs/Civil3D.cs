// Stand-in for AutoCAD Civil 3D, the host that loads a subassembly:
// loads the assembly, creates the named class and calls each named method in turn.
using System;
using System.Reflection;

class Civil3D
{
    static void Main(string[] args)
    {
        Type type = Assembly.LoadFrom(args[0]).GetType(args[1], true);
        object subassembly = Activator.CreateInstance(type);
        for (int i = 2; i < args.Length; i++)
            type.GetMethod(args[i]).Invoke(subassembly, null);
    }
}
