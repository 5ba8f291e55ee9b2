using System;
using System.Linq;

using System.Reflection;

using Excel = Microsoft.Office.Interop.Excel;

using ErrorCollector;

namespace BasicData
{
    /// <summary>
    /// Static Helper-functions
    /// </summary>
    public static class BDHelper
    {
        #region CastFunction

        /// <summary>
        /// Takes an object of any type and returns it casted to the expected type, can also take null
        /// </summary>
        /// <typeparam name="T">Expected Object</typeparam>
        /// <param name="ObjectToCast">Typeless Object</param>
        /// <returns>Converted Object</returns>
        static internal T CastFunction<T>(object ObjectToCast)
        {
            return ((T)ObjectToCast);
        }
        #endregion

        #region reading custom attributes
        /// <summary>
        /// Retrieves an Attribute of an object and isolates the Attribute-content.
        /// </summary>
        /// <typeparam name="T">Attribute-Type</typeparam>
        /// <typeparam name="Expected">Expected Return Value</typeparam>
        /// <param name="Node">the object that is inspected for the caption</param>
        /// <param name="expression">Query to retrieve the appropriate content</param>
        /// <returns>The Expected Return Value</returns>
        static internal Expected GetObjectValue<T, Expected>(this BDNode Node, Func<T, Expected> expression) where T : Attribute
        {
            // Inherited attributes count too; more than one matching attribute throws.
            T ValueHolder = Node.GetType().GetCustomAttributes(typeof(T), true).Cast<T>().SingleOrDefault();
            if (ValueHolder == null)
            {
                // Returns the default of Expected, e.g. null or 0, when the node's type has no
                // such attribute.
                return default(Expected);
            }
            return expression(ValueHolder);
        }
        #endregion

        /// <summary>
        /// Checks Two values for a certain tolerance in %
        /// </summary>
        /// <param name="Reference">Reference-Value</param>
        /// <param name="Value">Value to check</param>
        /// <param name="Tolerance">Tolerance in %</param>
        /// <param name="Message">Message format: {0} = diff %; {1} = reference value; {2} = value; {3} = tolerance</param>
        /// <param name="ErrorCollector">IECCollector</param>
        /// <returns>True if all is within tolerance</returns>
        public static bool CheckTolerance(double Reference, double Value, double Tolerance, string Message, IECCollector ErrorCollector)
        {
            // Relative deviation from the reference: Reference 200, Value 210 gives 0.05, shown as
            // "5.00". A zero reference yields infinity or NaN; NaN fails the comparison and so
            // counts as within tolerance.
            double MeanDiff = (Value - Reference) / Reference;
            // Exactly at the tolerance still passes; only a larger deviation adds a warning.
            if (Math.Abs(MeanDiff) > Tolerance)
            {
                ErrorCollector.AddWarning(new ECTextEntry(string.Format(Message, (MeanDiff * 100.0).ToString("F2"), Reference.ToString("F2"), Value.ToString("F2"), (Tolerance * 100.0).ToString("F2"))));
                return false;
            }
            return true;
        }
    }
}
