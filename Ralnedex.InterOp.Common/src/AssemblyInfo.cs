using System;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Summary description for AssemblyInfo.
	/// </summary>
	public class AssemblyInfo
	{
		public virtual string ApplicationName
		{
			get
			{
				return _ApplicationName;
			}
		}
		public string CompanyName
		{
			get
			{
				return _RegistryKeyName;
			}
		}
		public string RegistryKeyName
		{
			get
			{
				return _RegistryKeyName;
			}
		}
		public string ScannerName
		{
			get
			{
				return _ScannerName;
			}
		}
		public string Version
		{
			get
			{
				return _Version;
			}
		}

		protected string _ApplicationName = "Generic ASL Application";
		private string _RegistryKeyName = "Ralnedex";
		protected string _ScannerName = "Archimedes";
		protected string _Version = "1.0.00";

		public AssemblyInfo()
		{
		}
	}
}
