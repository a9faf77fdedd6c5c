/*
 * Reads an Allowed Devices List XML file from disk into its serialized AllowedDevicesConfigXml
 * form with XmlSerializer and logs the outcome. The returned object is the input type that
 * AllowedDevicesXmlTranslator.TranslateToModel takes.
 */
namespace PRIRORA.SolraLor.AllowedDevices
{
   using System.Diagnostics;
   using System.IO;
   using System.Xml;
   using System.Xml.Serialization;
   using PRIRORA.SolraLor.AllowedDevices.Xml;
   using PRIRORA.Severity;

   /// <summary>
   /// Parses an Allowed Devices list xml file into an in memory Allowed Device List configuration.
   /// </summary>
   internal static class AllowedDevicesXmlFileLoader
   {
      private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( "AllowedDevicesXmlFileLoader", SourceLevels.Information );

      /// <summary>
      /// Parse the xml file at the provided file path.
      /// </summary>
      /// <param name="filePath">The file path.</param>
      /// <returns>The xml file's AllowedDevicesConfigXml representation</returns>
      internal static AllowedDevicesConfigXml Parse( string filePath )
      {
         // Stays null when the file is missing, so callers get null both for an absent file and
         // for an empty deserialization result.
         AllowedDevicesConfigXml ret = null;

         if( File.Exists( filePath ) )
         {
            // The XML reader wrapped around this stream ignores DTD processing and has no
            // resolver, so DOCTYPE declarations are skipped and no external entities are fetched.
            using( TextReader reader = new StreamReader( filePath ) )
            using( XmlReader xmlReader = XmlReader.Create( reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null } ) )
            {
               XmlSerializer xmlSerializer = new XmlSerializer( typeof( AllowedDevicesConfigXml ) );
               // Malformed XML makes Deserialize throw InvalidOperationException, which is not
               // caught here and reaches the caller.
               ret = (AllowedDevicesConfigXml) xmlSerializer.Deserialize( xmlReader );
            }

            if( ret == null )
            {
               traceSource.TraceEvent( TraceEventType.Warning, 0, "Failed to load {0} XML config file at path '{1}'", "Allowed Devices List", filePath );
            }
            else
            {
               traceSource.TraceEvent( TraceEventType.Information, 0, "Successfully loaded {0} XML config file at path '{1}'", "Allowed Devices List", filePath );
            }
         }
         else if( Options.Options.HasAllowedDevicesListFeature )
         {
            // A missing file is logged only when HasAllowedDevicesListFeature is set; otherwise
            // null is returned without a trace.
            traceSource.TraceEvent( TraceEventType.Information, 0, "{0} XML config file does not present at path '{1}'.", "Allowed Devices List", filePath );
         }

         return ret;
      }
   }
}
