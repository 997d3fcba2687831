/*
 * Runs functions of a compiled script assembly by name. SetClassAssembly must be called first to
 * find the Script.UserScript type that CodeClass.CreateCode generates. RunCode then invokes a
 * public static method of that type through reflection and returns its int result, or -1 on any
 * failure. Name only labels the trace messages.
 */
using System;
using System.Reflection;
using ElveRo.PG5.PropertyScript;

namespace ElveRo.PG5.SymbolManager
{
    class PropertyScritpRunner
    {
        private Assembly assembly;
        private Type scriptType;
        private String sName;

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyScritpRunner()
        {
            assembly = null;
            scriptType = null;
            this.sName = String.Empty;
        }

        /// <summary>
        /// Set to load the code from memory
        /// </summary>
        public void SetClassAssembly(Assembly assembly)
        {
            this.assembly = assembly;
            try
            {
                // Assembly.GetType returns null rather than throwing when the type is absent; a
                // null assembly throws here and is caught below.
                this.scriptType = this.assembly.GetType("Script.UserScript");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(
                        PS_Global.PS_Switch.TraceError,
                        String.Format("Error: '{0}' getting the type of the assembly failed ({1}).", this.sName, ex.Message)
                    );
                this.scriptType = null;
            }
        }

        /// <summary>
        /// The function of the class to run.
        /// </summary>
        /// <param name="sFunction"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public int RunCode(String sFunction, object[] arguments)
        {
            int retVal;
            Object result;

            if (null != this.scriptType)
            {
                result = null;
                try
                {
                    // Arguments must match the method's parameters in count and type; an exception
                    // thrown inside the script arrives wrapped in TargetInvocationException and is
                    // logged by the catch.
                    result = this.scriptType.InvokeMember(sFunction, BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, arguments);
                    retVal = (int)result;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLineIf(
                         PS_Global.PS_Switch.TraceError,
                        String.Format("Error: run validation failed for '{0}' ({1}).", this.sName, ex.Message)
                    );
                    // A generated function also returns -1 when its code leaves ret unset, so both
                    // cases give the same result.
                    retVal = -1;
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(
                        PS_Global.PS_Switch.TraceError,
                        String.Format("Error: run validation failed for '{0}' (script type is not set).", this.sName)
                    );
                return -1;
            }
            return retVal;
        }

        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }
    }
}
