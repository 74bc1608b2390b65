// Stand-in for I2 Localization (I2.Loc): term translations read from the Resources/Localization.tsv the game ships.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		// The file: a header line "Term<TAB>English", then one "term<TAB>translation" a line.
		static Dictionary<string, string> s_Terms;

		/// The English translation of the term; string.Empty for a term the file does not hold.
		public static string GetTermTranslation(string Term)
		{
			if(s_Terms == null)
				Load();
			string l_Text;
			return Term != null && s_Terms.TryGetValue(Term, out l_Text) ? l_Text : string.Empty;
		}

		static void Load()
		{
			s_Terms = new Dictionary<string, string>();
			string l_Path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.tsv");
			if(!File.Exists(l_Path))
			{
				Debug.LogError("[I2Loc] No localization file at " + l_Path);
				return;
			}
			bool l_bHeader = true;
			foreach(string l_Line in File.ReadLines(l_Path))
			{
				string[] l_Cols = l_Line.Split('\t');
				if(!l_bHeader && l_Cols.Length >= 2 && l_Cols[0].Length > 0)
					s_Terms[l_Cols[0]] = l_Cols[1];
				l_bHeader = false;
			}
		}
	}

	public class Localize : MonoBehaviour
	{
		public static string MainTranslation = string.Empty;
	}
}
