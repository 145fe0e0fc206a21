/*
 * Holds the assembly's version and strong-name identity as compile-time string constants, so
 * assembly attributes can use them directly.
 */
using System;
using System.Resources;

internal static class _XceedVersionInfoCommon
{
	public const string Day = "8516";
	public const string BuildOfDay = "1022";
	public const string Build = ".8516.10220";
	public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}

internal class _XceedVersionInfo
{
	public const string BaseVersion = "3.5";
	/// <summary>
	/// Spells out BaseVersion followed by Build ("3.5" + ".8516.10220"), and AssemblyVersion reads
	/// this value, so edit those parts and this literal together.
	/// </summary>
	public const string Version = "3.5.8516.10220";
	public const string FullVersion = "3.5.8516.10220, Culture=neutral, PublicKeyToken=ba83ff368b7563c6";
	public const string DesignFullName = "Xceed.SmartUI.Design, Version=3.5.8516.10220, Culture=neutral, PublicKeyToken=ba83ff368b7563c6";
	public const int ResourceFileRevisionNumber = 0;
}
