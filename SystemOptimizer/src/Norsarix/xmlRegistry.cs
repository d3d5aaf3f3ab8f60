using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Norsarix
{
    /// <summary>
    /// Saves registry keys and values as XML and loads them back. A key is written as a key
    /// element named by its full path (HKEY_CURRENT_USER\...) holding its values and subkeys; a
    /// value as a value element with its name, its kind (RegistryValueKind as a number) and its
    /// data, and the path of its key when it stands alone. Multi-strings are written as item
    /// elements, binary data as Base64, numbers in invariant form.
    /// </summary>
    public class xmlRegistry
    {
        public xmlRegistry()
        {
        }

        /// <summary>
        /// Writes the key at strKey, or the value that strKey names when no such key exists (a
        /// trailing '\' names the default value). Nothing is written when neither exists. The new
        /// line flag and the indent belong to a hand-laid-out file and are not read.
        /// </summary>
        public void saveAsXml(xmlWriter writer, bool bNewLine, string strKey, string strIndent)
        {
            int pos = strKey.LastIndexOf('\\');
            string strName = strKey.Substring(pos + 1);
            RegistryKey rk = strName.Length > 0 ? openKey(strKey, false) : null;
            if (rk != null)
            {
                writeKey(writer.getWriter(), rk, strKey);
            }
            else if (pos > 0 && (rk = openKey(strKey.Substring(0, pos), false)) != null && rk.GetValue(strName) != null)
            {
                writeValue(writer.getWriter(), rk, strKey.Substring(0, pos), strName);
            }

            if (rk != null)
                rk.Close();
        }

        /// <summary>
        /// Creates every key of the file and sets every value with its kind, over any value of the
        /// same name.
        /// </summary>
        public void loadAsXml(xmlReader reader, string strFileName)
        {
            foreach (XElement el in reader.load(strFileName).Descendants())
            {
                if (el.Name == "key")
                {
                    openKey((string)el.Attribute("name"), true).Close();
                }
                else if (el.Name == "value")
                {
                    keyValue kv = new keyValue();
                    string strData = el.Elements("item").Any() ? string.Join("\0", el.Elements("item").Select(x => x.Value)) : el.Value;
                    kv.setKeyValue((string)el.Attribute("name"), strData, (int)el.Attribute("type"));

                    RegistryKey rk = openKey((string)el.Attribute("key") ?? (string)el.Parent.Attribute("name"), true);
                    rk.SetValue(kv.getName(), getData(kv), (RegistryValueKind)kv.getType());
                    rk.Close();
                }
            }
        }

        private static void writeKey(XmlWriter writer, RegistryKey rk, string strPath)
        {
            writer.WriteStartElement("key");
            writer.WriteAttributeString("name", strPath);
            foreach (string strName in rk.GetValueNames())
            {
                writeValue(writer, rk, null, strName);
            }
            foreach (string strSubKey in rk.GetSubKeyNames())
            {
                RegistryKey rkSub = rk.OpenSubKey(strSubKey);
                writeKey(writer, rkSub, strPath + @"\" + strSubKey);
                rkSub.Close();
            }
            writer.WriteEndElement();
        }

        private static void writeValue(XmlWriter writer, RegistryKey rk, string strKey, string strName)
        {
            // Expandable strings keep their %VARIABLES%.
            object data = rk.GetValue(strName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);

            writer.WriteStartElement("value");
            if (strKey != null)
                writer.WriteAttributeString("key", strKey);
            writer.WriteAttributeString("name", strName);
            writer.WriteAttributeString("type", ((int)rk.GetValueKind(strName)).ToString(CultureInfo.InvariantCulture));
            if (data is string[])
            {
                foreach (string strItem in (string[])data)
                    writer.WriteElementString("item", strItem);
            }
            else if (data is byte[])
            {
                writer.WriteString(Convert.ToBase64String((byte[])data));
            }
            else
            {
                writer.WriteString(Convert.ToString(data, CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        private static object getData(keyValue kv)
        {
            string strValue = kv.getValue();
            switch ((RegistryValueKind)kv.getType())
            {
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    return strValue;
                case RegistryValueKind.DWord:
                    return int.Parse(strValue, CultureInfo.InvariantCulture);
                case RegistryValueKind.QWord:
                    return long.Parse(strValue, CultureInfo.InvariantCulture);
                case RegistryValueKind.MultiString:
                    return strValue.Length == 0 ? new string[0] : strValue.Split('\0');
                default:
                    return Convert.FromBase64String(strValue);
            }
        }

        /// <summary>
        /// Opens, or creates, a key given by its full path. Returns null for a missing key or an
        /// unknown hive.
        /// </summary>
        private static RegistryKey openKey(string strPath, bool bCreate)
        {
            int pos = strPath.IndexOf('\\');
            string strHive = pos < 0 ? strPath : strPath.Substring(0, pos);
            string strSubKey = pos < 0 ? "" : strPath.Substring(pos + 1);

            RegistryKey root = null;
            switch (strHive)
            {
                case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
                case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
                case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
                case "HKEY_USERS": root = Registry.Users; break;
            }

            if (root == null)
                return null;
            return bCreate ? root.CreateSubKey(strSubKey) : root.OpenSubKey(strSubKey);
        }
    }
}
