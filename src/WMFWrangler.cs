using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;

namespace DalsaLor
{
	/// <summary>
	/// Summary description for WMFWrangler.
	/// </summary>
	public class WMFWrangler
	{
		/// <summary>
		/// Attribute count of the most recently opened file, set by openWMFFile.
		/// </summary>
		public ushort AttributeCount=0;
		public Hashtable SongData=new Hashtable();
		/// <summary>
		/// This order fixes the order of log records and of TSV columns.
		/// </summary>
		public string[] SongAttributes = {"Title", "Author", "WM/Year", "WM/Composer", "WM/Publisher", "WM/Genre", "WM/AlbumTitle", "WM/AlbumArtist", "WM/Provider", "WM/ProviderRating", "WM/ProviderStyle"};
	
		WMFSDKWrapper.IWMMetadataEditor metadataEditor = null;
		WMFSDKWrapper.IWMHeaderInfo3 HeaderInfo3= null;
		/// <summary>
		/// Stream 0 addresses file-level attributes in the Format SDK.
		/// </summary>
		ushort streamNum=0;
		
		public WMFWrangler()
		{
		}
		/// <summary>
		/// Returns false when the file could not be opened; SongData then holds "" for every
		/// SongAttributes name.
		/// </summary>
		public bool ReadSongFile(string inFile)
		{
			// opens file, reads specified attributes, and closes file
			// returns true if operation concluded without error, else false
			bool success=openWMFFile(inFile);
			if (!success)
			{
				// nothing was opened, so no editor is read or closed
				SongData.Clear();
				for(int i=0; i <= SongAttributes.GetUpperBound(0); i++)
				{
					SongData.Add(SongAttributes[i], "");
				}
				return false;
			}
			readSongData();
			closeWMFFile();
			return success;
		}
		
		/// <summary>
		/// Writes the SongAttributes names that SongData holds; the others stay as they are in the
		/// file. SongData must hold "Title" for the error message.
		/// </summary>
		public bool WriteSongFile(string outFile)
		{
			// opens file, writes specified attribute values, closes
			// returns true if operation sucessful
			bool success=openWMFFile(outFile);
			if (!success) return false;
			if (!writeSongData())
			{
				MessageBox.Show("Error. Could not write data for "+SongData["Title"].ToString());
				success=false;
			}
			closeWMFFile();
			return success;
		}
		
	#region File Handling Methods
		private bool openWMFFile(string inFile)
		{
			try
			{
				// Creates a new editor for each file; a COM error is shown and reported as false.
				WMFSDKWrapper.WMFSDKFunctions.WMCreateEditor(out metadataEditor);
				metadataEditor.Open(inFile);
				HeaderInfo3=(WMFSDKWrapper.IWMHeaderInfo3)metadataEditor;
				HeaderInfo3.GetAttributeCount(streamNum, out AttributeCount);
			}
			catch(System.Runtime.InteropServices.COMException f)
			{
				MessageBox.Show(f.Message);
				return false;
			}
			return true;
		}


		private void closeWMFFile()
		{
			metadataEditor.Close();
		}
	#endregion		
		
