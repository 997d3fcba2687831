using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;
using ElveRo.PG5.PropertyScript;

namespace ElveRo.PG5.SymbolManager
{
    /// <summary>
    /// Compiles the generated source into an in-memory assembly. Every failure comes back as null,
    /// with details only in the trace.
    /// </summary>
    class PropertyScriptCompiler
    {
         private string[] references =
    {
        "System.dll",
        "System.Xml.dll",
        "System.Data.dll",
        "System.Windows.Forms.dll",
        "LanverexLib52.dll"
    };

        private String sName;

        /// <summary>
        /// Initialize the object and set the compile option
        /// </summary>
        public PropertyScriptCompiler()
        {
            this.sName = String.Empty;
            // Index 4 must stay the local library: the assembly that holds LanverexLib, by its full
            // path, so compilation does not depend on the current directory.
            references[4] = typeof(LanverexLib).Assembly.Location;
        }

        /// <summary>
        /// Compile code in memory. The code must be in C#.
        /// </summary>
        /// <param name="sCode"></param>
        public Assembly Compile(String sCode)
        {
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerParameters options = new CompilerParameters();
                // The assembly is loaded into the current AppDomain and stays loaded; each call
                // adds another.
                options.GenerateInMemory = true;
                options.TreatWarningsAsErrors = false;
                options.WarningLevel = 4;
                options.ReferencedAssemblies.AddRange(references);

                CompilerResults result = null;

                try
                {
                    result = provider.CompileAssemblyFromSource(options, sCode);
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLineIf(
                        PS_Global.PS_Switch.TraceError,
                        string.Format("Error : '{0}' compilation error",this.Name)
                    );
                    return null;
                }

                if (result != null)
                {
                    // Errors also holds warnings: only real errors make this return null.
                    if (!result.Errors.HasErrors)
                    {
                        return result.CompiledAssembly;
                    }
                    else
                    {
                        foreach (CompilerError error in result.Errors)
                        {
                            System.Diagnostics.Trace.WriteLineIf(
                                PS_Global.PS_Switch.TraceError,
                                String.Format("Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}", this.Name, error.Line, error.Column, error.ErrorNumber, error.ErrorText)
                                );
                        }
                    }
                }
                return null;
            }
        }

        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }
    }

}
