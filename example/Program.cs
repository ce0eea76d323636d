// Does the COM caller's part, as there is no COM here: creates the class whose ProgId is
// "Obrovik.WebManager" and calls the public method named by the first argument, late-bound, with
// the other arguments (text, or a bool where the parameter is one; optional ones left out take
// their defaults), then prints what it returns.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Obrovik.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example METHOD [ARGUMENT...]");
                return 2;
            }
            Console.WriteLine(Call(args[0], args.Skip(1).ToArray()));
            return 0;
        }

        public static object Call(string strMethod, params string[] args)
        {
            Type type = Assembly.Load("Obrovik").GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "Obrovik.WebManager");
            object objManager = Activator.CreateInstance(type);
            MethodInfo method = type.GetMethod(strMethod);
            if (method == null)
            {
                throw new MissingMethodException(type.FullName, strMethod);
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i < args.Length)
                {
                    values[i] = parameters[i].ParameterType == typeof(bool) ? bool.Parse(args[i]) : args[i];
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    throw new ArgumentException("missing argument: " + parameters[i].Name);
                }
            }
            return method.Invoke(objManager, values);
        }
    }
}
