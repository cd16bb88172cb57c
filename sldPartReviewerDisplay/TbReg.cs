using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace sldPartReviewerDisplay
{

	/// <summary>
	/// Reads and writes settings under software\&lt;root&gt;\&lt;version&gt;\&lt;subkey&gt;. Root
	/// is the OEM name from reg.ini, or otherwise "solidworks".
	/// </summary>
	public class TbReg
	{
		/// <summary>
		/// Static, so the root is worked out once per process and then shared by every instance.
		/// </summary>
		static string sRootRegistryName = "";
		private string _appname;
		private string _version;
		private string _subkey;

		[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string section,string key,string def,StringBuilder retVal,int size,string filePath);

		public TbReg(string sSubKey)
		{
			// Figure out the local registry root.
			_appname = getRootRegistryName();
			// The only version that SetValue and GetKey use. Older versions are read only as
			// fallbacks.
			_version = "solidworks 2000";

			_subkey = sSubKey;
		}

		/// <summary>
		///	Get root registry key.
		/// Uses the OEM registry name in reg.ini if present; otherwise returns "solidworks"
		/// </summary>
		private	string getRootRegistryName()
		{
			if (string.IsNullOrEmpty(sRootRegistryName))
			{
				sRootRegistryName = "solidworks";

				string path = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + @"\reg.ini";
				if (File.Exists(path))
				{
					StringBuilder sb_name = new StringBuilder(255);
					GetPrivateProfileString("OEMNAME", "OEMREGISTRYNAME", "NONE", sb_name, 255, path);
					string oemstr = sb_name.ToString();

					// A name of three characters or fewer keeps "solidworks". This includes the
					// "NONE" default returned when the entry is missing.
					if (oemstr.Length > 3)
					{
						sRootRegistryName = oemstr;
					}
				}
			}

			return sRootRegistryName;
		}

		// Call this whenever changes happen to this class.
		internal bool Test(StreamWriter sw)
		{
			// Expects preset values: "Description", 1 and false. It overwrites each one, checks
			// it, and writes the preset back. An exception between a write and its restore leaves
			// the test value in place.
			bool bOK = true;
			string val;

			try
			{

				val = "";
				if (!GetStringValue("Custom property used as description", ref val) || string.Compare(val, "Description") != 0)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected string value from registry");
				}

				int nVal = 0;
				if (!GetIntValue("Modal Commands", ref nVal) || nVal != 1)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected int value from registry");
				}

				bool bVal = false;
				if (!GetBoolValue("Ask Regen", ref bVal) || bVal != false)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected bool value from registry");
				}

				// ====Try settings

				SetValue("Custom property used as description", "Description2");
				val = "";
				if (!GetStringValue("Custom property used as description", ref val) || string.Compare(val, "Description2") != 0)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected set string value from registry");
				}
				SetValue("Custom property used as description", "Description");

				SetValue("Modal Commands", 2);
				nVal = 0;
				if (!GetIntValue("Modal Commands", ref nVal) || nVal != 2)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected set int value from registry");
				}
				SetValue("Modal Commands", 1);

				SetValue("Ask Regen", true);
				bVal = false;
				if (!GetBoolValue("Ask Regen", ref bVal) || bVal != true)
				{
					bOK = false;
					sw.WriteLine("ERROR:  Didn't get expected set bool value from registry");
				}
				SetValue("Ask Regen", false);
			}
			catch (Exception e)
			{
				sw.WriteLine("ERROR:  Caught exception in TbReg, " + e.Message);
				bOK = false;
			}

			return bOK;
		}

		/// <summary>
		/// Checks HKCU only, never HKLM. Returns false when either the key or the value is absent.
		/// </summary>
		private bool GetPreviousVersionKey(string sPreviousVersion, string sKeyName, bool bReadOnly, ref object oKeyValue)
		{
			string subkey = "software" + "\\" + _appname + "\\" + sPreviousVersion + "\\" + _subkey;
			Microsoft.Win32.RegistryKey aVersionKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, !bReadOnly);
			if (aVersionKey != null)
			{
				oKeyValue = aVersionKey.GetValue(sKeyName);
				aVersionKey.Close();
				if (oKeyValue != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// First non-null value wins, in this order: HKCU current version, HKLM current version,
		/// then HKCU older versions from newest to oldest. Returns null when nothing is found or
		/// any registry call throws.
		/// </summary>
		private object GetVersionKey(string sKeyName, bool bReadOnly)
		{
			Microsoft.Win32.RegistryKey aVersionKey = null;
			object oKeyValue = null;
			string subkey = "software" + "\\" + _appname + "\\" + _version + "\\" + _subkey;

			try
			{
				aVersionKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, !bReadOnly);
				if (aVersionKey != null)
				{
					oKeyValue = aVersionKey.GetValue(sKeyName);
					aVersionKey.Close();
				}
				if (oKeyValue != null)
					return oKeyValue;

				aVersionKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey, !bReadOnly);
				if (aVersionKey != null)
				{
					oKeyValue = aVersionKey.GetValue(sKeyName);
					aVersionKey.Close();
				}
				if (oKeyValue != null)
					return oKeyValue;

				// See if key is present with one of the last few versions of solidworks
				if (GetPreviousVersionKey("solidworks 2012", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2011", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2010", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2009", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2008", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2007", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
				if (GetPreviousVersionKey("solidworks 2006", sKeyName, bReadOnly, ref oKeyValue)) return oKeyValue;
			}
			catch (Exception)
			{
			}

			return null;
		}

		public bool GetStringValue(string sKeyName, ref string sValue)
		{
			object oValue = GetVersionKey(sKeyName, true);

			if (oValue != null)
			{
				sValue = oValue.ToString();
				return true;
			}

			return false;
		}

		public bool GetBoolValue(string sKeyName, ref bool bValue)
		{
			object oValue = GetVersionKey(sKeyName, true);

			if (oValue != null)
			{
				// Any stored text other than "0" reads as true, including "" and "false".
				bValue = (oValue.ToString() != "0");
				return true;
			}

			return false;
		}

		public bool GetIntValue(string sKeyName, ref int nValue)
		{
			object oValue = GetVersionKey(sKeyName, true);

			if (oValue != null)
			{
				try
				{
					// TryParse writes 0 into nValue on failure, so an unparsable value overwrites
					// the caller's default and returns false.
					return int.TryParse(oValue.ToString(), out nValue);
				}
				catch (Exception) { }
			}

			return false;
		}

		public bool GetDoubleValue(string sKeyName, ref double nValue)
		{
			object oValue = GetVersionKey(sKeyName, true);

			if (oValue != null)
			{
				try
				{
					// Parsing uses the current culture, which InitLang may have changed. For
					// example, "1.5" fails under de-DE and leaves 0.
					return double.TryParse(oValue.ToString(), out nValue);
				}
				catch (Exception) { }
			}

			return false;
		}

		/// <summary>
		/// Sets the value of the public version registry keys specified by sKeyName
		/// to the string specified by sValue.  The key's type is set to REG_SZ.
		/// </summary>
		public void SetValue(string sKeyName, string sValue)
		{
			// Modified to use only Software\<Product>\<Version> in HKCU; don't bother checking HKLM.
			string subkey = "software" + "\\" + _appname + "\\" + _version + "\\" + _subkey;
			// Writes only to the HKCU current-version key and creates it if absent. HKLM and older
			// versions are never written.
			Microsoft.Win32.RegistryKey aVersionKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, true);

			if (aVersionKey == null)
				aVersionKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subkey);

			aVersionKey.SetValue(sKeyName, sValue);
			aVersionKey.Close();
		}

		/// <summary>
		/// Sets the value of the public version registry keys specified by sKeyName
		/// to the int specified by nValue.  The key's type is set to REG_SZ.
		/// </summary>
		public void SetValue(string sKeyName, int nValue)
		{
			SetValue(sKeyName, nValue.ToString());
		}

		/// <summary>
		/// Sets the value of the public version registry keys specified by sKeyName
		/// to the double specified by nValue.  The key's type is set to REG_SZ.
		/// </summary>
		public void SetValue(string sKeyName, double nValue)
		{
			// Formats with the current culture, so 1.5 is stored as "1,5" under de-DE. It reads
			// back correctly only under a culture with the same separator.
			SetValue(sKeyName, nValue.ToString());
		}

		/// <summary>
		/// Sets the value of the public version registry keys specified by sKeyName
		/// to the bool specified by bValue - 0 or 1.  The key's type is set to REG_SZ.
		/// </summary>
		public void SetValue(string sKeyName, bool bValue)
		{
			SetValue(sKeyName, (bValue) ? "1" : "0");
		}

		/// <summary>
		/// Returns null when the key doesn't exist. The key is opened writable, and the caller owns
		/// and must dispose it.
		/// </summary>
		public Microsoft.Win32.RegistryKey GetKey()
		{
			string subkey = "software" + "\\" + _appname + "\\" + _version + "\\" + _subkey;
			return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkey, true);
		}

		public string SubKey
		{
			// Redirects every later read and write of this instance to the new subkey.
			set { _subkey = value; }
		}
	}
}
