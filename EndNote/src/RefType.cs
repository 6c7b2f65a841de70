using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using EndNote;
using Microsoft.Win32;
using EndNote.Properties;

namespace EndNote
{
	/// <summary>
	/// A class to load and store Reference Type data.  Holds the RefType subclass to
	/// keep track of field names.  XMLMap subclass keeps track of the field to XML
	/// conversions.  Mode flags are also stored for each field so that they can be
	/// be applied when exporting the library.  The Mode flag marks the CCL in which
	/// this field should be handled.
	/// </summary>
	public class RefTypeTable
	{
		///<summary> save the reference => reference from Experssline translation table </summary>
        static IDictionary<int, int> refXlatServicesToEN;
        static IDictionary<int, int> refXlatENToServices;

		///<summary> the ref type containers </summary>
        static Dictionary<int, RefTypeTable.RefType> refTypes; 

		///<summary> alphabetical list of type names </summary>
		static ArrayList refTypeNames;

		/// <summary>
		/// Runs once, before any static member is first used. It loads the ref types, then the XML
		/// map (called at the end of LoadRefTypes), then the translation tables.
		/// </summary>
		static RefTypeTable()
		{
			LoadRefTypes();
			LoadTranslation();
		}
			   
        public static void LoadTranslation()
		{
            refXlatENToServices = new Dictionary<int, int>();
            refXlatServicesToEN = new Dictionary<int,int>();

            string sTranslation = Resources.reftype_xlat;
			// A line must have exactly three '|'-separated columns: the first is ignored, the
			// second is the service number and the third the desktop number. Other lines, such as
			// blank ones, are skipped. int.Parse accepts trailing whitespace, so a '\r' left by
			// CRLF line ends does no harm.
			string[] lines = sTranslation.Split('\n');
			foreach (string line in lines)
			{
				string[] col = line.Split('|');
				if (col.Length == 3)
				{
					int serRef = int.Parse(col[1]);
					int enRef = int.Parse(col[2]);
					// A number repeated in either column throws here, and nothing catches it, so
					// type initialization fails.
					refXlatENToServices.Add(enRef, serRef);
					refXlatServicesToEN.Add(serRef, enRef);
				}
			}
		}

		/// <summary>
		/// Takes the data from the RefType.xml resource and parses it into two
		/// Hashtables.  One table is refTypes which holds the fields for each refTypes
		/// and fields names and IDs.  The other hashtables is refXMLMap.  It holds the
		/// field IDs as keys and XMLMaps as data.  XMLMaps contain which CCL per field,
		/// the input/output mode per field, and the fieldID to XML map.
		/// </summary>
		public static void LoadRefTypes ()
		{
			refTypes = new Dictionary<int, RefType>();

			// Fragment mode lets the resource be read without a single root element.
			XmlParserContext context = new XmlParserContext(null, null, null, 
				XmlSpace.None);
			refTypeNames = new ArrayList();
            string refTypeString = Resources.RefTypeTable;
			string value = "";
			string refName = null;
			string refID = null;
			string fieldName = null;
			string fieldID = null;
			string fieldOrder = null;
			RefType refType = null;

			try
			{
				// open the reader and read the refTypes file
				XmlTextReader reader = new XmlTextReader (refTypeString, 
					XmlNodeType.Element, context);
				while (reader.Read())
				{
					// handle elements
					if (reader.NodeType == XmlNodeType.Element)
					{
						// Names are compared in upper case, so element names are case-insensitive.
						switch (reader.Name.ToUpper())
						{
							// The name joins refTypeNames at the start tag, so it is listed even
							// if the type never reaches refTypes.
							case "REFTYPE":
								// get the reftype name and ID
								refName = reader.GetAttribute("name");
								refID = reader.GetAttribute("id");

								// alloc a new refType
								refType = new RefType(int.Parse(refID), 
									refName);

								// add the name to the alphabetical list
								refTypeNames.Add(refName);
								break;

							case "FIELD":
								// get the field name and id
								fieldID = reader.GetAttribute("id");
								fieldOrder = reader.GetAttribute("order");
								break;
						}
					}

					// handle text
					if (reader.NodeType == XmlNodeType.Text)
						value = reader.Value;

					// handle end elements
					if (reader.NodeType == XmlNodeType.EndElement)
					{
						switch (reader.Name.ToUpper())
						{
							// The name is the last text node read, so a FIELD with no text takes
							// the previous field's name.
							case "FIELD":
								fieldName = value;
								// add the field to the refType
								refType.Add(fieldName, 
									int.Parse(fieldID),
									int.Parse(fieldOrder));
								break;

							// A repeated reftype id, or a repeated field id within one type,
							// throws. The catch below then ends loading and keeps only what was
							// added so far.
							case "REFTYPE":
								// add the refType to the dictionary
								refTypes.Add(int.Parse(refID), 
									refType);
								break;
						}
					}
				}
			}
			catch
			{
			}

			// Sorting and map loading still run after a failed parse.
			refType = null;

			// sort the reftype names for combo box alphabetical loading
			refTypeNames.Sort();
			
			// now that we have ref types and field names, load XML map
			RefType.XMLMap.LoadXMLMap();
		}

