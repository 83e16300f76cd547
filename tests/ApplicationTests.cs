/*
 * Checks the module's application side. First, DLWHMTelemetryType_Values and the severity-level
 * enum must agree with the enum members their names give. Second, the host runs the module's form
 * handlers only for the SysIntParameters form and its DLWHMSettings tab page. The second test sets
 * the platform environment and captures the console, where Global.info writes the infolog, so the
 * order of the raised events fixes the order of the expected lines.
 */
using System;
using System.IO;
using System.Reflection;
using Dynamics.AX.Application;
using Dynamics.AX.Application.EventHandler;
using Dynamics.AX.Application.ExtensibleEnumValues;
using Microsoft.Dynamics.Ax.Xpp;
using Xunit;

namespace ixsalio.telemetry.Tests
{
    public class ApplicationTests
    {
        [Fact]
        public void ExportedValuesEqualTheMembersOfTheirNames()
        {
            foreach (FieldInfo field in typeof(DLWHMTelemetryType_Values).GetFields())
            {
                // Each exported field must hold the member of the same name; Enum.Parse throws if
                // a field is named after no member.
                Assert.Equal(Enum.Parse<DLWHMTelemetryType>(field.Name), field.GetValue(null));
            }
            foreach (DLWHMTelemetrySeverityLevel level in Enum.GetValues<DLWHMTelemetrySeverityLevel>())
            {
                // EnumSymbol2EnumValue matches on the EnumValueAttribute symbol, so this holds
                // only while each symbol equals its member's name.
                Assert.Equal((int)level, PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetrySeverityLevel", level.ToString()));
            }
            // No member carries the symbol Inventory, so the lookup scans every loaded assembly
            // and then throws ArgumentException.
            Assert.ThrowsAny<Exception>(() => PredefinedFunctions.EnumSymbol2EnumValue("DLWHMTelemetryType", "Inventory"));
        }

        [Fact]
        public void HostRunsTheHandlersOfTheSettingsFormAndTabOnly()
        {
            TestSettings.SetPlatform("Dev", "AOSService", "https://erp.local/");
            StringWriter infolog = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(infolog);
            try
            {
                EventHandlersInitializeClass.InitMethod();
                FormEventManager.Raise("SysIntParameters", FormEventType.Initializing);
                FormControlEventManager.Raise("SysIntParameters", "DLWHMSettings", FormControlEventType.PageActivated);
                // These three events have no subscribed key, whether another form, another tab
                // page or the same tab name on another form, so Raise runs nothing and only two
                // lines are written.
                FormEventManager.Raise("CustTable", FormEventType.Initializing);
                FormControlEventManager.Raise("SysIntParameters", "General", FormControlEventType.PageActivated);
                FormControlEventManager.Raise("CustTable", "DLWHMSettings", FormControlEventType.PageActivated);
            }
            finally
            {
                // Restored in finally so that a failing raise still gives later tests their
                // console back.
                Console.SetOut(console);
            }

            string[] lines = infolog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.Equal("SysIntParameters: telemetry role name Dev, instance name AOSService", lines[0]);
            Assert.Equal("DLWHMSettings: telemetry server host URL https://erp.local/", lines[1]);
        }
    }
}
