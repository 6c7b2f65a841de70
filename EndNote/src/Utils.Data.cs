using System;
using System.Text;
using System.Data.SqlServerCe;

namespace EndNote
{
    public partial class Utils
    {
        /// <summary>
        /// Sniffs a record's format from its first tag. Leading characters up to the first '&lt;'
        /// are skipped, and no '&lt;' at all gives RT_UNKNOWN_FORMAT.
        /// </summary>
        public static Enumerations.FileFormat GetRecFormatFromData(char[] data)
        {
            int ver = 0, frmt = 0;
            int pos = 0;
            while (pos < data.Length && data[pos] != '<') // we'll try to skip over big chunks of whitespace here, if there is any.
            {
                pos++;
            }
            if (pos >= data.Length)
            {
                return (Enumerations.FileFormat.RT_UNKNOWN_FORMAT);
            }
            if (data[pos] != '<')
            {
                return (Enumerations.FileFormat.RT_UNKNOWN_FORMAT);
            }
            pos++; // move past the '<'

            // The "<risy" prefix is matched in either case and sets no format code.
            if ((pos < data.Length) && ((data[pos] == 'R') || (data[pos] == 'r')))
            {
                pos++;       // move past the r
                if ((pos < data.Length) && ((data[pos] == 'I') || (data[pos] == 'i')))
                {
                    pos++;       //move past the I
                    if ((pos < data.Length) && ((data[pos] == 'S') || (data[pos] == 's')))
                    {
                        pos++; // move past the s
                        if ((pos < data.Length) && ((data[pos] == 'Y') || (data[pos] == 'y')))
                        {
                            // The tag must close with '>' inside the buffer, or the data is
                            // treated as unknown.
                            while ((pos < data.Length) && (data[pos] != '>'))
                            {
                                pos++;
                            }
                            if (pos >= data.Length)
                            {
                                return (Enumerations.FileFormat.RT_UNKNOWN_FORMAT);
                            }
                            string formatStr = new string(data, 0, pos);
                            try
                            {
                                ver = Int32.Parse(formatStr);
                            }
                            catch (Exception)
                            {
                                ver = 2;
                            }
                        }
                    }
                }
            }
            else if (pos < data.Length)
            {
                // The character right after '<' selects the format. Only uppercase 'E' and 'H'
                // match, and unlisted characters leave frmt at 0.
                switch (data[pos])
                {
                    case 'E':
                        frmt = (int)Enumerations.FileFormat.RT_DOCJET_1;
                        break;
                    case 'H':
                        frmt = (int)Enumerations.FileFormat.RT_DOCJET_2;
                        break;
                    case '0':
                        // "<00" gives RT_VERSION_2, while '0' followed by anything else gives
                        // RT_VERSION_3.
                        if (((pos + 1) < data.Length) && data[pos + 1] == '0')
                        {
                            frmt = (int)Enumerations.FileFormat.RT_VERSION_2;
                        }
                        else
                        {
                            frmt = (int)Enumerations.FileFormat.RT_VERSION_3;
                        }
                        break;
                    case '1':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_4;
                        break;
                    case '2':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_5;
                        break;
                    case '3':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_6;
                        break;
                    case '4':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_7;
                        break;
                    case '5':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_8;
                        break;
                    case '6':
                        frmt = (int)Enumerations.FileFormat.RT_VERSION_9;
                        break;
                }
                if (frmt != 0)
                {
                    return (Enumerations.FileFormat)frmt;
                }
            }
            return Enumerations.FileFormat.RT_UNKNOWN_FORMAT;

        }


        /* 
         * This function is used with system created results sets.  SqlDataReader, in fact, because they know and tell
         * you the size of the fields they return.  The function takes a reader which is already positioned at a row, 
         * set of a specific column of that row, and returns the vallue in that column, so long as it is a string type (char, varchar, etc)
         */
        public static string GetStrFromCol(SqlCeDataReader reader, int col)
        {
            char[] data;
            //For text columns, the SQLDataReader is a little strange to deal with, because of the size issue.
            if (reader[col] == System.DBNull.Value)
            {
                return "";
            }
            // Passing a null buffer asks only for the field's length in characters, which sizes the
            // array for the GetChars read that follows.
            data = new char[(int)reader.GetChars(col, 0, null, 0, 0)];    // the first call is to get the amount of data in the field
            reader.GetChars(col, 0, data, 0, data.Length);
            return new string(data);
        }
    }
}
