using System;
using System.IO;
using System.Collections;
using intfs;

namespace Parser
{
	// Class represents one property in an entry section (one property corresponds to one line of code
	// in a section of a file).
	public class Property
	{
		private String PropertyName;

		private System.Collections.Generic.List<String> PrefixArray = new System.Collections.Generic.List<string>();	// Contains all the tokens before middle content

		private String MiddlePart;						// Contains token in the middle of the line

		private System.Collections.Generic.List<String> PostfixArray = new System.Collections.Generic.List<string>();	// Contains postfix tokens, if there are any

		// Simple Constructor - This Class has no purpose, it is simply a structure to store a property value.
		public Property()
		{
		}

		// Deterimines the parameter of the property (everything before equals sign)
		public void SetPropertyName(String name)
		{
			PropertyName = name;
		}

		public String GetPropertyName()
		{
			return PropertyName;
		}

		public void AddPrefixValue(String newValue)
		{
			PrefixArray.Add(newValue);
		}

		public System.Collections.Generic.List<String> GetPrefixArray()
		{
			return PrefixArray;
		}

		public void SetMiddlePart(String str)
		{
			MiddlePart = str;
		}

		public String GetMiddlePart()
		{
			return MiddlePart;
		}

		public void AddPostfixValue(String newValue)
		{
			PostfixArray.Add(newValue);
		}

		public System.Collections.Generic.List<String> GetPostfixArray()
		{
			return PostfixArray;
		}
	}
	
	// This class stores the entries of one section of a file. It stores only Properties as defined above.
	public class EntrySet
	{
		// Adds a property object to this object's list
		public void AddProperty(Property property)
		{
			Set.Add(property);
		}

		public System.Collections.Generic.List<Property> Properties
		{
			get	{ return Set; }
		}

		//Iterates through the property set to see if it contains a particular Property
		public Property FindPropertyByName(String name)
		{
			// With duplicate property names, the first one added is returned.
			foreach (Property p in Set)
			{
				if (p.GetPropertyName() == name)
					return p;
			}
			return null;
		}

		private System.Collections.Generic.List<Property> Set = new System.Collections.Generic.List<Property>();
	}

	// Each section of the file, just like that of an ini file, is stored here as an EntrySet containing
	// multiple property objects.
	public class FileData
	{
		public EntrySet GetSectionEntrySet(String name)
		{
			if (Data.Contains(name))
				return (EntrySet)Data[name];
			return null;
		}

		public String [] GetSections()
		{
			IEnumerator e = Data.Keys.GetEnumerator();
			// Hashtable key order is unspecified, so sections do not come back in file order.
			String [] sections = new String[Data.Count];
			for (int i=0;i<sections.Length;i++)
			{
				e.MoveNext();
				sections[i] = (String )e.Current;
			}
			return sections;
		}

		public EntrySet AddSection(String name)
		{
			EntrySet entry = new EntrySet();
			//If the name of the current section contains an *, remove it
			name = RemoveAsterisks(name);
			// A repeated section name replaces the earlier EntrySet, and so does a name that
			// differs only in its outer asterisks, e.g. "*A*" and "A".
			Data[name] = entry;
			return entry;
		}

		// Removes surrounding asterics (if any) from the current section name
		public static String RemoveAsterisks (String categoryName)
		{
			String name = categoryName;
			// Only one asterisk is removed from each end, so "**A" keeps "*A". A lone "*" becomes
			// empty, and the EndsWith check on the empty string is then false.
			if (name.StartsWith("*"))
			{
				name = name.Substring(1);
			}
			if (name.EndsWith("*"))
			{
				name = name.Substring(0,(name.Length - 1));
			}
			return name;
		}

		private Hashtable Data = new Hashtable();
	}
	
	public class BaseParser
	{
		// Static logger, eliminates the need for calls to NLog.LogManager.GetLogger
		// every time a function uses _sLogger.
		private static NLog.Logger _sLogger = NLog.LogManager.GetLogger("FileRegistryCleanerLogger");

		// Callback used to report parsing progress.
		private IModuleCallback _callback = null;

