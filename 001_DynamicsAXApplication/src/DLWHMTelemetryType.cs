namespace Dynamics.AX.Application
{
	using Microsoft.Dynamics.Ax.Xpp;

	/// <summary>
	/// The area of the application that a telemetry item belongs to. Each EnumValueAttribute name
	/// must match its member, as DLWHMTelemetryType_Values looks the values up by that name.
	/// </summary>
	public enum DLWHMTelemetryType
	{
		[EnumValueAttribute("Production")]
		Production = 0,
		[EnumValueAttribute("Sales")]
		Sales = 1,
		[EnumValueAttribute("Purchase")]
		Purchase = 2,
		[EnumValueAttribute("Project")]
		Project = 3,
		[EnumValueAttribute("System")]
		System = 4,
		[EnumValueAttribute("Printing")]
		Printing = 5,
		[EnumValueAttribute("PurchaseRFQ")]
		PurchaseRFQ = 6
	}
}