		/// <summary>
		/// Returns the reference type as a string.  
		/// </summary>
		/// <param name="refTypeID">Field ID number from Library Database</param>
		/// <returns>Reference Type as string matching value in RefType table</returns>
		public static string RefTypeFromID(int refTypeID)
		{
			if (refTypes.ContainsKey(refTypeID))
				return refTypes[refTypeID].Name;
			else
				return RefType.NameInvalid;
		}
		
		/// <summary>
		/// Returns the ID given the reference type as a string
		/// </summary>
		/// <param name="name">Reference type as a string</param>
		/// <returns>Field ID number</returns>
		public static int RefTypeIDFromName(string name)
		{
			// IDict to string
			foreach (int key in refTypes.Keys)
				if (refTypes[key].Name == name)
					return key;
			// RefTypeInvalid when nothing matches. Matching is exact and case-sensitive, and the
			// first hit wins.
			return RefType.RefTypeInvalid;
		}
		
		/// <summary>
		/// Returns the field name given its ID and reference type ID
		/// </summary>
		/// <param name="fieldID">ID number of the field</param>
		/// <param name="refTypeID">ID number of the reference type</param>
		/// <returns>string containing the field name</returns>
		public static string FieldNameFromID(int fieldID, int refTypeID)
		{
			if (refTypes.ContainsKey(refTypeID))
			{
				RefType refType = refTypes[refTypeID];
				return refType.GetFieldNameFromID(fieldID);
			}
			else
				return RefType.NameInvalid;
		}
		
		/// <summary>
		/// Returns the field id given its name and reference type id
		/// </summary>
		/// <param name="fieldName">field name</param>
		/// <param name="refTypeID">reference type id</param>
		/// <returns>field id or -1 if not found</returns>
		public static int FieldIDFromName(string fieldName, int refTypeID)
		{
			if (refTypes.ContainsKey(refTypeID))
			{
				RefType refType = refTypes[refTypeID];
				return refType.GetFieldIDFromName(fieldName);
			}
			else
				return RefType.FieldInvalid;
		}
		