		public FileData ParseNewFile(StringReader file, IModuleCallback callback, int strSize) 
		{
			// The callback is kept for SetProgress, and a null callback just disables reporting.
			_callback = callback;

			FileData fileData = new FileData();

			// Store the parsed file data under the key "" (empty string).
			Data[""] = fileData;

			// Create reader to read file and current Entry Set
			EntrySet	currentEntrySet = null;
			String		contents;
		
			int sectionCount = 0;
			int currStrSize = 0;
			// Each piece around '=' is trimmed before the rest is rejoined, so "k = a = b" stores
			// the value "a=b" and the spaces around any later '=' are lost.
			while ((contents = file.ReadLine()) != null) 
			{
				// Progress is the share of trimmed line lengths consumed so far, in integer
				// percent, e.g. 150 of 600 characters gives 25. A strSize of zero throws
				// DivideByZeroException. Skipped blank lines and section headers never advance the
				// count.
				SetProgress(100*currStrSize/strSize);
				if (contents.Length == 0)
				{
					continue;
				}
			
				// Cleans the data in the file
				char [] delimiters = {' ', '\t'};
				// Only spaces and tabs are trimmed here. The later Trim of each '=' piece removes
				// all whitespace.
				contents = contents.TrimStart(delimiters);
				contents = contents.TrimEnd(delimiters);
				if (contents.Length == 0)
				{
					continue;
				}

				// If the current line is a section name (ie. "[Section]"), then add a section
				if (contents[0] == '[' && contents[contents.Length-1] == ']')
				{
					// A header of "[]" yields a section with an empty name.
					String categoryName = contents;
					categoryName = categoryName.Remove(0,1);
					categoryName = categoryName.Remove(categoryName.Length-1,1);
					currentEntrySet = fileData.AddSection(categoryName);
					sectionCount++;
					continue;
				}
			
				//If this is a string outside of any section, log it and skip it.
				if (currentEntrySet == null)
				{
					_sLogger.Error(String.Format("String within no section found: String: {0}",contents));
					// Lines outside any section still count toward progress, so the percentage
					// stays consistent with the total size.
					currStrSize += contents.Length;
					continue;
				}
			
				// Split Property List
				String[] splitParams = contents.Split(new Char[] {'='});
			
				// Trim extra whitespace around strings.
				for (int i=0; i < splitParams.Length; i++)
					splitParams[i] = splitParams[i].Trim();
			
				//A line without '=' holds no property, log it and skip it.
				if (splitParams.Length < 2)
				{
					_sLogger.Error(String.Format("String without '=' found: String: {0}",contents));
					currStrSize += contents.Length;
					continue;
				}
			
				// Set the parameter name for the property.
				Property prop = new Property();
				prop.SetPropertyName(splitParams[0]);
				
				// reassemble the rest of the split string
				for (int i=2; i<splitParams.Length; i++)
					splitParams[1] = splitParams[1] + '=' + splitParams[i];

				// Split the property's content field by | to separate each token we must run
				// upon to implement the parsing.
				String[] splitContent = splitParams[1].Split(new Char[] {'|'});
			
				// If there is no '|' seperator, the whole content is the middle part.
				if (splitContent.Length == 1)
				{
					prop.SetMiddlePart(System.Environment.ExpandEnvironmentVariables(splitContent[0]));
				}
				else
				{
					//If the first contnet token is PATH, FILE, or REG, store this token as part of the prefix array
					int splitContentCount = 0;
					// The kind tag is matched case-sensitively and only when the value has a bar.
					// A bare "PATH" becomes the middle part, and "PATH|" gives an empty middle
					// part.
					if (splitContent[0] == "PATH" || splitContent[0] == "FILE" || splitContent[0] == "REG")
					{
						prop.AddPrefixValue(splitContent[0]);
						splitContentCount = 1;
					}
				
					// The middle section of the split string should be the active targetable part
					prop.SetMiddlePart(System.Environment.ExpandEnvironmentVariables(splitContent[splitContentCount++]));
				
					// Set the postfix to be parsed as necessary
					for (int i = splitContentCount; i < splitContent.Length; i++)
						prop.AddPostfixValue(splitContent[i]);
				}
			
				currStrSize += contents.Length;
			
				//At the end of the definition, add the property to the section store for this section.
				currentEntrySet.AddProperty(prop);		
			}
			// The final report is forced to 100 because the running count may end below strSize.
			SetProgress(100);
			return fileData;
		}

		private void SetProgress(int progress)
		{
			if (_callback != null)
			{
				_callback.SetProgress(progress);
			}
		}

		public Hashtable GetData()
		{
			return Data;
		}

		// Section holder, stores everything within a Hashtable object.
		private Hashtable Data = new Hashtable();
	}
}
