using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Data.SqlServerCe;

namespace EndNote
{
    /// <summary>
    /// 
    /// This class accesses the database using SQL queries.
    /// 
    /// </summary>
    public class SQLDB
    {
        private SqlCeConnection connection;
        private bool connected;     // flag to indicate database connection
        private string errorMsg = "";           // storage for last error message
        private string libName = "";            // memory storage of library name

        public SQLDB()
        {

       
        }

        ~SQLDB()
        {
         
         
        }

        /// <summary>
        /// Check to see if a connection was established with the database
        /// </summary>
        public bool Connected
        {
            get
            {
                return connected;
            }
        }

        /// <summary>
        /// Open a connection to the library database.
        /// </summary>
        /// <returns>
        /// Returns true if open was succesful.
        /// </returns>
        public bool Open()
        {
            // Both fields are reset before trying, so a failed open leaves the object not
            // connected and with no library selected.
            connected = false;
            libName = "";

            // The database file path comes from the stored preferences; nothing else is placed in
            // the connection string.
            string connstring = "Data Source = " + 
                                PrefStorage.LibraryLocation +
                                ";";

            try
            {
                // A connection still open from an earlier call is closed before it is replaced.
                if (connection != null)
                    connection.Close();
                connection = new SqlCeConnection(connstring);
                try
                {
                    connection.Open();
                }
                catch (SqlCeException e)
                {
                    // Only this native error code triggers an in-place upgrade of the file
                    // followed by a second open. Any other SqlCeException is rethrown to the outer
                    // catch.
                    if (e.NativeError == 25138)
                    {
                        // version upgrade
                        SqlCeEngine engine = new SqlCeEngine(connstring);
                        engine.Upgrade();
                        // If the upgrade or the second open throws, the outer catch records the
                        // message and Open returns false.
                        connection.Open();
                    }
                    else
                    {
                        throw (e);
                    }
                }

                connected = true;
            }
            catch (Exception e)
            {
                // The connection string is appended so the message shows which file failed to
                // open.
                errorMsg = e.Message + ": " + connstring;
                connected = false;
            }

            return connected;
        }

        /// <summary>
        /// Close the database connection.
        /// </summary>
        public void Close()
        {
            // Clearing the name makes PreCheck fail until LibraryName is set again, even after a
            // later reconnect.
            libName = "";
            
            connection.Close();
            connected = false;
        }

        /// <summary>
        /// Every read and write of the name is mirrored into PrefStorage, so the stored preference
        /// always matches the in-memory value.
        /// </summary>
        public string LibraryName
        {
            set
            {
                libName = value;
                PrefStorage.LibraryName = value;
            }

            get
            {
                PrefStorage.LibraryName = libName;
                return libName;
            }
        }

        /// <summary>
        /// Get the last recored error message;
        /// </summary>
        /// <returns>string</returns>
        public string GetErrorMsg()
        {
            return errorMsg;
        }

        /// <summary>
        /// Return the library open state and connection state.
        /// </summary>
        /// <returns>Returns true if the database is open and the connection is active</returns>
        public bool PreCheck()
        {
            if (libName.Length == 0)
            {
                errorMsg = "Library not open";
                return false;
            }

            if (!connected)
            {
                errorMsg = "Not connected";
                return false;
            }           

            return true;
        }

        /// <summary>
        /// Get the data for one refernece
        /// </summary>
        /// <param name="deviceID">Database ID of the record.</param>
        /// <param name="record">Dictionary of string arrays with the record data that makes up the reference.</param>
        /// <returns>Returns true if SQL is completed.  False is returned on error.</returns>
        public bool GetRecordByID(int deviceID, ref Dictionary<int, string> record)
        {          

            bool ret = PreCheck();
            // The record is cleared even when PreCheck fails, so callers never see stale fields.
            record.Clear();

            if (ret)
            {
                // select the matching record
                string sqlQuery =

                    "SELECT * FROM Libraries " +
                    "WHERE LibraryName='" + libName.Replace("'", "''") + "' " +
                    "AND DeviceId='" + deviceID.ToString() + "';";

                // Each field ID maps to one entry per returned row. If no row matches, the
                // dictionary stays empty and the record comes back empty with a true result.
                Dictionary<int, ArrayList> results = new Dictionary<int, ArrayList>();
                ret = SqlQueryMultiResult(sqlQuery, ref results);
                if (ret)
                {
                    // put the data of the results into the record
                    foreach (int key in results.Keys)
                    {
                        // Only the first row is used, and columns without a field ID are absent
                        // from the results.
                        record[key] = (string) results[key][0];
                    }
                }   
            }

            return ret;          
        }

