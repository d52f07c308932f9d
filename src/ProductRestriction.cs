/*
 * Checks whether the raw SMBIOS tables exposed through WMI contain given names as ASCII text. Each
 * byte-array property of each MSSMBios_RawSMBiosTables instance is scanned in turn, and the result
 * is true as soon as one array matches.
 */
using System;
using System.Text;

namespace daldenia.PSResourceLib {
	/// <summary>
	/// メーカーの意図しない作品の利用を画面起動時に制限する
	/// </summary>
	public static class ProductRestriction {
		/// <summary>
		/// Smbios情報に所定の文字列があるかを検索する
		/// </summary>
		/// <param name="name">PSCooperatorXML.dllあたりが投げた起動側の名前</param>
		/// <param name="containAll">全てが含まれなければならないか？<br />
		/// falseならどれか一つ、trueなら全部含まれる必要がある</param>
		/// <returns>指定された情報が含まれていれば true</returns>
		public static bool ContainSmbiosProductName(string[] name, bool containAll) {
			System.Management.ManagementClass c = new System.Management.ManagementClass(
				"\\\\.\\root\\wmi", "MSSMBios_RawSMBiosTables", new System.Management.ObjectGetOptions(null, TimeSpan.MaxValue, true));
			foreach(System.Management.ManagementObject mo in c.GetInstances()) {
				foreach(System.Management.PropertyData d in mo.Properties) {
					if(d.IsArray && d.Type == System.Management.CimType.UInt8) {
						byte[] arr = (byte[])mo.GetPropertyValue(d.Name);
						// In all-mode every name must occur in the same array; an array that
						// misses one is skipped rather than ending the search. An empty name list
						// therefore matches the first array found.
						if(containAll) {
							bool all = true;
							foreach(string n in name) {
								if(!isContain(arr, n)) {
									all = false;
									break;
								}
							}
							if(!all) continue;
							return true;
						}
						foreach(string n in name) {
							if(isContain(arr, n))
								return true;
						}
					}
				}
			}
			return false;
		}

		private static bool isContain(byte[] arr, string n) {
			// Characters outside ASCII become '?' before matching.
			return isContain(arr, Encoding.ASCII.GetBytes(n));
		}
		private static bool isContain(byte[] arr, byte[] data) {
			// A plain byte-by-byte search; when data is longer than arr, max is negative and
			// nothing matches.
			int max = arr.Length - data.Length;
			for(int i = 0; i <= max; i++) {
				if(arr[i] == data[0]) {
					int j = 0;
					for(; j < data.Length; j++) {
						if(arr[i + j] != data[j]) break;
					}
					if(j == data.Length) return true;
				}
			}
			return false;
		}
	}
}