		#region Write Methods
		private bool writeSongData()
		{
			// writes specified attribute values to file
			// first element specifies desired, in_attribute
			for(int i=0; i <= SongAttributes.GetUpperBound(0); i++)
			{
				if (SongData.ContainsKey(SongAttributes[i]) && ! writeString(SongAttributes[i], SongData[SongAttributes[i]].ToString())) return false;
			}
			// Changes reach the file through Flush, which runs only once every held attribute has
			// been set; the first failing attribute stops the loop.
			metadataEditor.Flush();
			return true;
		}
		#region Write BYTE string
		private bool writeString(string attrName, string attrValue)
		{
			// writes all WM/attributeName=attributeValue byte value attributes to the tag
			ushort cbLength=0;
			byte[] pwValue;
			
			/** prepare for SetAttribute */
			convertToBuffer(attrValue, out pwValue, out cbLength);

			try
			{
				/** set data/value to the currently opened wma file */
				HeaderInfo3.SetAttribute(streamNum,
					attrName,
					WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_STRING,
					pwValue,
					cbLength);
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}
		#endregion
		#endregion
		#region Read Methods
		/// <summary>
		/// Fills SongData with every SongAttributes name; attributes missing from the file read as
		/// "".
		/// </summary>
		private void readSongData()
		{
			SongData.Clear();
			// read data in standard order
			string attr;
			for(int i=0; i <= SongAttributes.GetUpperBound(0); i++)
			{
				attr=readString(SongAttributes[i]);
				SongData.Add(SongAttributes[i], attr);
			}
		}
		#region Read Strings
		private string readString (ushort attrIdx, out string attrName)
		{
			/** check metadata count */
			ushort metaDataCount = 0;
			HeaderInfo3.GetAttributeCount(streamNum, out metaDataCount);

			/** get metadata by index */
			WMFSDKWrapper.WMT_ATTR_DATATYPE	valueType;
			byte[]							pwValue = null;
			ushort							length	= 0;
			ushort							metaDataNameLen = 0;
			attrName	= null;
			string metaValue ="Unsupported Data Type";
			
			try 
			{
				HeaderInfo3.GetAttributeByIndex(attrIdx, ref streamNum, 
											attrName, ref metaDataNameLen, 
											out valueType, 
											pwValue, ref length);
			}
			catch(System.Runtime.InteropServices.COMException f)
			{
				MessageBox.Show(f.Message);
				return "";
			}
			/** prepare buffers */
			pwValue = new byte[length];
			attrName = new string('\0', metaDataNameLen);

			/** get metadata by index */
			HeaderInfo3.GetAttributeByIndex(attrIdx, ref streamNum, 
										attrName, ref metaDataNameLen, 
										out valueType, 
										pwValue, ref length);
			if (valueType == WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_STRING)
			{
				metaValue = convertToString(ref pwValue, length, valueType);
			}
			return metaValue;
		}
		
		private string readString(string attrName)
		{
			/** check attribute count */
			ushort numAttributes = 0;
			HeaderInfo3.GetAttributeCount(streamNum, out numAttributes);

			/** get data/value by name mechanism */
			WMFSDKWrapper.WMT_ATTR_DATATYPE	valueType;
			byte[]							pwValue = null;
			ushort							length	= 0;
			string attrValue = "Unsupported Data Type";
			
			try 
			{
				// The first call, with a null buffer, only returns the needed length; the second
				// call fills the allocated buffer. A missing attribute throws and is read as "".
				HeaderInfo3.GetAttributeByName(ref streamNum, attrName, 
											out valueType, pwValue, ref length);
			}
			catch 
			{
				// runtime COMExceptions are expected for fields such as publishers
				return "";
			}
			/** prepare buffers */
			pwValue = new byte[length];

			/** get data/value by name mechanism */
			HeaderInfo3.GetAttributeByName(ref streamNum, attrName, 
				out valueType, pwValue, ref length);
			attrValue = convertToString(ref pwValue, length, valueType);
			return attrValue;
		}
		
		#endregion
		
		#region Type Conversions
		/// <summary>
		/// Non-string types give "Unsupported Type"; a zero length gives a placeholder text.
		/// </summary>
		private string convertToString(ref byte[] attrValue,
			ushort	attrValueLen,
			WMFSDKWrapper.WMT_ATTR_DATATYPE	 attrType
			)
		{
			string outString;
			outString="";
			switch (attrType)
			{
				case WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_STRING:

					if (attrValueLen == 0){
						outString = "***** NULL *****";
					}
					else if (0xfe == Convert.ToInt16(attrValue[0]) &&
							   0xff == Convert.ToInt16(attrValue[1]) ) 
					{
						outString += "\"UTF-16BE BOM+";
						if (4 <= attrValueLen) {
							for (int iCnt = 0; iCnt < attrValue.Length-2; iCnt += 2) {
								outString += Convert.ToString((char)(attrValue[iCnt] << 8 | attrValue[iCnt+1]));
							}
						}
					}
					else if (0xff ==  Convert.ToInt16(attrValue[0]) &&
							  0xfe ==  Convert.ToInt16(attrValue[1])) 
					{
						outString = "\"UTF-16LE BOM+";
						if (4 <= attrValueLen) {
							for (int iCnt = 0; iCnt < attrValue.Length-2; iCnt += 2) {
								outString+= Convert.ToString(BitConverter.ToChar(attrValue,iCnt));
							}
						}
					}
					else 
					{
						if (attrValueLen >= 2)	// must be at least NULL as Unicode (2 bytes, MSB and LSB)
						{
							// Stops two bytes short to drop the UTF-16 null terminator: "Hi"
							// stored as 6 bytes yields "Hi".
							for (int iCnt = 0; iCnt < attrValue.Length -2; iCnt += 2) 
							{
								outString += Convert.ToString(BitConverter.ToChar(attrValue, iCnt));
							}						
						}
					}
					break;
				default:
					outString = "Unsupported Type";
					break;
			}
			return outString;		
		}
		
		/// <summary>
		/// Encodes as UTF-16 plus a two-byte null, so "Hi" gives valLen 6. valLen is a ushort, so
		/// inStr must be at most 32766 characters.
		/// </summary>
		private void convertToBuffer(string inStr, out byte[] buffer, out ushort valLen)
		{
			valLen=(ushort)((inStr.Length + 1) * 2);
			buffer = new byte[valLen];
			Buffer.BlockCopy(inStr.ToCharArray(), 0, buffer, 0, inStr.Length*2);
			buffer[valLen-2] = 0;
			buffer[valLen-1] = 0;
		}
		#endregion
		
		#endregion
	}
}
