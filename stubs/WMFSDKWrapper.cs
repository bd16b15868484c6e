// Stand-in for the Windows Media Format SDK's metadata editor (wmvcore, COM), which does not exist
// on this platform. TagLibSharp does the tag work: "Title" and "Author" are the ASF content
// description's, the "WM/..." names are extended content descriptors. It holds only the members that
// WMFWrangler calls, in the forms it calls them.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace WMFSDKWrapper
{
	public enum WMT_ATTR_DATATYPE
	{
		WMT_TYPE_STRING
	}

	public interface IWMMetadataEditor
	{
		void Open(string pwszFilename);
		void Close();
		void Flush();
	}

	public interface IWMHeaderInfo3
	{
		void GetAttributeCount(ushort wStreamNum, out ushort pcAttributes);
		void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength);
		void GetAttributeByIndex(ushort wIndex, ref ushort pwStreamNum, string pwszName, ref ushort pcchNameLen, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength);
		void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, byte[] pValue, ushort cbLength);
	}

	public class WMFSDKFunctions
	{
		public static void WMCreateEditor(out IWMMetadataEditor ppEditor)
		{
			ppEditor = new MetadataEditor();
		}
	}

	/// <summary>
	/// One editor object serves both interfaces; the streams are not told apart.
	/// </summary>
	class MetadataEditor : IWMMetadataEditor, IWMHeaderInfo3
	{
		private TagLib.Asf.File file;
		private TagLib.Asf.Tag tag;

		public void Open(string pwszFilename)
		{
			try
			{
				file = new TagLib.Asf.File(pwszFilename);
				tag = (TagLib.Asf.Tag)file.GetTag(TagLib.TagTypes.Asf, true);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.Message);
			}
		}

		public void Close()
		{
			if (file != null) file.Dispose();
		}

		public void Flush()
		{
			file.Save();
		}

		public void GetAttributeCount(ushort wStreamNum, out ushort pcAttributes)
		{
			pcAttributes = (ushort)attributeNames().Count;
		}

		public void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength)
		{
			byte[] value = Encoding.Unicode.GetBytes(getValue(pszName) + "\0");
			pType = WMT_ATTR_DATATYPE.WMT_TYPE_STRING;
			if (pValue != null) value.CopyTo(pValue, 0);
			pcbLength = (ushort)value.Length;
		}

		/// <summary>
		/// A string cannot be filled in place, so only the name's length is given back.
		/// </summary>
		public void GetAttributeByIndex(ushort wIndex, ref ushort pwStreamNum, string pwszName, ref ushort pcchNameLen, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength)
		{
			string name = attributeNames()[wIndex].ToString();
			pcchNameLen = (ushort)(name.Length + 1);
			GetAttributeByName(ref pwStreamNum, name, out pType, pValue, ref pcbLength);
		}

		/// <summary>
		/// Takes the value as UTF-16 with a two-byte null; an empty value removes the attribute.
		/// </summary>
		public void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, byte[] pValue, ushort cbLength)
		{
			string value = Encoding.Unicode.GetString(pValue, 0, cbLength - 2);
			if (value == "") value = null;
			if (pszName == "Title") tag.ContentDescriptionObject.Title = value;
			else if (pszName == "Author") tag.ContentDescriptionObject.Author = value;
			else tag.SetDescriptorString(value, pszName);
		}

		private string getValue(string name)
		{
			string value;
			if (name == "Title") value = tag.ContentDescriptionObject.Title;
			else if (name == "Author") value = tag.ContentDescriptionObject.Author;
			else value = tag.GetDescriptorString(name);
			if (String.IsNullOrEmpty(value)) throw new COMException("The file holds no attribute " + name + ".");
			return value;
		}

		private ArrayList attributeNames()
		{
			ArrayList names = new ArrayList();
			if (!String.IsNullOrEmpty(tag.ContentDescriptionObject.Title)) names.Add("Title");
			if (!String.IsNullOrEmpty(tag.ContentDescriptionObject.Author)) names.Add("Author");
			foreach (TagLib.Asf.ContentDescriptor descriptor in tag.ExtendedContentDescriptionObject)
			{
				names.Add(descriptor.Name);
			}
			return names;
		}
	}
}
