// Stand-in for ActiveDs, the COM interop of Active Directory's ADSI (ADSystemInfo), which Mono
// does not have. It answers from the logon domain that Windows puts in the environment
// (USERDNSDOMAIN, USERDOMAIN). Where USERDNSDOMAIN is not set the machine is not in a domain, and
// every member throws as ADSI does there, so the program's own catches take over.
using System;
using System.Runtime.InteropServices;

namespace ActiveDs
{
	public interface ADSystemInfo
	{
		string DomainShortName { get; }
		string DomainDNSName { get; }
		object GetTrees();
	}

	public class ADSystemInfoClass : ADSystemInfo
	{
		private static string logonDomain(string variable)
		{
			string dnsName = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
			string value = Environment.GetEnvironmentVariable(variable);
			if (dnsName == null || dnsName.Length == 0 || value == null || value.Length == 0)
				throw new COMException("The specified domain either does not exist or could not be contacted.", unchecked((int)0x8007054B));
			return value;
		}

		public string DomainShortName
		{
			get { return logonDomain("USERDOMAIN"); }
		}

		public string DomainDNSName
		{
			get { return logonDomain("USERDNSDOMAIN"); }
		}

		/// <summary>
		/// The DNS names of the trees in the forest: only the logon domain's is known here.
		/// </summary>
		public object GetTrees()
		{
			return new object[] { DomainDNSName };
		}
	}
}
