/*
 * Reads key=value lines from a file into a dictionary and looks values up by key, or by object
 * name and property joined with a dot.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace Oozi
{
	public class Properties
	{
		private Dictionary<string, string> map = new Dictionary<string, string>();
		
		public Properties(string filePath)
		{	
			// The file read here is the one named by the filePath argument.
			StreamReader reader = new StreamReader(TheGame.Get.FixPath(filePath));
	
			while (!reader.EndOfStream)
			{
				string rawLine = reader.ReadLine();
				// Empty lines and lines starting with # are skipped. Spaces are removed
				// everywhere, so "a = 1 2" gives key a and value 12. Text after a second = is
				// dropped, and a repeated key makes map.Add throw.
				if (rawLine != null && !rawLine.StartsWith("#") && rawLine.Length > 0)
				{
					var line = rawLine.Replace(" ", "");
					string[] prop = line.Split('=');
					if (prop.Length > 1 && prop[0] != null && prop[0].Length > 0 && prop[1] != null && prop[1].Length > 0)
						map.Add(prop[0], prop[1]);
				}
			}
			
		}
		
		public string get(string property)
		{
			// Returns null for an unknown key.
			string val;
			map.TryGetValue(property, out val);
			return val;
		}
		
		public string get(string objectName, string property)
		{
			return get(objectName + "." + property);
		}
	}	
}
