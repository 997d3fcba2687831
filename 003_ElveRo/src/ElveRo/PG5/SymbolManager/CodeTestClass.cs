/*
 * Builds two sample functions, generates their source, then saves them to a fixed path and loads
 * them back. The source is discarded and true is returned regardless; the second function's empty
 * DisplayName and Description are written as empty elements.
 */
namespace ElveRo.PG5.SymbolManager
{
    class CodeTestClass
    {
        static internal bool Test1()
        {
            CodeClass cc = new CodeClass();

            FunctionClass fc = new FunctionClass();
            fc.Name = "Calc";
            fc.Description = "Calculator Process";
            fc.DisplayName = "Calculator1";
            fc.Params.Add(new ParamClass("iStart","int","Start Address","0"));
            fc.CodeString = "ret = iStart;\r\n";
            cc.AddFunction(fc);

            fc = new FunctionClass();
            fc.Name = "Calc1";
            fc.Params.Add(new ParamClass("iStop", "int", "Stop Address", "1"));
            fc.CodeString = "ret = iStop;\r\n";
            cc.AddFunction(fc);

            cc.CreateCode();
            cc.SaveFunctions("D:\\func.xml");
            cc.LoadFunctions("D:\\func.xml");

            return true;
        }
    }
}
