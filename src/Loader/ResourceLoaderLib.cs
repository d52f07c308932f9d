/*
 * Expands compact resource ID notation into full IDs: a comma list, optionally in brackets with a
 * shared prefix and suffix around it.
 */
namespace daldenia.PSResourceLib.Loader
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal static class ResourceLoaderLib
	{
		/// <summary>
		/// id1,id2
		/// [id1,id2]
		/// etc
		/// </summary>
		/// <param name="idstr"></param>
		/// <returns></returns>
		public static string[] SplitIDToArray(string idstr)
		{
			// A string with no comma or bracket is a single ID, returned unchanged.
			if(!idstr.Contains(',') && !idstr.Contains('[')) return new string[]{idstr};

			string prefix, postfix;
			string[] ids;
			splitIds(idstr, out prefix, out postfix, out ids);

			var list = new List<string>(ids.Length);
			foreach(var id in ids) {
				// Example: "btn[a, b]_x" yields "btna_x" and "btnb_x", and "a,b" yields "a" and
				// "b".
				list.Add(prefix + id.Trim() + postfix);
			}
			return list.ToArray();
		}

		/// <summary>
		/// id1,id2
		/// [id1,id2]
		/// etc
		/// </summary>
		/// <param name="idstr"></param>
		/// <returns></returns>
		public static Dictionary<string, string> SplitIDToMap(string idstr)
		{
			var map = new Dictionary<string, string>();
			if(!idstr.Contains(',') && !idstr.Contains('[')) {	// 配列指定ではない
				map[idstr] = idstr;
			} else {
				string prefix, postfix;
				string[] ids;
				splitIds(idstr, out prefix, out postfix, out ids);

				foreach(var id in ids) {
					// Maps each full ID to its trimmed inner part, e.g. "btn[a,b]" maps btna to a
					// and btnb to b; a duplicate keeps the last entry.
					map[prefix + id.Trim() + postfix] = id.Trim();
				}
			}
			return map;
		}

		private static void splitIds(string idstr, out string prefix, out string postfix, out string[] ids)
		{
			var bIndex = idstr.IndexOf('[');
			var eIndex = idstr.IndexOf(']');
			prefix = "";
			postfix = "";
			// Prefix and suffix apply only when a [ comes before a ]; otherwise the whole string
			// is split on commas. Empty items are dropped, and the callers trim the rest.
			if(bIndex != -1 && eIndex != -1 && bIndex < eIndex) {
				if(bIndex > 0) prefix = idstr.Substring(0, bIndex);
				if(eIndex < idstr.Length) postfix = idstr.Substring(eIndex + 1);
				
				var between = idstr.Substring(bIndex + 1, eIndex - bIndex - 1);
				ids = between.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			} else {
				ids = idstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			}
		}
	}
}
