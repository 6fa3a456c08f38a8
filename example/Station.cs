/*
 * Runs one test from the command line by reflection. It loads the ServiceProgramming assembly,
 * finds the named class marked QTMTestClass and its public instance method returning bool, then
 * creates the test object. Properties marked QTMParameter first get their attribute's
 * DefaultValue, then any Name=Value arguments override them; a name matching both a property and a
 * method parameter sets both. TryConvert handles conversion for defaults and arguments alike. The
 * exit code is 0 for PASS, 1 for FAIL and 2 when the command line is refused.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using QC.QTMDotNetKernelInterface;

namespace Station
{
    /// <summary>
    /// Does the test station's part for one test: Station.exe TestClass TestMethod [Name=Value ...]
    /// creates ServiceProgramming.TestClass, sets its parameters to their defaults and then to the
    /// values given, calls the test and prints PASS or FAIL and the Out parameters.
    /// </summary>
    static class Station
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                return Refuse("usage: Station.exe <TestClass> <TestMethod> [Name=Value ...]");
            }
            // GetType returns null rather than throwing for a missing name, so an unknown class
            // reaches the refusal below.
            Type testClass = Assembly.Load("ServiceProgramming").GetType("ServiceProgramming." + args[0]);
            if (testClass == null || !testClass.IsDefined(typeof(QTMTestClassAttribute), false))
            {
                return Refuse("unknown test class " + args[0]);
            }
            MethodInfo method = testClass.GetMethod(args[1], BindingFlags.Public | BindingFlags.Instance);
            if (method == null || method.ReturnType != typeof(bool))
            {
                return Refuse("unknown test method " + args[1]);
            }

            // The true flag also allows a non-public parameterless constructor.
            object test = Activator.CreateInstance(testClass, true);
            PropertyInfo[] parameters = testClass.GetProperties().Where(p => p.IsDefined(typeof(QTMParameterAttribute), false)).ToArray();
            foreach (PropertyInfo property in parameters)
            {
                object value;
                // A default that is null or fails to convert is skipped, leaving the property's
                // initial value.
                if (TryConvert(Attribute(property).DefaultValue, property.PropertyType, out value))
                {
                    property.SetValue(test, value);
                }
            }

            ParameterInfo[] methodParameters = method.GetParameters();
            // Method arguments start as 0 or false for value types and null otherwise, so the
            // method can be invoked even when none are given.
            object[] arguments = methodParameters.Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            foreach (string pair in args.Skip(2))
            {
                // A split count of 2 keeps any later '=' in the value: "Path=a=b" gives the name
                // "Path" and the value "a=b". A pair with no '=' has length 1 and is refused
                // below.
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                PropertyInfo property = parameters.FirstOrDefault(p => p.Name == nameValue[0]);
                int position = Array.FindIndex(methodParameters, p => p.Name == nameValue[0]);
                object value;
                if (nameValue.Length != 2 || (property == null && position < 0))
                {
                    return Refuse("unknown name " + nameValue[0]);
                }
                if (property != null)
                {
                    if (!TryConvert(nameValue[1], property.PropertyType, out value))
                    {
                        return Refuse("bad value for " + nameValue[0]);
                    }
                    property.SetValue(test, value);
                }
                if (position >= 0)
                {
                    if (!TryConvert(nameValue[1], methodParameters[position].ParameterType, out value))
                    {
                        return Refuse("bad value for " + nameValue[0]);
                    }
                    arguments[position] = value;
                }
            }

            bool passed;
            try
            {
                passed = (bool)method.Invoke(test, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.Message);
                passed = false;
            }
            Console.WriteLine(method.Name + ": " + (passed ? "PASS" : "FAIL"));
            foreach (PropertyInfo property in parameters.Where(p => Attribute(p).ParameterIOType == ParameterIOType.Out))
            {
                Console.WriteLine(property.Name + " = " + property.GetValue(test));
            }
            return passed ? 0 : 1;
        }

        private static QTMParameterAttribute Attribute(PropertyInfo property)
        {
            // Only called for properties that carry the attribute, so element 0 exists.
            return (QTMParameterAttribute)property.GetCustomAttributes(typeof(QTMParameterAttribute), false)[0];
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            if (text == null)
            {
                return false;
            }
            try
            {
                // Enums take a member name or number; other types are parsed with the invariant
                // culture, so "1.5" reads the same on every machine.
                value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }

        private static int Refuse(string message)
        {
            Console.Error.WriteLine(message);
            // Exit code 2 keeps refusals apart from a test's FAIL, which returns 1.
            return 2;
        }
    }
}
