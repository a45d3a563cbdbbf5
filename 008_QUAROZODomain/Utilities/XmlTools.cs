using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace QUAROZO.Utilities
{
    public static class XmlTools
    {
        /// <summary>
        /// Checks an XML file against an XSD schema; each error and warning goes to the handler.
        /// False when the files cannot be read or the XML is not well-formed.
        /// </summary>
        public static bool ValidateXSD(string xmlPath, string xsdPath, ValidationEventHandler validationEventHandler)
        {
            try
            {
                var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.Schemas.Add(null, xsdPath);
                settings.ValidationEventHandler += validationEventHandler;
                using (XmlReader reader = XmlReader.Create(xmlPath, settings))
                {
                    while (reader.Read())
                    {
                    }
                }
                return true;
            }
            catch (Exception ex) when (ex is XmlException || ex is XmlSchemaException || ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
