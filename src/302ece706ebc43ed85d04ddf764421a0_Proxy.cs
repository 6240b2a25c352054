/*
 * Wraps a subassembly class that lives in a separately compiled DLL stored next to this assembly.
 * The static constructor decides whether that DLL must be regenerated from a source template in
 * the host application's folder. If so, it fills in the template's placeholders and compiles it
 * with the C# code provider. It then loads the compiled type once and caches one instance and four
 * of its methods in static fields. The public methods forward to that shared instance through
 * reflection, so every object of this class drives the same loaded instance.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace Subassembly
{
    internal class Boeschung_RAL2012
    {
        /// <summary>
        /// Shared by all instances and set only once InitializeMethods has loaded the type.
        /// </summary>
        private static object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;

        static Boeschung_RAL2012()
        {
            // The DLL is looked for beside this assembly, while the template is looked for beside
            // the host executable, so the two folders can differ.
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string dllFile = Path.Combine(exeDir, "302ece706ebc43ed85d04ddf764421a0_Proxy.dll");
            string appDir = Path.GetDirectoryName(Application.ExecutablePath);
            string sourceFile = Path.Combine(appDir, "ProxyDllTemplate.tpl");

            bool needsRebuild = false;

            if (!File.Exists(dllFile))
                needsRebuild = true;
            else
            {
                if (File.Exists(sourceFile))
                {
                    DateTime timeDll = File.GetLastWriteTime(dllFile);
                    DateTime timeSrc = File.GetLastWriteTime(sourceFile);
                    // The DLL is rebuilt only when the template was written after it; without a
                    // template, an existing DLL is used as it is.
                    if (timeDll < timeSrc)
                        needsRebuild = true;
                }
                else
                {
                    // Don't have source template, just continue on to use the old DLL
                }
            }

            if (needsRebuild)
            {
                // If neither the DLL nor the template exists, ReadAllText throws here and type
                // initialization fails.
                string source = File.ReadAllText(sourceFile);
                source = source.Replace("%SubassemblyClassName_Proxy%", "Boeschung_RAL2012");
                source = source.Replace("%XamlFileName_Proxy%", "302ece706ebc43ed85d04ddf764421a0");
                source = source.Replace("%Version_Proxy%", "10.5.604.0");
         
                string[] referencedAssemblies = new string[] {"System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll"};
                // Removing the old DLL first means a failed compile leaves no file behind, so the
                // next run attempts the rebuild again.
                if (File.Exists(dllFile)) File.Delete(dllFile); 
                CompileCodes(source, referencedAssemblies, dllFile);
            }

            InitializeMethods(dllFile);
        }

        private static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly assem = Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw, and the catch wraps that error with the
                // DLL path; GetMethod returns null instead of throwing when a name is not found.
                Type type = assem.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Boeschung_RAL2012", true);
                _DrawMethod = type.GetMethod("Draw");
                _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = type.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
                _subassemblyProxy = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            { throw new ApplicationException("Failed to load the proxy from " + dllFile, ex); }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // Build the parameters for source compilation.
            CompilerParameters cp =  new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            // Generate a class library, not an executable.
            cp.GenerateExecutable = false;

            // Invoke compilation.
            using (Microsoft.CSharp.CSharpCodeProvider codeProvider = new Microsoft.CSharp.CSharpCodeProvider())
            {
				var cr = codeProvider.CompileAssemblyFromSource(cp, sourceCodes);
				if (cr.Errors.HasErrors)
				{
					// Every compiler error is joined into the message, one per line.
					throw new ApplicationException("Failed to compile assembly from source!"+Environment.NewLine+string.Join(Environment.NewLine, cr.Errors.Cast<CompilerError>()));
				}
			}
        }

        public void Draw()
        {
            // Called with no arguments, and any return value is discarded.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
 
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }
 
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
