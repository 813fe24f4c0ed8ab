using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
namespace Subassembly
{ 
    internal class RStO12_Tafel_3_Zeile_1_V2020_1
    {
        #region Subassembly Fields

        private static System.Object _subassemblyProxy = null;
        private static MethodInfo _DrawMethod = null;
        private static MethodInfo _GetLogicalNamesMethod = null;
        private static MethodInfo _GetInputParametersMethod = null;
        private static MethodInfo _GetOutputParametersMethod = null;

        #endregion

        #region Static Constructor 

        /// <summary>
        /// Runs once per app domain. If the DLL exists but the template is missing, the existing
        /// DLL is loaded as it is.
        /// </summary>
        static RStO12_Tafel_3_Zeile_1_V2020_1()
        {
            //work out the dll file path and the template file path
            string executingFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The DLL sits beside this assembly, while the template is looked up beside the host
            // executable. These two folders can differ.
            string dllPath = System.IO.Path.Combine(executingFolder, "e8dc00f3afb34775999fa7d97b21e799_Proxy.dll");
            string templateExeFolder = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            string templatePath = System.IO.Path.Combine(templateExeFolder, "ProxyDllTemplate.tpl");

            bool shouldRecompileDll = false;
            // If both the DLL and the template are missing, the rebuild path still runs and
            // ReadAllText throws. The exception leaves the static constructor as a
            // TypeInitializationException.
            if (!System.IO.File.Exists(dllPath))
                shouldRecompileDll = true;
            else if (System.IO.File.Exists(templatePath))
            {
                DateTime dllWriteTime = System.IO.File.GetLastWriteTime(dllPath);
                DateTime templateWriteTime = System.IO.File.GetLastWriteTime(templatePath);
                // Strict less-than, so equal timestamps keep the existing DLL and skip the
                // rebuild.
                if (dllWriteTime < templateWriteTime)
                    shouldRecompileDll = true;
            }

            if (shouldRecompileDll)
            {
                //read all codes from the template file
                string sourceCodesToCompiler = File.ReadAllText(templatePath);
                //replace the file name of the subassembly
                sourceCodesToCompiler = sourceCodesToCompiler.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_3_Zeile_1_V2020_1");
                // Replace is ordinal and case-sensitive, so these tokens must match the template's
                // text exactly.
                sourceCodesToCompiler = sourceCodesToCompiler.Replace("%XamlFileName_Proxy%", "e8dc00f3afb34775999fa7d97b21e799");
                sourceCodesToCompiler = sourceCodesToCompiler.Replace("%Version_Proxy%", "13.0.1361.0");

                //work out the assemblies referenced based on the subassembly
                List<string> assembliesReferenced = new List<string> { 
                    "System.Windows.Forms.dll" 
                    , "Microsoft.CSharp.dll"
                    , "System.dll"
                };

                //delete the old file if it exists
                if (System.IO.File.Exists(dllPath))
                    System.IO.File.Delete(dllPath);
                //compile to dll
                CompileCodes(sourceCodesToCompiler, assembliesReferenced.ToArray(), dllPath);
            }

            //load methods defined by the user
            InitializeMethods(dllPath);
        }

        private static void InitializeMethods(string dllFile)
        {
            // Any failure is rethrown with its cause, so the static constructor fails with it
            // instead of leaving the fields null.
            try
            {
                Assembly assem = Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw here instead of returning null, so the
                // catch below handles it.
                Type t = assem.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_3_Zeile_1_V2020_1", true);
                _DrawMethod = t.GetMethod("Draw");
                _GetLogicalNamesMethod = t.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = t.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = t.GetMethod("GetOutputParameters");
                _subassemblyProxy = Activator.CreateInstance(t);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to load the proxy from " + dllFile, ex);
            }
        }

        //Parameters: sourceCodes -- string to be compiled; outputDLLPath -- string contains the path of output dll
        //Function: compile string into DLL file
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            //initialize the compiler
            System.CodeDom.Compiler.CompilerParameters cps = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
            // The DLL is written to outputDLLPath. The third constructor argument only turns on
            // debug information.
            cps.GenerateExecutable = false;


            using (Microsoft.CSharp.CSharpCodeProvider csCompiler = new Microsoft.CSharp.CSharpCodeProvider())
            {
                //start compiling
                System.CodeDom.Compiler.CompilerResults cr = csCompiler.CompileAssemblyFromSource(cps, sourceCodes);

                //generate error messages
                if (cr.Errors.HasErrors)
                {
                    // Thrown from the static constructor, this makes the class unusable for the
                    // rest of the app domain.
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, cr.Errors.Cast<System.CodeDom.Compiler.CompilerError>()));
                }
            }
        }

        #endregion

        #region Subassembly Methods 

        public void Draw()
        {
            // Passing null for the arguments requires a parameterless instance method. Any return
            // value is discarded.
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

        #endregion

    }
}
