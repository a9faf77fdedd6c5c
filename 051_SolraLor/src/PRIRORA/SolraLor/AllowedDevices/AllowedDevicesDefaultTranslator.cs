namespace PRIRORA.SolraLor.AllowedDevices
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.Linq;
   using PRIRORA.SolraLor.AllowedDevices.Xml;
   using PRIRORA.Severity;
   using PRIRORA.UtilsLib;

   /// <summary>
   /// This class implements the contract between the XML source model and the runtime Allowed Devices List.
   /// </summary>
   internal abstract class AllowedDevicesXmlTranslator
   {
      /// <summary>
      /// The trace source.
      /// </summary>
      protected readonly SeverityTraceSource traceSource;

      /// <summary>
      /// The version as provided in the header.
      /// </summary>
      protected Version loadedVersion;

      /// <summary>
      /// Translate XML configuration structure of version n to Allowed Device List data model.
      /// 
      /// This function acts as a contract between the XML source model and the runtime Allowed Devices List.
      /// </summary>
      internal abstract AllowedDevicesConfig TranslateToModel( AllowedDevicesConfigXml xml );

      /// <summary>
      /// Initializes a new instance of the <see cref="AllowedDevicesXmlTranslator"/> class.
      /// </summary>
      /// <param name="version">The version.</param>
      protected AllowedDevicesXmlTranslator( Version version )
      {
         loadedVersion = version;
         traceSource = new SeverityTraceSource( $"AllowedDevicesXmlTranslator_{loadedVersion?.ToString( )}", SourceLevels.Information );
      }
   }

   /// <summary>
   /// This class instantiates the interface between the XML source model and the runtime Allowed Devices List information.
   /// </summary>
   internal class AllowedDevicesDefaultTranslator : AllowedDevicesXmlTranslator
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="AllowedDevicesDefaultTranslator"/> class.
      /// </summary>
      internal AllowedDevicesDefaultTranslator()
       : base( new Version( 1, 0, 0 ) )
      {
      }

      /// <summary>
      /// Translate XML configuration structure to Allowed Devices list instances.
      /// 
      /// This function acts as a contract between the XML source model and the runtime Allowed Devices List.
      /// </summary>
      /// <param name="xml">The Xml.</param>
      /// <returns>The runtime Allowed Device data model.</returns>
      internal override AllowedDevicesConfig TranslateToModel( AllowedDevicesConfigXml xml )
      {
         traceSource.TraceEvent( TraceEventType.Information, 0, "Parsing {0} XML configuration file of version {1}", "Allowed Devices List", xml.Version );

         if( xml.AllowedDevices == null )
         {
            traceSource.TraceEvent( TraceEventType.Warning, 0, "No AllowedDevices section found in XML configuration file." );
            return null;
         }

         AllowedDevicesConfig ret = new AllowedDevicesConfig( );

         foreach( var device in xml.AllowedDevices )
         {
            // When a device name repeats, only the first entry is kept and later ones are skipped.
            if( ret.ContainsAllowedDevice( device.Name ) )
            {
               traceSource.TraceEvent( TraceEventType.Warning, 0, "Duplicate Device name '{0}' already processed in {1} XML configuration.", device.Name, "Allowed Devices List" );
               continue;
            }

            // A channel type that is missing or has no channels gets no key here. A device with
            // none of them is still added, with an empty dictionary.
            var restrictedRxChannels = new Dictionary<RestrictedChannelType, HashSet<int>>( );
            if( device.RestrictedRxChannels != null )
            {
               if( device.RestrictedRxChannels.Audio != null )
               {
                  var audioRxChannels = ParseRestrictedRxChannelLists( device.RestrictedRxChannels.Audio );

                  if( audioRxChannels.Any( ) )
                  {
                     // Duplicates from overlapping lists and ranges collapse here, e.g. channels
                     // {3} plus range 1–4 give 4 channels.
                     var availableChannels = audioRxChannels.ToHashSet( );
                     restrictedRxChannels.Add( RestrictedChannelType.Audio, new HashSet<int>( availableChannels ) );
                     traceSource.TraceEvent( TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", availableChannels.Count, RestrictedChannelType.Audio, device.Name );
                  }
               }
               else
               {
                  traceSource.TraceEvent( TraceEventType.Verbose, 0, "No Audio section found in RestrictedRxChannels section." );
               }

               if( device.RestrictedRxChannels.Aes != null )
               {
                  var aesRxChannels = ParseRestrictedRxChannelLists( device.RestrictedRxChannels.Aes );

                  if( aesRxChannels.Any( ) )
                  {
                     var availableChannels = aesRxChannels.ToHashSet( );
                     restrictedRxChannels.Add( RestrictedChannelType.Aes, new HashSet<int>( availableChannels ) );
                     traceSource.TraceEvent( TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", availableChannels.Count, RestrictedChannelType.Aes, device.Name );
                  }
               }
               else
               {
                  traceSource.TraceEvent( TraceEventType.Verbose, 0, "No Aes section found in RestrictedRxChannels section." );
               }

               if( device.RestrictedRxChannels.Gpio != null )
               {
                  var gpioRxChannels = ParseRestrictedRxChannelLists( device.RestrictedRxChannels.Gpio );

                  if( gpioRxChannels.Any( ) )
                  {
                     var availableChannels = gpioRxChannels.ToHashSet( );
                     restrictedRxChannels.Add( RestrictedChannelType.Gpio, new HashSet<int>( availableChannels ) );
                     traceSource.TraceEvent( TraceEventType.Verbose, 0, "Adding {0} {1} channels for device {2}.", availableChannels.Count, RestrictedChannelType.Gpio, device.Name );
                  }
               }
               else
               {
                  traceSource.TraceEvent( TraceEventType.Verbose, 0, "No Gpi section found in RestrictedRxChannels section." );
               }
            }
            else
            {
               traceSource.TraceEvent( TraceEventType.Warning, 0, "No RestrictedRxChannels section found in XML." );
            }

            ret.AddDevice( device.Name, new AllowedDeviceRestrictedChannels( device.Name, restrictedRxChannels ) );
         }

         return ret;
      }

      /// <summary>
      /// Parses restricted Audio/Aes/Gpio Rx channel lists.
      /// </summary>
      /// <param name="xml">The XML object containing all RX Channels per PayloadType.</param>
      private List<int> ParseRestrictedRxChannelLists( RestrictedRxChannelsListXml xml )
      {
         var restrictedRxChannels = new List<int>( );

         if( xml.Channels != null )
         {
            restrictedRxChannels.AddRange( xml.Channels );
         }
         else
         {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no individual channels." );
         }

         if( xml.Ranges != null )
         {
            foreach( var range in xml.Ranges )
            {
               // The end is inclusive, e.g. start 5 and end 8 give length 4 (5,6,7,8).
               var length = range.EndChannel - range.StartChannel + 1;
               if( length < 1 )
               {
                  traceSource.TraceEvent( TraceEventType.Warning, 0, "Defined channel range is invalid. Defaulting to a range of '1'." );
                  // A reversed range such as 8 to 5 yields only its start channel, 8.
                  length = 1;
               }

               // Enumerable.Range throws if start plus length minus one exceeds int.MaxValue.
               var rxChannelRange = Enumerable.Range( range.StartChannel, length ).ToList( );
               restrictedRxChannels.AddRange( rxChannelRange );
            }
         }
         else
         {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "RestrictedRxChannelsList with no ranges." );
         }

         return restrictedRxChannels;
      }
   }
}
