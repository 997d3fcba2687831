using System;
using System.IO;
using System.Xml;

// Access to a device configurator file (.saiadev), an XML document of this shape:
//   <SaiaObjectData>
//     <Object name="<device template>" desc="<device type>">          the device
//       <PropertyList><Category name="..."><Item name="<property>">value</Item>...</Category></PropertyList>
//       <SlotList>
//         <Category name="io">                                          the I/O slots, in slot order
//           <Slot name="slot0"><Object name="<module template>" desc="<module>" id="<module id>" [slots="n"]>
//             <PropertyList>...</PropertyList></Object></Slot>
//         <Category name="onboardcomms"><Slot name="ethernet"><Object name="...">...</Object></Slot></Category>
// An empty slot holds <Object name=""/>; a Slot named "expansion" is a placeholder, not a slot.
namespace ElveRo.PG5.DevConfAuto
{
	public class DevConfAuto
	{
		public DevDocument Open(string path)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			try
			{
				document.Load(path);
			}
			catch (XmlException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
			return document.DocumentElement["Object"] == null ? null : new DevDocument(document);
		}

		public XmlNodeList GetSlotList(DevDocument document)
		{
			return document.GetDeviceElement().SelectNodes("SlotList/Category[@name='io']/Slot");
		}
	}

	public class DevDocument
	{
		readonly XmlDocument document;

		internal DevDocument(XmlDocument document)
		{
			this.document = document;
			ObjectManager = new ObjectManager(document);
		}

		public ObjectManager ObjectManager { get; private set; }

		public string DeviceDescription
		{
			get { return GetDeviceElement().GetAttribute("desc"); }
		}

		public XmlElement GetDeviceElement()
		{
			return document.DocumentElement["Object"];
		}

		// The document is read whole when it is opened: no file stays open.
		public void Close()
		{
		}
	}

	// Data of the object templates used in the document, by template name.
	public class ObjectManager
	{
		readonly XmlDocument document;

		internal ObjectManager(XmlDocument document)
		{
			this.document = document;
		}

		XmlElement Find(string name)
		{
			return (XmlElement)document.SelectSingleNode("//Object[@name='" + name + "']");
		}

		public SaiaObjectData GetObjectData(string name)
		{
			XmlElement element = Find(name);
			return element == null ? null : new SaiaObjectData { Desc = element.GetAttribute("desc") };
		}

		public int GetNumberOfSlots(string name)
		{
			int slots;
			XmlElement element = Find(name);
			return element != null && int.TryParse(element.GetAttribute("slots"), out slots) ? slots : 1;
		}
	}

	public class SaiaObjectData
	{
		public string Desc { get; internal set; }
	}

	// Property access on slots. A slot is a Slot element (its Object's properties) or the device's own
	// Object element (the device's properties).
	public static class DevTool
	{
		public static XmlElement xDeviceRoot;

		// "this": the device itself.
		public static XmlNodeList GetSlotList(string name)
		{
			return xDeviceRoot.SelectNodes("self::Object");
		}

		static XmlNode GetObject(XmlNode slot)
		{
			return slot.Name == "Object" ? slot : slot["Object"];
		}

		public static bool IsPropertyCategoryDefinedInSlot(XmlNode slot, string category)
		{
			return GetObject(slot).SelectSingleNode("PropertyList/Category[@name='" + category + "']") != null;
		}

		// The property's text, or null when the slot has no such property.
		public static string GetPropertyValueStringFromSlot(XmlNode slot, string name)
		{
			XmlNode item = GetObject(slot).SelectSingleNode("PropertyList/Category/Item[@name='" + name + "']");
			return item == null ? null : item.InnerText;
		}

		public static bool GetPropertyValueBoolFromSlot(XmlNode slot, string name)
		{
			string value = GetPropertyValueStringFromSlot(slot, name);
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		// The id of the module in the slot, which stays the same when the module moves to another slot.
		public static string GetObjectIdFromSlot(ObjectManager objectManager, XmlNode slot, bool bModule)
		{
			return ((XmlElement)GetObject(slot)).GetAttribute("id");
		}
	}
}
