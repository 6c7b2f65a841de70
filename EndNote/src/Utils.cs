using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace EndNote
{
	/// <summary>
	/// Utility classes and methods
	/// </summary>
	public partial class Utils
	{
		/// <summary>
		/// Created on the first TruncateString call from a hidden control, then reused by every
		/// later call.
		/// </summary>
		private static Graphics g;
		private static Control tempControl;
	
		/// Define setting to eliminate empty fields when
		/// converting to XML
		///<summary> Appends empty fields to xml string </summary>
		static bool gShowEmptyFields = true;

		// Wait time between opening dialog and choosing menu commands.
		public static int gcPostOpenWait = 35;

		/// <summary>
		/// Parallel with charList: entityList[n] is the entity name for charList[n], so both arrays
		/// must keep the same length and order. The ampersand comes first, so Encode escapes it before
		/// it writes the other entities, and Decode, which runs the lists backwards, restores it last.
		/// </summary>
		private static string[] entityList = new string[] {"amp", "lt", "gt", "quot", "apos"};
		private static string[] charList = new string[] {"&", "<", ">", "\"", "'"};
	
		/// <summary>
		/// Does nothing; callers get no sound.
		/// </summary>
		public static void Beep()
		{
		}
		public static bool ShowEmptyFields
		{
			get {return gShowEmptyFields;}
			set {gShowEmptyFields = value;}
		}
		public static string ExecPath
		{
			get 
			{
				// The result always ends in a separator, so a file name can be appended directly,
				// as DBPath does.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
			}
		}
		public static string DBPath
		{
			get {return ExecPath + "Library.sdf";}
		}

		/// <summary>
		/// Writes the ActiveSync registry key for syncing.
		/// </summary>
		public static void InstallSyncDll()
		{
			// CreateSubKey opens the key when it already exists, so running this again overwrites
			// Store instead of failing.
			RegistryKey syncKey = Registry.LocalMachine.CreateSubKey(@"Windows CE Services\Synchronization\Objects");
			RegistryKey entryKey = syncKey.CreateSubKey("ENPocketPC");
			entryKey.SetValue("Store",@"\Program Files\EndNote\endevsync.dll");
			entryKey.Close();
			syncKey.Close();
		}

		///<summary>truncate a string to a given pixel width and font</summary>
		///<param name="input">input string</param>
		///<param name="width">pixel width to truncate to</param>
		///<param name="font">the font to use to check the width</param>
		public static String TruncateString(String input, int width, Font font)
		{

			// check tempControl
			if (tempControl == null)
				tempControl = new Control();

			// check graphics object
			if (g == null)
				g = tempControl.CreateGraphics();

			// Each pass measures the text with "..." added, even the first, so a string that fits
			// alone but not with the ellipsis is still shortened. The comparison is strict, so a
			// result exactly width pixels wide is rejected. A width no wider than "..." alone leaves
			// just "...", or an empty input as it is.
			bool trunc = false;
			String localString = input;

			// loop while the string is too wide
			while (true)
			{
				String test = localString + "...";
				int stringWidth = (int)g.MeasureString(test, 
					font).Width;

				if (stringWidth < width || localString.Length == 0)
					break;

				localString = localString.Substring(0, 
					localString.Length - 1);
				trunc = true;
			}

			// add the ellipsis if needed
			if (trunc == true)
				localString = localString + "...";

			return localString;
		}
	
		/// <summary>
		/// "&amp;#xD;" becomes CRLF before the named entities are replaced, e.g.
		/// "a&amp;lt;b&amp;#xD;c" gives "a&lt;b\r\nc".
		/// </summary>
		public static string Decode(string input)
		{
			string output = input.Replace("&#xD;","\r\n");
			for (int n=entityList.Length-1; n>=0; n--)
				output = output.Replace("&"+entityList[n]+";",charList[n]);
			return output;
		}
		/// <summary>
		/// Encode various entities in string
		/// </summary>
		/// <param name="input">raw string with carriage returns</param>
		/// <returns>string with entities and control characters encoded</returns>
		public static string Encode(string input)
		{
			// first normalize all CRLF to just CR
			string newinput = input.Replace("\r\n", "\r"); 
			// After this, both CRLF and a lone LF are a single CR, so every line break encodes as
			// one "&#xd;".
			newinput = newinput.Replace("\n", "\r");

			string output = "";

			// encode <>& etc.
			for (int n=0; n < charList.Length; n++){
				newinput = newinput.Replace(charList[n],"&"+entityList[n]+";");
			}

			// encode all control chars
			for (int n=0; n < newinput.Length; n++){
				// Any char below 32 or above 127 becomes a lowercase hex reference: CR (13) gives
				// "&#xd;" and 'é' (233) gives "&#xe9;". 127 itself passes through.
				int i = newinput[n];
				if (i < 32 || i > 127){
					string d = Convert.ToString(i,16);
					output = output + "&#x" + d + ";"; 
				} else {
					output = output + newinput[n];
				}
			}
			return output;
		}
	
		// Modifications to pointers in the XML document are cumulative,
		// so this is an attempt to keep track of where we are.  Add a
		// tag to the path every time we descend into the XML heirarchy,
		// and remove the tag when we climb out.  Flag the pointer for
		// modifications using the node first added and the last node removed.

		/// <summary>
		/// Utility class to keep track of XML path in document
		/// </summary>
		public class XmlPath {
			/// <summary>
			/// Each name ends in '|', and Add looks up the tag plus '|'. Tags found here are never
			/// pushed.
			/// </summary>
			const string noTags="record|records|style|source-app|database|foreign-keys|key|";
		
			private System.Collections.ArrayList items = new System.Collections.ArrayList();

			public XmlPath () {
			}
			public void Add(string str){
				string aTag = str + "|";
				if (noTags.IndexOf(aTag) == -1){
					this.items.Add (str);
				}
			}
			/// <summary>
			/// Pops only when str is the top item, so removing a tag that Add skipped leaves the
			/// path unchanged.
			/// </summary>
			public void Remove(string str){
				int count = this.items.Count;
				if (count > 0){
					count-=1;
					if((string)this.items[count] == str){
						this.items.RemoveAt(count);
					}
				}
			}
			public string PathString{
				get{
					string path = "";
					foreach (string node in this.items){
						if (path.Length == 0){
							path = node;
						}	
						else{
							path = path + "/" + node;	
						}
					}
					return path;
				}
				set{
					// Replaces the whole stack: "a/b" gives ["a","b"], and an empty string gives a
					// single empty item.
					string[] strArray = value.Split('/');
					this.items = new System.Collections.ArrayList(strArray.Length);
					foreach (string str in strArray){
						this.items.Add (str);
					}
				}
			}
		}
	
		///<summary>Utility method get last tag from XML path</summary>
		///<param name="xmlPath">xml path</param>
		///<returns>last tag in path</returns>
		static public string lastTag (string xmlPath){
			// Returns the text after the last '/', or the whole string if there is none; "a/b/c"
			// gives "c".
			string[] sa = xmlPath.Split('/');
			return (string)sa.GetValue(sa.GetUpperBound(0));
		}
	
	
		///<summary>
		/// Utility method: replace a field result in an XML substring.
		/// <para>This method assumes there is exactly 1 match of the
		/// search string for the given tag in the XML substring.</para>
		/// </summary>
		static public string changeField (string xml, string tag, string content){
			// get input
			string sTag = "<" + tag + ">";
			string eTag = "</" + tag + ">";
			
			// Tries the exact "<tag>" first, then falls back to a start tag with attributes, taken
			// up to its first '>'.
			int sTagIndex = xml.IndexOf(sTag);
			if (sTagIndex == -1){
				sTag = "<" + tag;
				sTagIndex = xml.IndexOf(sTag);
				if (sTagIndex == -1){
					return xml;
				}
				string str = xml.Substring(sTagIndex);
				int indexEnd = str.IndexOf(">");
				if (indexEnd != -1){
					sTag = str.Substring(0,indexEnd + 1);
				}
			}
			
			// A missing start or end tag leaves xml unchanged. content is inserted as given, with
			// no encoding; ("<title>x</title>", "title", "y") gives "<title>y</title>".
			int eTagIndex = xml.IndexOf(eTag);
			if (sTagIndex != -1 && eTagIndex != -1){
				sTagIndex += sTag.Length;
				int length = eTagIndex - sTagIndex;
				xml = xml.Remove(sTagIndex,length);
				xml = xml.Insert(sTagIndex,content);
			}
			return xml;
		}
	
		///<summary>the field refTypeTable fields</summary>
		///<remarks>Field ids are indpendent of reference types. Having it as a master
		///value allows us to control ordering of fields.</remarks>
		public enum FieldIDs
		{
			/// <summary>
			/// Members take implicit values from 0, so inserting one shifts every later ID.
			/// fFIELD_ID_LIMIT comes out as 66, one past fRESERVED10.
			/// </summary>
			fNULL_FIELD,
			fREFERENCE_TYPE,
			fAUTHOR,
			fYEAR,
			fTITLE,
			fPAGES,
			fSECONDARY_TITLE,
			fVOLUME,
			fNUMBER,
			fNUMBER_OF_VOLUMES,
			fSECONDARY_AUTHOR,
			fPLACE_PUBLISHED,
			fPUBLISHER,
			fSUBSIDIARY_AUTHOR,
			fEDITION,
			fKEYWORDS,
			fTYPE_OF_WORK,
			fDATE,
			fABSTRACT,
			fLABEL,
			fURL,
			fTERTIARY_TITLE,
			fTERTIARY_AUTHOR,
			fNOTES,
			fISBN,
			fCUSTOM1,
			fCUSTOM2,
			fCUSTOM3,
			fCUSTOM4,
			fALTERNATE_TITLE,
			fACCESSION_NUMBER,
			fCALL_NUMBER,
			fSHORT_TITLE,
			fCUSTOM5,
			fCUSTOM6,
			fSECTION,
			fORIGINAL_PUB,
			fREPRINT_EDITION,
			fREVIEWED_ITEM,
			fAUTHOR_ADDRESS,
			fIMAGE,
			fCAPTION,
			fCUSTOM7,
			fELECTRONIC_RESOURCE_NUMBER,
			fLINK_TO_PDF,
			fTRANSLATED_AUTHOR,
			fTRANSLATED_TITLE,
			fNAME_OF_DATABASE,
			fDATABASE_PROVIDER,
			fRESEARCH_NOTES,
			fLANGUAGE,
			fACCESS_DATE,
			fLAST_MODIFIED_DATE,
			fENW_RECORD_ID,
			fENW_DB_ID,
			fRECORD_PROPERTIES,
			fRESERVED1,
			fRESERVED2,
			fRESERVED3,
			fRESERVED4,
			fRESERVED5,
			fRESERVED6,
			fRESERVED7,
			fRESERVED8,
			fRESERVED9,
			fRESERVED10,
			fFIELD_ID_LIMIT,

			// Hack to make installation provider work with EN 9.
			fFIELD_ID_LIMIT_EN9 = 53,

			/// <summary>
			/// fLISTNUM through fCACHEDAUTHORYEARSORT continue from here as 0x4001 to 0x4008.
			/// </summary>
			fCITATION = 0x4000,
			fLISTNUM,
			fRECNUM,
			fHORIZ_TAB,
			fHANGING_INDENT,
			fRETURN,
			fCITEDPAGES,
			fDBAUTHORINDEX,
			fCACHEDAUTHORYEARSORT,

			fRECSET = 0x5000,
			/// <summary>
			/// fLINE equals fRECSET (0x5000); fFIRST_AUTHOR and fNUMBER_OF_AUTHORS follow as 0x5001
			/// and 0x5002.
			/// </summary>
			fLINE = 0x5000,
			fFIRST_AUTHOR,
			fNUMBER_OF_AUTHORS,
			fUNUSED_DB_WIN = 0x5100,
			fFIRST_SEPARATOR = 0x5200,
			fLAST_SEPARATOR = 0x5300,
			fFOREIGN_KEYS = 0x5400,
			fSQLCE_ADDED  = 0x5401,
			fSQLCE_MODIFIED = 0x5402,
			fSQLCE_DELETED  = 0x5403,
			fSQLCE_DEVICEID  = 0x5404,
		};

		///<summary>the flags for the modified field in the db</summary>
		public enum modFlags
		{
			 /// <summary>
			 /// Kept in the db as 0 to 3; reordering changes the meaning of existing rows.
			 /// </summary>
			 MOD_NONE = 0,
			 MOD_ADDED,
			 MOD_CHANGED,
			 MOD_DELETED
		}
	}
}
