namespace Dynamics.AX.Application
{
	using System.Runtime.CompilerServices;
	using Microsoft.Dynamics.Ax.Xpp;

	/// <summary>
	/// Values start at 1, not 0, so a default zero is not a valid level. They rise with severity
	/// from Verbose to Critical, so comparisons by number follow severity order. Each
	/// EnumValueAttribute name must match its member.
	/// </summary>
	public enum DLWHMTelemetrySeverityLevel
	{
		/// <summary>
		/// <para>
		/// The <c>Verbose</c> element represents the Verbose value of the <c>DLWHMTelemetrySeverityLevel</c>
		/// enumeration.
		/// </para>
		/// </summary>
		[EnumValueAttribute("Verbose")]
		Verbose = 1,
		/// <summary>
		/// <para>
		/// The <c>Information</c> element represents the Information value of the
		/// <c>DLWHMTelemetrySeverityLevel</c> enumeration.
		/// </para>
		/// </summary>
		[EnumValueAttribute("Information")]
		Information = 2,
		/// <summary>
		/// <para>
		/// The <c>Warning</c> element represents the Warning value of the
		/// <c>DLWHMTelemetrySeverityLevel</c> enumeration.
		/// </para>
		/// </summary>
		[EnumValueAttribute("Warning")]
		Warning = 3,
		/// <summary>
		/// <para>
		/// The <c>Error</c> element represents the Error value of the
		/// <c>DLWHMTelemetrySeverityLevel</c> enumeration.
		/// </para>
		/// </summary>
		[EnumValueAttribute("Error")]
		Error = 4,
		/// <summary>
		/// <para>
		/// The <c>Critical</c> element represents the Critical value of the
		/// <c>DLWHMTelemetrySeverityLevel</c> enumeration.
		/// </para>
		/// </summary>
		[EnumValueAttribute("Critical")]
		Critical = 5
	}
}
