/*
 * Abstract Updater that hands its version cache to the base and exposes no versioned component
 * type.
 */
using System;
using PRIRORA.UIFramework.Assigner.Versioning;


namespace UIFramework.Assigner {



  internal abstract class ConfigTable :
      Updater {

    protected ConfigTable ( VersionDataCache    assetVersionData ) :
      base ( assetVersionData ) {}


    /// <summary>
    /// Any read throws NotSupportedException, so callers must not query it.
    /// </summary>
    public override Type VersionedComponentType =>
      throw new NotSupportedException ();

  }

}
