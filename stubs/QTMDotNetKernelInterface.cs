// Stand-in for the test station's interface library (QC.QTMDotNetKernelInterface). The station
// itself is not rebuilt: these are only the attributes, enums and log call that src/ uses.
using System;
using System.Diagnostics;

namespace QC.QTMDotNetKernelInterface
{
    /// <summary>
    /// Marks a class the station loads as a set of tests.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class QTMTestClassAttribute : Attribute
    {
    }

    /// <summary>
    /// Direction of a test parameter; Input/INPUT and Output/OUTPUT are other names for In and Out.
    /// </summary>
    public enum ParameterIOType
    {
        In = 0,
        Out = 1,
        Input = In,
        INPUT = In,
        Output = Out,
        OUTPUT = Out
    }

    /// <summary>
    /// How the station shows a parameter to its user.
    /// </summary>
    public enum DisplayHints
    {
        DropDownList,
        FILE_OPEN,
        FilePath
    }

    /// <summary>
    /// Marks a property the station sets before a test or reads after it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class QTMParameterAttribute : Attribute
    {
        private ParameterIOType ioType;

        /// <summary>
        /// An input parameter unless ParameterIOType or IOType says otherwise.
        /// </summary>
        public QTMParameterAttribute()
        {
        }

        /// <summary>
        /// A parameter of the given direction.
        /// </summary>
        public QTMParameterAttribute(ParameterIOType ioType)
        {
            this.ioType = ioType;
        }

        /// <summary>
        /// Direction of the parameter.
        /// </summary>
        public ParameterIOType ParameterIOType
        {
            get { return ioType; }
            set { ioType = value; }
        }

        /// <summary>
        /// The same direction as ParameterIOType, under its other name.
        /// </summary>
        public ParameterIOType IOType
        {
            get { return ioType; }
            set { ioType = value; }
        }

        /// <summary>
        /// Comma separated names of the tests that use the parameter.
        /// </summary>
        public string TestList { get; set; }

        /// <summary>
        /// Text shown to the station's user.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Value the station sets before a test, as text.
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Number of values the parameter holds.
        /// </summary>
        public int NumberOfElements { get; set; }

        /// <summary>
        /// How the station shows the parameter.
        /// </summary>
        public DisplayHints DisplayHint { get; set; }

        /// <summary>
        /// Values the station offers, separated by semicolons.
        /// </summary>
        public string Constraints { get; set; }

        /// <summary>
        /// Unit shown beside the value.
        /// </summary>
        public string UnitOfMeasure { get; set; }
    }

    /// <summary>
    /// The station's log: one line "category: message" on the console.
    /// </summary>
    public static class DebugMessage
    {
        /// <summary>
        /// Writes one log line.
        /// </summary>
        public static void Write(string category, string message)
        {
            Console.WriteLine(category + ": " + message);
        }

        /// <summary>
        /// Writes one log line; the stand-in shows every level.
        /// </summary>
        public static void Write(string category, string message, TraceLevel level)
        {
            Write(category, message);
        }
    }
}
