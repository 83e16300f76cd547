namespace Dynamics.AX.Application
{
	using ixsalio.telemetry;
	using Microsoft.Dynamics.Ax.Xpp;

	/// <summary>
	/// Serves the module's settings tab page (DLWHMSettings) on the SysIntParameters form by showing,
	/// through the infolog, the server identity that this server's telemetry is tagged with.
	/// </summary>
	public class DLWHMSysIntParametersFormEvents
	{
		/// <summary>
		/// Shows the form's name with the role and instance names read from the platform environment.
		/// </summary>
		public static void SysIntParameters_OnInitializing(xFormRun sender, FormEventArgs e)
		{
			Global.info($"{sender.name()}: telemetry role name {TelemetryClient.getRoleName()}, instance name {TelemetryClient.getInstanceName()}");
		}

		/// <summary>
		/// Shows the tab page's name with the server host URL that items with no role name get.
		/// </summary>
		public static void DLWHMSettings_OnPageActivated(FormControl sender, FormControlEventArgs e)
		{
			Global.info($"{sender.name()}: telemetry server host URL {TelemetryConfiguration.getServerHostUrl()}");
		}
	}
}
