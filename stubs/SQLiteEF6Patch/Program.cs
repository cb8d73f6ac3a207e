// Stand-in for a System.Data.SQLite.EF6 build made for System.Data.SQLite 2.0.4 (none is served):
// rewrites the 1.0.115.5 provider in place after each build.
//  - its call of the internal SQLiteConnection.ParseConnectionString(string, bool, bool) gains the 4th "bool strict" (false) that 2.0.4 takes;
//  - its SQL text last_rows_affected() becomes sqlite's changes().
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace SQLiteEF6Patch
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string path = args[0];
            var module = ModuleDefinition.ReadModule(new MemoryStream(File.ReadAllBytes(path)));
            int changes = 0;
            foreach (var method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var il = method.Body.GetILProcessor();
                foreach (var instruction in method.Body.Instructions.ToList())
                {
                    var called = instruction.Operand as MethodReference;
                    if (called != null && called.Name == "ParseConnectionString" && called.Parameters.Count == 3)
                    {
                        var fixedCall = new MethodReference(called.Name, called.ReturnType, called.DeclaringType) { HasThis = called.HasThis };
                        foreach (var parameter in called.Parameters)
                            fixedCall.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
                        fixedCall.Parameters.Add(new ParameterDefinition(module.TypeSystem.Boolean));
                        il.InsertBefore(instruction, il.Create(OpCodes.Ldc_I4_0));
                        instruction.Operand = fixedCall;
                        changes++;
                    }
                    var text = instruction.Operand as string;
                    if (text != null && text.Contains("last_rows_affected()"))
                    {
                        instruction.Operand = text.Replace("last_rows_affected()", "changes()");
                        changes++;
                    }
                }
            }
            if (changes > 0)
                module.Write(path);
            Console.WriteLine("SQLiteEF6Patch: {0} change(s) in {1}", changes, path);
            return 0;
        }
    }
}
