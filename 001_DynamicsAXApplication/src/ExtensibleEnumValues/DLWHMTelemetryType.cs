/*
 * Gives named static fields for symbols of the DLWHMTelemetryType enum. Each field gets its value
 * at run time by passing the enum name and a symbol name to EnumSymbol2EnumValue and casting the
 * result, so the numbers come from the enum's own definition rather than from constants in this
 * class.
 */
namespace Dynamics.AX.Application.ExtensibleEnumValues
{
    using Dynamics.AX.Application;
    using Microsoft.Dynamics.Ax.Xpp;

    /// <summary>
    /// Represents the base enum DLWHMTelemetryType with data management exported values
    /// </summary>
    /// <remarks>
    /// You can utilize this class to get, enumerate, and verify the base enum values.
    /// </remarks>
    [ExportedValuesAttribute()]
    public sealed class DLWHMTelemetryType_Values
    {
        /// <summary>
        /// The fields are set once, in declaration order, when the class is statically initialized,
        /// and keep the value the lookup returned then.
        /// </summary>
        public static readonly DLWHMTelemetryType Production = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Production");
        public static readonly DLWHMTelemetryType Sales = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Sales");
        public static readonly DLWHMTelemetryType Purchase = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Purchase");
        public static readonly DLWHMTelemetryType Project = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Project");
        public static readonly DLWHMTelemetryType System = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "System");
        public static readonly DLWHMTelemetryType Printing = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Printing");
        /// <summary>
        /// The lookup uses only the quoted symbol string, not the field name, so the two must be
        /// kept matching by hand.
        /// </summary>
        public static readonly DLWHMTelemetryType PurchaseRFQ = (DLWHMTelemetryType)PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "PurchaseRFQ");
    }
}
