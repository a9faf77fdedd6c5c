/*
 * Builds, once when the type is first used, the list of path regularities that take part in
 * display-number mapping, each tagged Configurable or System. Five base regularities are present
 * in every case; further ones are appended in a fixed order only when the matching Options flag is
 * set, so the list's content and order depend on the option set at type initialization. Callers
 * read MappedRegularities, and NoDisplayNumber marks a node that received no display number.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Options;

namespace PRIRORA.NetworkTypes.Constants
{
  public static class PathDisplayNumMapConstants
  {
    /// <summary>
    /// The received display number for a node means there is no display number available for that node
    /// </summary>
    public const int NoDisplayNumber = -1;


    /// <summary>
    /// Tags each entry; the builder below marks, for instance, all four dry regularities
    /// Configurable and the VCA and matrix entries System.
    /// </summary>
    public enum MapMode
    {
      Configurable,
      System
    }

    /// <summary>
    /// Value type, so an item read from MappedRegularities is a copy and setting a property on it
    /// does not change the list.
    /// </summary>
    public struct MapConfigData
    {
      public AssignerRegularity Regularity { get; set; }
      public MapMode MapMode { get; set; }
      /// <summary>
      /// Nullable; left null on every entry except the tone bus, which sets it to 1.
      /// </summary>
      public int? SetFirstN { get; set; }
    }


    /// <summary>
    /// Filled once by the static constructor; readonly fixes only the reference, not the contents
    /// of the List.
    /// </summary>
    public static readonly List<MapConfigData> MappedRegularities;

    /// <summary>
    /// Runs before the class is first accessed, so the Options flags it reads must already hold
    /// their final values; later changes to them do not alter the list.
    /// </summary>
    static PathDisplayNumMapConstants()
    {
      // Each Concat below wraps the previous sequence, and nothing is enumerated until the List
      // constructor at the end.
      IEnumerable<MapConfigData> regularities = new[]
      {
        new MapConfigData
        {
          Regularity = AssignerRegularity.PerChan,
          MapMode = MapMode.Configurable
        },
        new MapConfigData
        {
          Regularity = AssignerRegularity.PerAux,
          MapMode = MapMode.Configurable
        },
        new MapConfigData
        {
          Regularity = AssignerRegularity.PerStem,
          MapMode = MapMode.Configurable
        },
        new MapConfigData
        {
          Regularity = AssignerRegularity.PerMaster,
          MapMode = MapMode.Configurable
        },
        new MapConfigData
        {
          Regularity = AssignerRegularity.PerVca,
          MapMode = MapMode.System
        }
      };

      // Each optional block appends after all earlier ones; with only HasDryPaths and HasTonePaths
      // set, the list holds the five base entries, then the four dry entries, then the tone bus,
      // ten in total.
      if (Options.Options.HasDryPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerDryChan,
            MapMode = MapMode.Configurable
          },
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerDryAux,
            MapMode = MapMode.Configurable
          },
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerDryStem,
            MapMode = MapMode.Configurable
          },
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerDryMaster,
            MapMode = MapMode.Configurable
          }
        });
      }

      if (Options.Options.HasMatrices)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerMatrixChan,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasDawControl)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerDawChan,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.SupportsOscControl)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerOscControlPath,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasTalkbackPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerTalkbackChan,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasTrackBusPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerTrackBus,
            MapMode = MapMode.Configurable
          }
        });
      }

      if (Options.Options.HasMixMinusPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerMixMinus,
            MapMode = MapMode.Configurable
          }
        });
      }

      if (Options.Options.HasSoloBussesAndChans)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerSoloChan,
            MapMode = MapMode.System
          }
        });
      }

      // AFL and PFL busses share one flag and add two entries together.
      if (Options.Options.HasAflPflBusPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerAflBus,
            MapMode = MapMode.System
          },

          new MapConfigData
          {
            Regularity = AssignerRegularity.PerPflBus,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasTonePaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerToneBus,
            MapMode = MapMode.Configurable,
            SetFirstN = 1
          }
        });
      }

      if (Options.Options.HasIdentPaths)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerIdentBus,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasStudioMonitors)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerStudioMonitor,
            MapMode = MapMode.System
          }
        });
      }

      if (Options.Options.HasMonitorSection)
      {
        regularities = regularities.Concat(new[]
        {
          new MapConfigData
          {
            Regularity = AssignerRegularity.PerMonitorSection,
            MapMode = MapMode.System
          }
        });
      }

      // Enumerates the chain once into a List: five entries when no flag is set, twenty-two when
      // every flag is set.
      MappedRegularities = new List<MapConfigData>(regularities);
    }
  }
}
