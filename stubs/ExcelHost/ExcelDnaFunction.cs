// Stand-in for the Excel-DNA runtime's registration: a public static method of the add-in as an EPPlus worksheet function,
// its arguments converted by Excel-DNA's rules, an exception turned into what the add-in's handler returns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing;
using OfficeOpenXml.FormulaParsing.Excel.Functions;
using OfficeOpenXml.FormulaParsing.ExpressionGraph;
using OfficeOpenXml.FormulaParsing.ExpressionGraph.FunctionCompilers;

namespace ExcelHost
{
    public class ExcelDnaFunction : ExcelFunction
    {
        readonly MethodInfo method;

        public ExcelDnaFunction(MethodInfo method)
        {
            this.method = method;
        }

        /// <summary>
        /// Every public static method of the add-in's public types, under its own name, and the compiler of their calls.
        /// </summary>
        public static IFunctionModule Of(Assembly addIn)
        {
            var module = new Module();
            foreach (MethodInfo m in addIn.GetExportedTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(m => !m.IsSpecialName && !m.IsGenericMethod))
                module.Functions[m.Name] = new ExcelDnaFunction(m);
            module.CustomCompilers[typeof(ExcelDnaFunction)] = new Compiler();
            return module;
        }

        class Module : FunctionsModule { }

        [ThreadStatic]
        static ExcelDnaFunction called;

        /// <summary>
        /// EPPlus asks this of the function a call names just before it compiles the call: the compiler takes the function from here.
        /// </summary>
        public override bool IsLookupFuction
        {
            get { called = this; return false; }
        }

        /// <summary>
        /// Compiles a call's arguments as EPPlus does, but an argument left empty between commas is ExcelMissing, as in Excel-DNA
        /// (EPPlus hands null for it, as for a reference to an empty cell, which stays ExcelEmpty).
        /// </summary>
        class Compiler : FunctionCompiler
        {
            public Compiler() : base(new ExcelDnaFunction(null), ParsingContext.Create()) { }   // EPPlus's base wants them; each call's own function is taken at its compile

            public override CompileResult Compile(IEnumerable<Expression> children)
            {
                ExcelDnaFunction function = called;
                var args = new List<FunctionArgument>();
                foreach (Expression child in children)
                    if (child.HasChildren)
                        BuildFunctionArguments(child.Compile(), args);
                    else
                        args.Add(new FunctionArgument(ExcelMissing.Value));
                return function.Execute(args, Context);
            }
        }

        public override CompileResult Execute(IEnumerable<FunctionArgument> arguments, ParsingContext context)
        {
            var args = arguments.ToList();
            ParameterInfo[] parameters = method.GetParameters();
            object result;
            try
            {
                var values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = Convert(i < args.Count ? args[i].Value : ExcelMissing.Value, parameters[i].ParameterType);
                result = method.Invoke(null, values);
            }
            catch (Exception ex)
            {
                result = ExcelIntegration.HandleUnhandledException(ex is TargetInvocationException ? ex.InnerException : ex);
            }
            switch (result)
            {
                case DateTime d: return new CompileResult(d.ToOADate(), DataType.Decimal);
                case string s: return new CompileResult(s, DataType.String);
                case bool b: return new CompileResult(b, DataType.Boolean);
                case double[] a: return new CompileResult(a, DataType.Enumerable);
                case ExcelError _: return new CompileResult(eErrorType.Value);
                case null: return CompileResult.Empty;
                default: return new CompileResult(System.Convert.ToDouble(result, CultureInfo.InvariantCulture), DataType.Decimal);
            }
        }

        /// <summary>
        /// An argument as Excel-DNA hands it to a parameter of the given type.
        /// </summary>
        public static object Convert(object arg, Type type)
        {
            List<object> items = Items(arg);
            if (type == typeof(double[]))
                return items.Select(v => v is ExcelMissing || v is ExcelEmpty ? 0D : (double)Convert(v, typeof(double))).ToArray();
            if (type == typeof(object[]))
                return items.ToArray();
            object value = items.FirstOrDefault();
            bool none = value is ExcelMissing || value is ExcelEmpty;
            if (type == typeof(object))
                return value;
            if (type == typeof(double))
                return none ? 0D : value is string s ? double.Parse(s, CultureInfo.InvariantCulture) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (type == typeof(int))
                return System.Convert.ToInt32(Convert(value, typeof(double)));
            if (type == typeof(bool))
                return none ? false : value is string b ? bool.Parse(b) : System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            if (type == typeof(string))
                return none ? "" : value is double n ? n.ToString(CultureInfo.InvariantCulture) : value is bool t ? (t ? "TRUE" : "FALSE") : value.ToString();
            if (type == typeof(DateTime))
                return none ? default(DateTime) : value is string d ? DateTime.Parse(d, CultureInfo.InvariantCulture) : DateTime.FromOADate((double)Convert(value, typeof(double)));
            // Thrown at each call and passed to the handler; Excel-DNA instead refuses to register
            // a method with an unsupported parameter type.
            throw new NotSupportedException(type.Name);
        }

        /// <summary>
        /// The values an argument holds, row by row: one for a value, each cell of a range (an empty one as ExcelEmpty), each element of an array.
        /// </summary>
        static List<object> Items(object arg)
        {
            switch (arg)
            {
                case ExcelDataProvider.IRangeInfo range:
                    var a = range.Address;
                    var cells = new List<object>();
                    for (int r = a.Start.Row; r <= a.End.Row; r++)
                        for (int c = a.Start.Column; c <= a.End.Column; c++)
                            cells.Add(Item(range.Worksheet.GetValue(r, c)));
                    return cells;
                case double[] array:
                    return array.Cast<object>().ToList();
                case IEnumerable<FunctionArgument> list:
                    return list.SelectMany(f => Items(f.Value)).ToList();
                default:
                    return new List<object> { arg is ExcelMissing ? arg : Item(arg) };
            }
        }

        static object Item(object value)
        {
            switch (value)
            {
                case null: return ExcelEmpty.Value;
                case string s: return s;
                case bool b: return b;
                case DateTime d: return d.ToOADate();
                case ExcelErrorValue e: return e.ToString();
                default: return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
