/*
 * Provides string helpers for matching text: splitting pipe-delimited lists and folding names into
 * a lowercase form without the listed accents and punctuation.
 */
using System;
using System.Linq;
using System.Text;

namespace JalsaVexModel
{
	public static class StringExtensions
	{
		/// <summary>
		/// Paired by index with AccentsList: entry i of AccentsList becomes entry i here. The two
		/// trailing spaces make '-' and the apostrophe turn into spaces.
		/// </summary>
		static char[] ReplaceList 	= {'a','a','a','a','a','a','a','a','c','c','c','d','d','e','e','e','e','e','e','e','g','i','i','i','i','i','l','l','l','n','n','o','o','o','o','o','o','o','r','r','r','s','s','s','s','s','t','t','t','u','u','u','u','u','u','y','z','z','z',' ',' ' };
		static char[] AccentsList 	= {'á','à','â','ä','ą','ă','ã','æ','ç','ć','č','ď','đ','é','è','ê','ë','ę','ě','ē','ğ','í','ì','î','ï','ї','ł','ĺ','ľ','ń','ň','ó','ò','ő','ö','ô','õ','œ','ř','ґ','ŕ','ś','š','ş','ș','ß','ţ','ț','ť','ů','ú','ù','û','ü','ű','ý','ż','ź','ž','-','\'','&','~','"','#','{','(','[','|','`','_','\\','^','@','°',')',']','+','=','}','/','*','<','>','?',',','.',';',':','§','!','€','$','£'};

		public static string[] ParsePiped(this string pipedSeparatedString)
		{
			return pipedSeparatedString.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static string RemoveDiacritics(this string accentedStr)
		{
			var str = new StringBuilder();
			// Only spaces are trimmed, and lowercasing happens first so uppercase accented letters
			// then match the lowercase entries.
			str.Append(accentedStr.Trim(' ').ToLower());
			
			for (int i = 0; i < AccentsList.Length; i++)
			{
				// Characters of AccentsList past the end of ReplaceList have no partner and are
				// deleted, e.g. "Café-Crème!" becomes "cafe creme".
				if (ReplaceList.Length > i)
				{
					str.Replace(AccentsList[i], ReplaceList[i]);
				}
				else
				{
					str.Replace(AccentsList[i].ToString(), string.Empty);
				}
			}
			return str.ToString();
		}
	}
}
