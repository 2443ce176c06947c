/*
 * Compiles one C# source file in memory and runs it. The compiler references core framework
 * assemblies plus every .dll in the application's bin folder. The class named after the file is
 * then instantiated, and its public Main is invoked.
 */
using System;
using System.Text;
using System.CodeDom.Compiler;
using System.Reflection;
using System.IO;
namespace Meta.Platform.CodeAnalysis
{
    public class CodeScript
    {
        private string fileName;
        public CodeScript(string file)
        {
            fileName = file;
        }

        public void Execute()
        {
            CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");
            CompilerParameters param = new CompilerParameters();
            param.GenerateExecutable = false;			//是否可执行文件
            param.GenerateInMemory = true;					// 是否直接生成内存中 默认false
            param.ReferencedAssemblies.Add("System.dll");	//动态添加引用的程序集文件
            param.ReferencedAssemblies.Add("System.Xml.dll");
            param.ReferencedAssemblies.Add("System.Data.dll");
            param.ReferencedAssemblies.Add("System.Web.dll");
            // Every .dll file directly under bin is added, so script code can use the
            // application's own assemblies; subfolders are not searched.
            string dir = AppDomain.CurrentDomain.BaseDirectory + "bin/";

            if (Directory.Exists(dir))
            {
                string[] dlls = Directory.GetFiles(dir);
                foreach (string dll in dlls)
                {
                    if (Path.GetExtension(dll).ToLower() == ".dll")
                    {
                        try
                        {
                            param.ReferencedAssemblies.Add(dll);
                        }
                        catch { }
                    }
                }
            }
            CompilerResults result = provider.CompileAssemblyFromFile(param, fileName);
            if (result.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder();
                foreach (CompilerError _error in result.Errors)
                {
                    sb.Append(_error.ToString());
                    sb.Append(Environment.NewLine);
                }
                // All compiler errors are joined, one per line, into a single exception message,
                // and nothing is run.
                throw new Exception(sb.ToString());
            }
            Assembly assembly = result.CompiledAssembly;
            Type[] types = assembly.GetTypes();
            // The type name must equal the file name without its extension, matched ignoring case,
            // and a missing type throws. For example, Setup.cs needs a class Setup outside any
            // namespace, with a public parameterless constructor.
            Type t = assembly.GetType(Path.GetFileNameWithoutExtension(fileName), true, true);
            object instance = Activator.CreateInstance(t);
            // Main must be public and take no parameters, since it is invoked with an empty
            // argument array.
            MethodInfo m = t.GetMethod("Main");
            m.Invoke(instance, new object[0]);   
        }
    }
}