        public bool UpdateRecordByID(int deviceID, Dictionary<int, string> record)
        {
            // build the SQL Query update statement
            String sqlColValues = "";

            bool ret = PreCheck();
            if (ret)
            {
                string sqlName;
                // Fields whose ID has no SQL column map to NameInvalid and are skipped.
                foreach (int key in record.Keys)
                {                    
                    sqlName = RefTypeTable.RefType.XMLMap.GetSqlForFieldID(key);
                    if (sqlName != RefTypeTable.RefType.NameInvalid)
                    {
                        sqlColValues += ", " + sqlName + " = '" + sqlEncode(record[key]) + "'";
                    }
                }
                
                // Modified = 'Y' is always set first, so each mapped field is appended with a
                // leading comma. With no mapped fields, only the flag changes.
                string sqlQuery = "UPDATE Libraries SET Modified = 'Y' " +
                    sqlColValues + " WHERE " +
                    "LibraryName = '" + libName.Replace("'", "''") + "' AND DeviceId = '" + deviceID.ToString() + "'";
                ret = SqlQueryNoResult(sqlQuery);
            }

            // Run the update
            return ret;
        }

        /// <summary>
        /// Retrieve the data contained in a single SQLName field of a database record
        /// </summary>
        /// <param name="deviceID">Database ID of refernece to retrieve from.</param>
        /// <param name="sqlName">SQL name of the field to be retrieved.</param>
        /// <param name="data">String storage for the data contained in the field.</param>
        /// <returns></returns>
        public bool GetSingleFieldByName(int deviceID, string sqlName, ref string data)
        {
            bool ret = PreCheck();

            if (ret)
            {
                // Construct the query
                string sqlQuery = "SELECT " + sqlName + " FROM Libraries" +
                    " WHERE LibraryName = '" + libName.Replace("'", "''") + "'" +
                    " AND DeviceId = '" + deviceID.ToString() + "';";

                // Perform the query
                object sqlData = (null);
                // A query that matches no row still succeeds and leaves sqlData null, so ToString
                // throws and the catch reports the failure.
                if (SqlQuerySingleResult(sqlQuery, ref sqlData))
                {
                    try
                    {
                         // Stored values hold bare CR line breaks, and decoding turns them back
                         // into CRLF.
                         data = sqlDecode(sqlData.ToString());
                    }
                    catch (Exception e)
                    {
                        errorMsg = e.Message;
                        ret = false;
                    }
                }
                else
                {
                    errorMsg = "sql query failed: " + sqlQuery;
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Set the data contained in a single SQLName field by SQL name
        /// </summary>
        /// <param name="deviceID">DeviceID of the record in the database</param>
        /// <param name="sqlName">String with the SQL name for the field to modify.</param>
        /// <param name="data">String with the new data.</param>
        /// <returns>Returns true if query succes.</returns>
        public bool UpdateSingleFieldByName(int deviceID, string sqlName, string data)
        {
            bool ret = PreCheck();
            if (ret)
            {
                // Construct the query
                string sqlQuery = 
                    "UPDATE Libraries SET " + sqlName + 
                    " = '" + sqlEncode(data) + "'" +
                    " where LibraryName = '" + libName.Replace("'", "''") +
                    "' AND DeviceId = '" + deviceID.ToString() + "';";

                // Perform the query
                if (SqlQueryNoResult(sqlQuery))
                {
                    ret = true;
                }
                else
                {
                    errorMsg = "sql query failed: " + sqlQuery;
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Add a reference to the database from an aggregate XML. The DB ID of the
        /// reference is returned.
        /// </summary>
        /// <param name="inXML">String with the XML containing the raw data</param>
        /// <param name="deviceID">int variable to contain returned database ID from the insertion.</param>
        /// <returns>Returns true if the add was successful.</returns>
        public bool AddRSXMLRecord(string inXML, ref int deviceID)
        {
         
            bool ret = PreCheck();
            if (ret)
            {
                Dictionary<int, string> record = new Dictionary<int,string>(); 
                // The XML is converted first, and nothing is inserted if parsing fails.
                ret = ConvertRSXMLToRecord(inXML, ref record);
                if (ret)
                {
                    ret = AddRecord(record, ref deviceID);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Convert XML output from handheld into record
        /// </summary>
        /// <param name="inXML">XML string</param>
        /// <param name="record">Dictionary of string array giving fieldIDs and values</param>
        /// <returns>bool</returns>
        public bool ConvertRSXMLToRecord(string inXML, ref Dictionary<int, string> record)
        {
            record.Clear();
            string strippedXML = _stripStyles(inXML);

            bool ret = true;

            // Parse the XML
            Utils.XmlPath path = new Utils.XmlPath();

            try
            {                
                // Parsing as an element fragment allows the input to carry more than one top-level
                // element.
                XmlParserContext pcxt = new XmlParserContext(null, null, null, System.Xml.XmlSpace.None);
                string fullPath = "";
                string tagData = "";
                System.Xml.XmlTextReader tr = new XmlTextReader(
                    strippedXML, System.Xml.XmlNodeType.Element, pcxt);

                while (tr.Read())
                {
                    // If the reader is at the start of an element... 
                    if (tr.NodeType == XmlNodeType.Element)
                    {
                        // Push element onto path stack; an empty element such as <notes/> has no
                        // end element to pop it, so it is not pushed.
                        if (!tr.IsEmptyElement)
                            path.Add(tr.Name);
                    }
                    else if (tr.NodeType == XmlNodeType.Text)
                    {
                        // dump data to pool
                        tagData = tr.Value;
                    }
                    else if (tr.NodeType == XmlNodeType.EndElement)
                    {

                        // Check to see if a matching item exists in the XML-SQL table
                        fullPath = path.PathString;
                        int fieldID = RefTypeTable.RefType.XMLMap.GetFieldIDForPath(fullPath);

                        if (fieldID != RefTypeTable.RefType.FieldInvalid)
                        {
                            // Multi-valued ("M") fields gather repeated elements into one value
                            // joined by CRLF. For example, two author elements "A" and "B" give
                            // "A\r\nB". Other fields keep the last occurrence.
                            if (RefTypeTable.RefType.XMLMap.GetModeForFieldID(fieldID) == "M")
                            {
                                if (record.ContainsKey(fieldID))
                                {
                                    record[fieldID] = record[fieldID] + "\r\n" + tagData;
                                }
                                else
                                {
                                    record[fieldID] = tagData;
                                }
                            }
                            else
                            {
                                record[fieldID] = tagData;
                            }
                        }

                        // The pending text is cleared at every end element, so a mapped element
                        // with no text never takes the text of an unmapped one before it.
                        tagData = "";

                        // Pop element off path stack
                        path.Remove(tr.Name);
                    }
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                ret = false;
            }
 
            return ret;
        }

        /// <summary>
        /// Add a record
        /// </summary>
        /// <param name="record">Dictionary stringarray containing the data to write into the record</param>
        /// <param name="deviceId">int to receive the new reocrd deviceID from the database</param>
        /// <returns>bool returns true on success.</returns>
        public bool AddRecord(Dictionary<int,string> record, ref int deviceID)
        {
            
            string sqlQuery = "";

            // Every new row is tagged with the open library and flagged as added for the next
            // sync.
            string sqlFields = "LibraryName,Added";
            string sqlValues = "'" + libName.Replace("'", "''") + "','Y'";

            bool ret = PreCheck();
            if (ret)
            {
                string sqlName;
                foreach (int key in record.Keys)
                {
                    sqlName = RefTypeTable.RefType.XMLMap.GetSqlForFieldID(key);
                    // Unmapped fields and empty values are left out, so those columns take their
                    // database defaults.
                    if (sqlName != RefTypeTable.RefType.NameInvalid && record[key].Length > 0)
                    {

                        sqlFields = sqlFields + "," + sqlName;

                        string value = record[key];
                        // Quotes are doubled and all line breaks are normalised to CR before
                        // insertion.
                        value = sqlEncode(value);
                        sqlValues = sqlValues + ",'" + value + "'";
                    }
                }

                object newID = (null);
                sqlQuery = "INSERT INTO Libraries (" +
                    sqlFields +
                    ") VALUES (" +
                    sqlValues + ");";

                ret = SqlQueryNoResult(sqlQuery);
                if (ret == true)
                {
                    // @@IDENTITY is read on the same connection right after the insert, so it
                    // yields the new row's DeviceId. It is skipped if the insert failed.
                    ret = SqlQuerySingleResult("Select @@IDENTITY;", ref newID);
                    if (ret)
                    {
                        deviceID = System.Convert.ToInt32(newID);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Helper for determining single or multi
        /// </summary>
        /// <param name="xw"></param>
        /// <param name="mode">String "M" for multi, "S" for single</param>
        /// <param name="tag"></param>
        /// <param name="data"></param>
        private void _multiOrNot(ref myXMLWriter xw, string mode, string tag, string data)
        {
            if (mode == "M")
            {
                // is multitag
                xw.MultiTag(tag, data);
            }
            else
            {
                xw.StartElement(tag);
                xw.Content(data);
                xw.EndElement();
            }            
        }

        /// <summary>
        /// Retrieve a remote style XML encoded reference.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public bool GetRSXMLRecord(int deviceID, ref string xml)
        {
           
            bool ret = PreCheck();
            if (ret)
            {
                // Retrieve record data as XML
                Dictionary<int,string> record = new Dictionary<int,string>();
                ret = GetRecordByID(deviceID, ref record);
                if (ret)
                {
                    // Every mapped path is visited, and internal fields and empty values are
                    // skipped.
                    ArrayList internalTags = new ArrayList();
                    RefTypeTable.RefType.XMLMap.GetAllPaths(ref internalTags);

                    Dictionary<string, ArrayList> grouped_tags = new Dictionary<string,ArrayList>();

                    // Get the grouped tags. 
                    grouped_tags["contributors"] = new ArrayList();
                    grouped_tags["titles"] = new ArrayList();
                    grouped_tags["urls"] = new ArrayList();
                    grouped_tags["dates"] = new ArrayList();
                    grouped_tags["keywords"] = new ArrayList();
                        
                    // xml writer does not use streaming.
                    myXMLWriter xw = new myXMLWriter();
                    xw.StartElement("records");
                    xw.StartElement("record");
                    
                    // Now run through the items.
                    foreach (string path in internalTags)
                    {
                        int fieldID = RefTypeTable.RefType.XMLMap.GetFieldIDForPath(path);
                        string mode = RefTypeTable.RefType.XMLMap.GetModeForFieldID(fieldID);

                        if (!RefTypeTable.RefType.XMLMap.GetInternalForFieldID(fieldID))
                        {
                            // Split the path...
                            string[] split_path = path.Split('/');

                            // Get the data from the record.                        
                            if (record.ContainsKey(fieldID) && record[fieldID].Length > 0)
                            {
                                if (grouped_tags.ContainsKey(split_path[0]))
                                {
                                    // This is part of a group.                                    
                                    grouped_tags[split_path[0]].Add(fieldID);
                                }
                                else
                                {
                                    // Write a non-grouped item.
                                    _multiOrNot(ref xw, mode, split_path[0], record[fieldID]);
                                }
                            }
                        }
                    }

                    // Groups come after all ungrouped fields, and a group with no non-empty fields
                    // writes no element.
                    foreach (string outertag in grouped_tags.Keys)
                    {
                        ArrayList innertag_fields = grouped_tags[outertag];

                        // Write the grouped ourter tag if there are any inner.
                        if (innertag_fields.Count > 0)
                        {
                            xw.StartElement(outertag);

                            foreach (int fieldID in innertag_fields)
                            {
                                string path = RefTypeTable.RefType.XMLMap.GetPathForFieldID(fieldID);
                                string mode = RefTypeTable.RefType.XMLMap.GetModeForFieldID(fieldID);

                                string[] split_path = path.Split('/');

                                // A two-part path such as "titles/title" writes its tag straight
                                // under the group. A three-part path adds an intermediate wrapper
                                // element.
                                if (split_path.Length == 2)
                                {
                                    // tag has no namespace
                                    _multiOrNot(ref xw, mode, split_path[1], record[fieldID]);
                                }
                                else
                                {
                                    // is in namespace
                                    xw.StartElement(split_path[1]);
                                    _multiOrNot(ref xw, mode, split_path[2], record[fieldID]);
                                    xw.EndElement();
                                }
                            }

                           xw.EndElement();
                        }                        
                    }
                    
                    // This closes "record" and "records", plus anything left open.
                    xw.EndAllElements();
                    xml = xw.GetOutput();
                }
            }

            return ret;
        }

        /// <summary>
        /// Remove multiple-authors from a datatable for fast/all record returns.
        /// </summary>
        /// <param name="recList"></param>
        public void StripMultiAuthors(ref DataTable recList)
        {
            // Multiple authors are stored as one CR-separated value, and list views keep only the
            // first. For example, "Smith\rJones" becomes "Smith".
            if (recList.Columns.Contains("author"))
            {
                for (int i = 0, n = recList.Rows.Count; i < n; ++i)
                {
                    DataRow row = recList.Rows[i];
                    row["author"] = recList.Rows[i]["author"].ToString().Split('\r')[0];
                }
            }
        }

        /// <summary>
        /// Get a list of all the contents of the database as a list of records
        /// </summary>
        /// <param name="recList"></param>
        /// <returns></returns>
        public bool GetAllRecListDataTable(ref DataTable recList)
        {
         
            bool ret = PreCheck();
            if (ret)
            {

                // Rows flagged Deleted are hidden from listings even though they remain in the
                // table until purged.
                string sqlQuery = "SELECT DeviceId,author,year,title FROM Libraries WHERE LibraryName = '" + libName.Replace("'", "''") + "' AND Deleted = 'N'";
                ret = SqlQueryMultiResultDataTable(sqlQuery, ref recList);
                if (ret)
                {
                    StripMultiAuthors(ref recList);
                }
            }

            return ret;
        }

        /// <summary>
        /// Find all the authors, years, or titles of records matching the
        /// search string.
        /// </summary>
        /// <param name="searchStr"></param>
        /// <param name="recList"></param>
        /// <returns></returns>
        public bool GetSearchRecListDataTable(
            string searchStr,
            ref DataTable recList)
        {

            string searchName = "";

            ArrayList fieldIDs = new ArrayList();
            // The searched columns come from the field IDs returned for this value. Each one adds
            // an OR'd LIKE '%text%' condition.
            RefTypeTable.GetFieldIDs(31, ref fieldIDs);

            // Quotes are doubled so the search text stays inside its string literal.
            searchStr = searchStr.Replace("'", "''");

            bool ret = PreCheck();
            if (ret)
            {
                string sqlName;
                foreach (int key in fieldIDs)
                {
                    sqlName = RefTypeTable.RefType.XMLMap.GetSqlForFieldID(key);

                    if (searchName.Length > 0)
                    {
                        searchName += " OR ";
                    }

                    // If the field list is empty, the query ends with "AND ()".
                    searchName += sqlName + " LIKE '%" + searchStr + "%'";
                }

                String sqlQuery = "SELECT DeviceId,author,year,title FROM Libraries" +
                    " WHERE LibraryName = '" + libName.Replace("'", "''") + "'" +
                    " AND Deleted = 'N' AND (" + searchName + ");";

                ret = SqlQueryMultiResultDataTable(sqlQuery, ref recList);
                if (ret)
                {
                    StripMultiAuthors(ref recList);
                }
            }

            return ret;
        }

        /// <summary>
        /// Retrieve a data table form the portion of the fields usedby fast search.
        /// </summary>
        /// <param name="searchStr"></param>
        /// <param name="recList"></param>
        /// <returns></returns>
        public bool GetFastSearchRecListDataTable(
            string searchStr,
            ref DataTable recList)
        {
          
            string searchName = "";

            string escapedSearchStr = searchStr.Replace("'", "''");

            // Fast search looks only at the three columns that the list view shows.
            ArrayList fastSearchFields = new ArrayList();

            fastSearchFields.Add("author");
            fastSearchFields.Add("year");
            fastSearchFields.Add("title");

            bool ret = PreCheck();
            if (ret)
            {
                foreach (string fieldName in fastSearchFields)
                {
                    if (searchName.Length > 0)
                    {
                        searchName += " OR ";
                    }

                    searchName += fieldName + " LIKE '%" + escapedSearchStr + "%'";
                }

                String sqlQuery = "SELECT DeviceId,author,year,title FROM Libraries" + 
                    " WHERE LibraryName = '" + libName.Replace("'", "''") + "'" +
                    " AND Deleted = 'N' AND (" + searchName + ");";

                ret = SqlQueryMultiResultDataTable(sqlQuery, ref recList);
                if (ret)
                {
                    StripMultiAuthors(ref recList);
                }
            }

            return ret;
        }

        /// <summary>
        /// Convenience functions for marking record states by reference.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns>bool returns true if set was successful.</returns>
        public bool SetRecAdded(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Added", "Y");
        }

        public bool SetRecModified(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Modified", "Y");
        }

        public bool SetRecDeleted(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Deleted", "Y");
        } 

        public bool ResetRecAdded(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Added", "N");
        }

        public bool ResetRecModified(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Modified", "N");
        }

        public bool ResetRecDeleted(int deviceID)
        {
            return UpdateSingleFieldByName(deviceID, "Deleted", "N");
        }

        /// <summary>
        /// Convenience function for clearing allstate flags for the record on just one record or on the
        /// entire database.
        /// </summary>
        /// <param name="deviceID">deviceID of the record to clear flags of</param>
        /// <returns>Returns true if successful.</returns>
        public bool ClearAllFlags(int deviceID)
        {
            bool ret = PreCheck();
            if (ret)
            {
                // The match is on DeviceId alone, with no LibraryName filter, so the flags of that
                // row are reset whatever library it belongs to.
                ret = SqlQueryNoResult("UPDATE Libraries SET Added='N',Deleted='N',Modified='N' where DeviceId='" + deviceID.ToString() + "';");
            }

            return ret;
        }

        public bool ClearAllFlags()
        {
            ArrayList recIds = new ArrayList();
            int deviceID;

            bool ret = PreCheck();
            if (ret)
            {
                // The modified list excludes added rows (see GetListOfModifiedRecords), so added
                // rows are cleared in a second pass. Rows flagged only as deleted are not cleared
                // here.
                ret = GetListOfModifiedRecords(ref recIds);

                if (ret)
                {
                    // IDs arrive as strings from SqlQueryMultiResult and are parsed back to int.
                    // The loop stops at the first failure.
                    foreach(string recId in recIds)
                    {
                       deviceID = Int32.Parse(recId);
                       ret = ClearAllFlags(deviceID);
                       if (!ret)
                       {
                           break;
                       }
                    }

                    // The same list object is reused, and it must be emptied so that the first
                    // pass's IDs are not cleared twice.
                    recIds.Clear();

                    ret = GetListOfAddedRecords(ref recIds);

                    if (ret)
                    {
                        foreach (string recId in recIds)
                        {
                            deviceID = Int32.Parse(recId);
                            ret = ClearAllFlags(deviceID);
                            if (!ret)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Retrieve the count of all records in the library not marked for deletion.
        /// </summary>
        /// <param name="count">Returned count for undeleted records.</param>
        /// <returns>Returns true if query completed.</returns>
        public bool GetRecCount(ref int count)
        {
            bool ret = PreCheck();
            count = 0;

            if (ret)
            {
                object result = (null);
                string sqlQuery = "SELECT COUNT(*) FROM Libraries WHERE LibraryName = '" + 
                    libName.Replace("'", "''") + "' AND Deleted = 'N'";

                ret = SqlQuerySingleResult(sqlQuery, ref result);
                if (ret)
                {
                    // COUNT(*) comes back as a boxed int, so the direct cast applies.
                    count = (int) result;
                }
            }

            return ret;
        }

        /// <summary>
        /// Escape single quote marks for SQL and change linebreaks to CR.
        /// </summary>
        /// <param name="input">String to escape.</param>
        /// <returns>Escaped string.</returns>
        public string sqlEncode(string input)
        {
            // Replacements run in order. CRLF must collapse before lone LF, or "\r\n" would become
            // "\r\r". For example, "a\r\nb\nc" becomes "a\rb\rc".
            string output = input.Replace("'", "''");
            output = output.Replace("\r\n", "\r");
            output = output.Replace("\n", "\r");
            return output;
        }

        /// <summary>
        /// Unescape a string for a query.
        /// </summary>
        /// <param name="input">String to unescape.</param>
        /// <returns>Unescaped string.</returns>
        public string sqlDecode(string input)
        {
            // This expands every stored CR to CRLF and is the inverse of sqlEncode's line-break
            // handling.
            string output = input.Replace("\r","\r\n");
            return output;
        }
        /// <summary>
        /// Craft a simple query to the database specified with no return values.
        /// </summary>
        /// <param name="query"></param>
        public bool SqlQueryNoResult(string query)
        {
            
            bool ret = true;

            SqlCeCommand cmd = connection.CreateCommand();
            cmd.CommandText = query;

            try
            {
                // Errors are caught and stored in errorMsg; callers only see false.
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                ret = false;
            }

            if (cmd != null)
            {
                cmd.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Retrieve a return value to an SQL Query
        /// </summary>
        /// <param name="query">String containing the SQL statement to get the return value for.</param>
        /// <param name="result">String result parameter.</param>
        /// <returns>Returns true of the query was successful.</returns>
        public bool SqlQuerySingleResult(string query, ref object result)
        {
            bool ret = true;

            SqlCeCommand cmd = null;
            SqlCeDataReader reader = null;

            cmd = connection.CreateCommand();
            cmd.CommandText = query;

            try
            {
                reader = cmd.ExecuteReader();

                // Get the result
                if (reader.Read())
                {
                    result = reader.GetValue(0);
                    ret = true;
                }                   
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                ret = false;
            }

            // Perform cleanup.
            if (cmd != null)
            {
                cmd.Dispose();
            }

            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Perform a query that returns a multi-column row. 
        /// Returns a Dictionary of ArrayLists storing SQL query return data.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="result">Reference to store the dictionary that contains an ArrayList with the query results
        /// indexed by field ID.</param>
        /// <returns></returns>
        public bool SqlQueryMultiResult(string query, ref Dictionary<int, ArrayList> result)
        {
            bool ret = true;

            // The column-to-field-ID map is built once, from the first row's schema, and reused
            // for every later row.
            bool lookupNotBuilt = true;
            ArrayList fieldIDLookup = new ArrayList();
            SqlCeDataReader reader = null;
            SqlCeCommand cmd = connection.CreateCommand();
            cmd.CommandText = query;

            try
            {
                reader = cmd.ExecuteReader();         
                
                // Get tag names
                while (reader.Read())
                {
                    if (lookupNotBuilt)
                    {
                        lookupNotBuilt = false;

                        // set up the return containers, and a mapping from return index to fieldID
                        for (int i = 0; i < reader.FieldCount; ++i)
                        {
                            string sqlName = reader.GetName(i);
                            int fieldID = RefTypeTable.RefType.XMLMap.GetFieldIDForSql(sqlName);

                            // The lookup keeps one entry per column, including FieldInvalid, so the
                            // indexes stay aligned with reader positions.
                            fieldIDLookup.Add(fieldID);

                            // if marked internal, skip it on further processing.
                            if (fieldID != RefTypeTable.RefType.FieldInvalid)
                            {
                                result[fieldID] = new ArrayList();
                            }
                        }
                    }

                    // fill in the data.
                    for (int i = 0; i < reader.FieldCount; ++i)
                    {
                        int fieldID = (int) fieldIDLookup[i];

                        // if marked internal, skip it on further processing.
                        if (fieldID != RefTypeTable.RefType.FieldInvalid)
                        {
                            if (reader.IsDBNull(i))
                            {
                                // NULL is stored as an empty string, so every list has one entry
                                // per row.
                                result[fieldID].Add("");
                            }
                            else
                            {
                                result[fieldID].Add(sqlDecode(reader.GetValue(i).ToString()));
                            }    
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                ret = false;                
            }

            if (cmd != null)
            {
                cmd.Dispose();
            }

            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Execute a sql query that returns multiple columns and return them as a data table
        /// </summary>
        /// <param name="query"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool SqlQueryMultiResultDataTable(string query, ref DataTable result)
        {
            SqlCeCommand command = null;
            SqlCeDataAdapter data = null;

            try
            {
                command = new SqlCeCommand(query,connection);
                data = new SqlCeDataAdapter();
                // A new table replaces whatever the caller passed in.
                result = new DataTable();
                data.SelectCommand = command;

                // BeginLoadData suspends constraint checks and index maintenance during the fill.
                result.BeginLoadData();
                data.Fill(result);
                result.EndLoadData();

                data.Dispose();
                command.Dispose();

                return true;
            }
            catch (Exception e)
            {
                // Perform cleanup
                if (data != null)
                {
                    data.Dispose();
                }
                
                if (command != null)
                {
                    command.Dispose();
                }

                errorMsg = e.Message;

                return false;
            }
        } 

        /// <summary>
        /// Remove all of the styles from a record.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        static public string _stripStyles(string input)
        {
            // Split the XML at every < into a series of elements
            string[] tagSplit = input.Split('<');

            // Go through the styles by splitting with "<"
            // it creates an extra blank at the front...
            for(int i = 0; i < tagSplit.Length; i++)
            {
                string element = tagSplit[i];

                // Restore the opening bracket removed by the split
                if (element.Length > 0)
                {
                    element = "<" + element;
                }

                // Test for a style opening or closing token
                if (element.StartsWith("<style") ||
                    element.StartsWith("</style"))
                {
                    // remove the style up to the end of the tag, it's pointless
                    int endOfTag = element.IndexOf('>');
                    
                    // Remove the element up to the ending bracket            
                    if (endOfTag != -1) 
                    {
                        element = element.Substring(endOfTag + 1);
                    }
                }

                // Insert the element back into the array.
                tagSplit[i] = element;                
            }

            // join back into a single string.
            string outp = "";
            for(int i = 0; i < tagSplit.Length; i++)
            {
                outp += tagSplit[i];
            }
            
            // Return the joined string.
            return outp;
        }

        /// <summary>
        /// Delete all records from the database.
        /// </summary>
        public bool ClearDatabase()
        {
            // This runs without PreCheck and removes the rows of every library, not just the open
            // one.
            return SqlQueryNoResult("DELETE from Libraries;");
        }

        /// <summary>
        /// Helper for commonly-needed list manipulations.  Returns ar eference to an array list of values.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="recIDs"></param>
        /// <returns></returns>
        public bool GetListOfDeviceIDs(string sql, ref ArrayList recIds)
        {
            bool ret = PreCheck();
            if (ret)
            {
                Dictionary<int, ArrayList> result = new Dictionary<int, ArrayList>();
                ret = SqlQueryMultiResult(sql, ref result);
                // With no matching rows the result is empty, and recIds is left as the caller
                // passed it.
                if (ret == true && result.Count > 0)
                {
                    // The values are the decoded string forms of the DeviceId column, held under
                    // this field ID.
                    recIds = result[(int)Utils.FieldIDs.fSQLCE_DEVICEID];
                }
            }

            return ret;
        }

        /// <summary>
        /// Retrieve a list of the record IDs of the database listed with an "added" flag
        /// </summary>
        /// <param name="recIds"></param>
        /// <returns></returns>
        public bool GetListOfAddedRecords(ref ArrayList recIds)
        {
            bool ret = PreCheck();
            if (ret)
            {
                ret = GetListOfDeviceIDs("SELECT DeviceId FROM Libraries WHERE LibraryName = '" + libName.Replace("'", "''") + "' AND Added = 'Y';", ref recIds);
            }

            return ret;
        }

        /// <summary>
        /// List ID's of modified records.
        /// </summary>
        /// <param name="recIds"></param>
        /// <returns></returns>
        public bool GetListOfModifiedRecords(ref ArrayList recIds)
        {
            bool ret = PreCheck();
            if (ret)
            {
                // Added rows are excluded, so a record that is both added and modified is reported
                // only as added.
                ret = GetListOfDeviceIDs("SELECT DeviceId FROM Libraries WHERE LibraryName = '" + libName.Replace("'", "''") + "' AND Modified = 'Y' AND Added = 'N';", ref recIds);
            }

            return ret;
        }

        /// <summary>
        /// Retrieves a list of the record IDs of the database tagged for deletion.
        /// </summary>
        /// <param name="recIds"></param>
        /// <returns></returns>
        public bool GetListOfDeletedRecords(ref ArrayList recIds)
        {
            bool ret = PreCheck();
            if (ret)
            {            
                ret = GetListOfDeviceIDs("SELECT DeviceId FROM Libraries WHERE LibraryName = '" + libName.Replace("'", "''") + "' AND Deleted = 'Y';",
                    ref recIds);
            }
            
            return ret;
        }

        public bool MarkForDeletion(int deviceId)
        {
            bool ret = PreCheck();
            if (ret)
            {
                ret = UpdateSingleFieldByName(deviceId, "Deleted", "Y");
            }

            return ret;
        }

        /// <summary>
        /// Delete a record by DeviceID.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool DeleteRecord(int deviceId)
        {
            bool ret = PreCheck();
            if (ret)
            {
                // The match is on DeviceId only, and the row is removed outright rather than
                // flagged.
                ret = SqlQueryNoResult("DELETE FROM Libraries WHERE DeviceId = '" + deviceId.ToString() +"';");
            }

            return ret;
        }

        /// <summary>
        /// Delete all records tagged with the deleted state.
        /// </summary>
        /// <returns></returns>
        public bool DeleteMarkedRecords()
        {
            ArrayList recIds = new ArrayList();

            bool ret = PreCheck();
            if (ret)
            {
                ret = GetListOfDeletedRecords(ref recIds);
                if (ret)
                {
                    int deviceId;
                    // The deletion stops at the first failed delete, leaving the remaining flagged
                    // rows in place.
                    foreach(string recId in recIds)
                    {
                        deviceId = Int32.Parse(recId);
                        ret = DeleteRecord(deviceId);
                        if (!ret)
                        { 
                            break; 
                        }
                    }   
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Report the list of all library names in the database.  
        /// </summary>
        /// <param name="databaseNames"> - Needs to be initialized by caller with a call to new.</param>
        /// <returns></returns>
        public bool GetListOfDatabaseNames(ArrayList databaseNames)
        {
            databaseNames.Clear();

            string sqlQuery = "Select distinct LibraryName from Libraries";
            SqlCeCommand cmd = connection.CreateCommand();
            cmd.CommandText = sqlQuery;
            bool ret = true;

            SqlCeDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL library name stops the scan and returns false. Names read before it
                    // stay in the list.
                    if (reader.IsDBNull(0) == false)
                    {
                        string dbName = reader.GetSqlString(0).Value;
                        databaseNames.Add(dbName);
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                ret = false;
            }

            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
            }       

            if (cmd != null)
            {
                cmd.Dispose();
            }

            return ret;
        }
    }
}