		/// <summary>
		/// Gets the list of the fields used by a given reference type.
		/// Copies IDs into a passed in ArrayList.
		/// </summary>
		/// <param name="refTypeID">The reftype to get the IDs for</param>
		/// <param name="IDs">An ArrayList to hold the IDs</param>
		/// <returns>true if sucessful, false otherwise</returns>
		public static bool GetFieldIDs(int refTypeID, ref ArrayList IDs)
		{
			// IDs is cleared, then filled in the dictionary's enumeration order; each field's
			// stored Order is not applied.
			if (refTypes.ContainsKey(refTypeID))
			{
				RefType refType = refTypes[refTypeID];
				refType.FieldIDList(ref IDs);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets the list of the field Names used by a given reference type.
		/// Copies names into a passed in ArrayList.
		/// </summary>
		/// <param name="refTypeID">The reftype to get the names for</param>
		/// <param name="Names">An ArrayList to hold the names</param>
		/// <returns>true if sucessful, false otherwise</returns>
		public static bool GetFieldNames(int refTypeID, ref ArrayList Names)
		{
			if (refTypes.ContainsKey(refTypeID))
			{
				RefType refType = refTypes[refTypeID];
				refType.FieldNames(ref Names);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Get the names of all the reftypes in an arraylist for use
		/// with a ComboBox
		/// </summary>
		/// <returns>the sorted names in alphabetical order</returns>
		public static ArrayList GetRefTypeNames()
		{
			// Returns the shared list itself, so a change made by one caller shows up for every
			// later caller.
			return refTypeNames;
		}
		
		/// <summary>
		/// Returns the XML path given a fieldID. Uses XMLMap subclass
		/// </summary>
		/// <param name="fieldID">ID number of the field</param>
		/// <returns>string containing the XML path for that field</returns>
		public static string XMLPathFromFieldID(int fieldID)
		{
			return RefType.XMLMap.GetPathForFieldID(fieldID);
		}
		
		/// <summary>
		/// Returns whether or not to hide field from XML converter
		/// </summary>
		/// <param name="fieldID">ID number of the field</param>
		/// <returns>true if field does not translate to XML</returns>
		public static bool XMLHiddenFromFieldID(int fieldID)
		{
			// Unknown field IDs count as hidden.
			return RefType.XMLMap.GetInternalForFieldID(fieldID);
		}
		
		/// <summary>
		/// Returns I/O mode flag for XML field
		/// </summary>
		/// <param name="fieldID">ID number of the field</param>
		/// <returns>"INPUT", "OUTPUT", or "BOTH"/// </returns>
		public static string XMLModeFromFieldID(int fieldID)
		{
			return RefType.XMLMap.GetModeForFieldID(fieldID);
		}

		/// <summary>
		/// Translates EN reference type to Pocket reference type
		/// </summary>
		/// <param name="enRef">EN reference type id</param>
		/// <returns>Service reference type id</returns>
		public static int XlatENToServices(int enRef)
		{
			// Returns -1 for a number with no table entry.
			try
			{
				return refXlatENToServices[enRef];
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Translates Pocket reference type to EN reference type
		/// </summary>
		/// <param name="serRef">Service reference type id</param>
		/// <returns>EN reference type id</returns>
		public static int XlatServicesToEN (int serRef)
		{
			// Returns -1 for a number with no table entry.
			try
			{
				return refXlatServicesToEN[serRef];
			}
			catch
			{
				return -1;
			}
		}
		
		/// <summary>
		/// This class holds data about a given ReferenceType.
		/// Each refType has a dictionary of field structures, keyed on field id.
		/// </summary>
		public class RefType
		{
			/// <summary>
			/// FieldInvalid and RefTypeInvalid are both -1, the value the lookups return on a miss.
			/// </summary>
			public const int FieldInvalid = -1;
			public const int RefTypeInvalid = -1;
			public const string NameInvalid = "<BAD>";
	
			private string refName;
			private int refID;
            private IDictionary<int, FieldEntry> refFields;
			
			/// <summary>
			/// A struct to give field properties a name
			/// </summary>
			private struct FieldEntry
			{
				private string m_name;
				private int m_id;
				private int m_order;
				
				public FieldEntry(string name, int id, int order)
				{
					m_name = name;
					m_id = id;
					m_order = order;
				}
				
				//	PROPERTIES
				public string Name
				{
					get {return m_name;}
				}
				public int ID
				{
					get {return m_id;}
				}
				public int Order
				{
					get {return m_order;}
				}
			}

			// CONSTRUCTORS
			public RefType(int ID, string Name)
			{
				refName = Name;
				refID = ID;
                refFields = new Dictionary<int, FieldEntry>();
			}
	
			public void Add(string fieldName, int fieldID, int fieldOrder)
			{
				FieldEntry entry = new FieldEntry(fieldName, fieldID, fieldOrder);
				// A field ID already present throws ArgumentException.
				refFields.Add(fieldID, entry);
			}
		
			public void Remove(int fieldID)
			{
				if (refFields.ContainsKey(fieldID))
					refFields.Remove(fieldID);
			}
		
			//	PROPERTIES
			public string Name
			{
				get {return this.refName;}
			}
			public int ID
			{
				get {return this.refID;}
			}
		
			public string GetFieldNameFromID(int fieldID)
			{
				if (refFields.ContainsKey(fieldID))
					return refFields[fieldID].Name;
				else
					return NameInvalid;
			}
		
			public int GetFieldIDFromName(string fieldName)
			{
				FieldEntry fieldEntry;
				foreach (int key in refFields.Keys)
				{
					fieldEntry = refFields[key];
					if (fieldEntry.Name == fieldName)
						return key;
				}
				return FieldInvalid;
			}
		
			public bool FieldIDList(ref ArrayList ids)
			{
				try
				{
					// On an exception the caller's list may be left partly filled, and false is
					// returned.
					ids.Clear();
					foreach (int key in refFields.Keys)
					{
						ids.Add(key);
					}
				}
				catch (Exception)
				{
					return false;
				}
				return true;
			}

			public bool FieldNames(ref ArrayList names)
			{
				try
				{
					names.Clear();
					foreach (FieldEntry fieldEntry in refFields.Values)
					{
						names.Add(fieldEntry.Name);
					}
				}
				catch (Exception)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Subclass of RefType
			/// Loads data from a resource and parses it into a special dictionary
			/// </summary>
			public class XMLMap
			{
				private static Dictionary<int, XMLPath> xMap;		// mapping with int as the key
				private static Dictionary<string, int> pathMap;		// mapping with xml path as the key
				private static Dictionary<string, int> sqlMap;		// mapping with sql name as the key
				
				/// <summary>
				/// Loads XML map from the FieldMap resource
				/// </summary>
				public static void LoadXMLMap()
				{
					xMap = new Dictionary<int, XMLPath>();
					pathMap = new Dictionary<string, int>();
					sqlMap = new Dictionary<string, int>();

					XmlParserContext context = new XmlParserContext(null, null, null, 
						XmlSpace.None);

					string id = null;
					string intern = null;
					string path = null;
					string mode = null;
					string sql = null;

					try
					{
						// open the reader and read the FieldMap resource
						XmlTextReader reader = new XmlTextReader (Resources.FieldMap, 
							XmlNodeType.Element, context);
						while (reader.Read())
						{
							// handle elements
							if (reader.NodeType == XmlNodeType.Element)
							{
								switch (reader.Name.ToUpper())
								{
									case "FIELD":
                                        {
									    id = reader.GetAttribute("id");
									    intern = reader.GetAttribute("internal");
									    path = reader.GetAttribute("path");
									    mode = reader.GetAttribute("mode");
									    sql = reader.GetAttribute("sql");
									
									    // Every FIELD needs integer id and internal attributes and
									    // non-null path and sql, and path and sql must be unique
									    // across fields. A breach throws, the catch ends loading,
									    // and later fields are left out. xMap gets the entry
									    // first, so a duplicate path leaves that field in xMap
									    // only.
									    int key = int.Parse(id);
									    XMLPath entry = new XMLPath(key, 
									        int.Parse(intern), path,
									        mode, sql);
									    xMap.Add(key, entry);
									    pathMap.Add(path,key);
									    sqlMap.Add(sql, key);
									    break;

                                        }
								}
							}
						}
					}
					catch
					{
					}
				}
				
				public static string GetPathForFieldID(int fieldID)
				{
					// NameInvalid ("<BAD>") for an unknown ID; the mode and sql getters do the
					// same.
					if (xMap.ContainsKey(fieldID))
						return xMap[fieldID].Path;
					else
						return NameInvalid;
				}
				
				public static bool GetInternalForFieldID(int fieldID)
				{
					// Unknown IDs report true, matching XMLHiddenFromFieldID.
					if (xMap.ContainsKey(fieldID))
						return xMap[fieldID].Internal;
					else
						return true;
				}
				
				public static string GetModeForFieldID(int fieldID)
				{
					if (xMap.ContainsKey(fieldID))
						return xMap[fieldID].Mode;
					else
						return NameInvalid;
				}
				
				/// <summary>Gets the SQL column name mapped to a particulat field ID</summary>
				/// <param name="fieldID">Field ID number</param>
				/// <returns>SQL column name</returns>
				public static string GetSqlForFieldID(int fieldID)
				{
					if (xMap.ContainsKey(fieldID))
						return xMap[fieldID].Sql;
					else
						return NameInvalid;
				}

				/// <summary>
				/// Retrieves the field ID mapped to a certain path.
				/// Necessary for table columns XML.
				/// </summary>
				/// <param name="path">Path to get ID for (eg table/column[@field])</param>
				/// <returns>field ID number</returns>
				public static int GetFieldIDForPath(string path)
				{
					if (pathMap.ContainsKey(path))
						return pathMap[path];
					else
						return FieldInvalid;
				}

				/// <summary>
				/// Retrieves the field ID used as the SQL column name
				/// </summary>
				/// <param name="sql">SQL column name to get ID for</param>
				/// <returns>field ID to use as SQL column name</returns>
				public static int GetFieldIDForSql(string sql)
				{
					if (sqlMap.ContainsKey(sql))
						return sqlMap[sql];
					else
						return FieldInvalid;
				}

				/// <summary>
				/// Appends to the caller's list without clearing it, then sorts the whole list,
				/// including items already there.
				/// </summary>
				public static void GetAllPaths(ref ArrayList array)
				{
					foreach (int key in xMap.Keys)
					{
						array.Add(xMap[key].Path);
					}
					array.Sort();
				}

				/// <summary>
				/// Holds the XML map for the current field ID
				/// </summary>
				private class XMLPath
				{
					private int mapFieldID;
					private bool mapInternal;
					private string mapPath;
					private string mapMode;
					private string mapSql;

					public XMLPath(int fieldID, int intern, string path, string mode, string sql)
					{
						this.mapFieldID = fieldID;
						// Any nonzero value counts as true.
						this.mapInternal = (intern == 0 ? false : true);
						this.mapPath = path;
						this.mapMode = mode;
						this.mapSql = sql;
					}
					public int ID
					{
						get {return mapFieldID;}
					}
					public bool Internal
					{
						get {return mapInternal;}
					}
					public string Path
					{
						get {return mapPath;}
					}
					public string Mode
					{
						get {return mapMode;}
					}
					public string Sql
					{
						get {return mapSql;}
					}
				}
			}
		}
	}
}
