/*
 * Copies and converts objects with DataContractSerializer: CloneAPIObject writes an object to
 * memory and reads it back as a separate instance, ToString writes an object as compact XML text,
 * and FromString parses such text back into a type. The string helpers return null or default on
 * serializer errors unless throwOnError is true.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace LanvoTo.API
{
    public static class APITypes
    {
        public static T CloneAPIObject<T>(this T apiObject) where T : class
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream objStream = new MemoryStream())
            {
                serializer.WriteObject(objStream, apiObject);
                objStream.Flush();
                // WriteObject leaves the position at the end of the stream, so without rewinding
                // ReadObject would find no data.
                objStream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(objStream);
            }
        }

        /// <summary>
        /// These settings give compact output: no indentation, newlines passed through unchanged,
        /// and no XML declaration.
        /// </summary>
        public static string ToString(object obj, bool throwOnError = false)
        {
            XmlWriterSettings localWriterSettings = new XmlWriterSettings()
            {
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                OmitXmlDeclaration = true,
                CloseOutput = false
            };
            return ToString(obj, localWriterSettings, throwOnError);
        }

        public static string ToString(object obj, XmlWriterSettings writerSettings, bool throwOnError = false)
        {
            // A null object throws even when throwOnError is false, because this check comes
            // before the try.
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            XmlWriterSettings localWriterSettings = writerSettings;
            if (localWriterSettings == null)
            {
                localWriterSettings = new XmlWriterSettings()
                {
                    Indent = false,
                    NewLineHandling = NewLineHandling.None,
                    OmitXmlDeclaration = true,
                    CloseOutput = false
                };
            }
            else if (localWriterSettings.CloseOutput)
            {
                // This changes the caller's own settings object, and keeping CloseOutput off
                // leaves textWriter open when the XmlWriter is disposed.
                localWriterSettings.CloseOutput = false;
            }

            try
            {
                DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
                using (StringWriter textWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, localWriterSettings))
                    {
                        serializer.WriteObject(xmlWriter, obj);
                    }

                    // This is read only after the inner using has disposed the XmlWriter, which
                    // flushes its buffered output into textWriter.
                    return textWriter.ToString();
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }

        public static T FromString<T>(string objData, bool throwOnError = false)
        {
            // Null input returns default(T) without calling the serializer, whatever throwOnError
            // is.
            if (objData == null)
                return default(T);

            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                using (StringReader textReader = new StringReader(objData))
                using (XmlReader xmlReader = XmlReader.Create(textReader))
                {
                    return (T)serializer.ReadObject(xmlReader);
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return default(T);
            }
        }
    }

    public sealed class NoContent
    {
        NoContent()
        {
        }

        /// <summary>
        /// The constructor is private, so Value is the only instance.
        /// </summary>
        public static readonly NoContent Value = new NoContent();
    }
}
