// Stand-in for Microsoft XNA Framework 3.1: loads content from its source files, beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A Texture2D comes from name.png, a SpriteFont from name.spritefont and any other type from
    /// name.xml in XNA's intermediate XML. Each asset is loaded once.
    /// </summary>
    public class ContentManager
    {
        private Dictionary<string, object> m_loaded = new Dictionary<string, object>();

        internal ContentManager()
        {
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string asset_name)
        {
            object asset;
            if (!m_loaded.TryGetValue(asset_name, out asset))
            {
                asset = Read(asset_name, typeof(T));
                m_loaded[asset_name] = asset;
            }
            return (T)asset;
        }

        private object Read(string asset_name, Type type)
        {
            string extension = type == typeof(Texture2D) ? ".png"
                : type == typeof(SpriteFont) ? ".spritefont" : ".xml";
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory ?? "", asset_name + extension);
            if (!File.Exists(path))
                throw new ContentLoadException("No content file for asset " + asset_name + ": " + path);

            if (type == typeof(Texture2D))
            {
                // The PNG header holds the width and height, big-endian, at bytes 16 and 20.
                byte[] header = new byte[24];
                using (FileStream stream = File.OpenRead(path))
                    stream.ReadExactly(header);
                // Only the size is read, so the texture has no pixels and GetData fills with
                // zeros, where XNA loads the image's pixels. The null device is accepted here,
                // though XNA's Texture2D requires one.
                Texture2D texture = new Texture2D(null, ReadBigEndian(header, 16), ReadBigEndian(header, 20));
                texture.Name = asset_name;
                return texture;
            }

            XDocument document = XDocument.Load(path);
            XElement asset = document.Root.Element("Asset");
            if (type == typeof(SpriteFont))
                return new SpriteFont(float.Parse(asset.Element("Size").Value, CultureInfo.InvariantCulture));
            return ReadValue(asset, type);
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        /// <summary>
        /// Public fields by element name; a dictionary as Item elements with Key and Value; a Type
        /// attribute names the subclass to build.
        /// </summary>
        private static object ReadValue(XElement element, Type type)
        {
            XAttribute type_name = element.Attribute("Type");
            if (type_name != null)
                type = FindType(type_name.Value);

            if (type == typeof(string))
                return element.Value;
            if (type.IsEnum)
                return Enum.Parse(type, element.Value.Trim());
            if (type.IsPrimitive)
                return Convert.ChangeType(element.Value.Trim(), type, CultureInfo.InvariantCulture);

            object value = Activator.CreateInstance(type);
            if (value is IDictionary)
            {
                Type[] arguments = type.GetGenericArguments();
                foreach (XElement item in element.Elements("Item"))
                    ((IDictionary)value).Add(ReadValue(item.Element("Key"), arguments[0]),
                        ReadValue(item.Element("Value"), arguments[1]));
                return value;
            }

            foreach (XElement child in element.Elements())
            {
                FieldInfo field = type.GetField(child.Name.LocalName);
                if (field == null)
                    throw new ContentLoadException(type.FullName + " has no field " + child.Name.LocalName);
                field.SetValue(value, ReadValue(child, field.FieldType));
            }
            return value;
        }

        private static Type FindType(string name)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(name)).FirstOrDefault(found => found != null);
            if (type == null)
                throw new ContentLoadException("Unknown content type " + name);
            return type;
        }
    }
}
