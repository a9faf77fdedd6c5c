/*
 * Partial base for an ISpecifiesFileSync: subclasses supply Period and MaySyncToFileNow, while
 * through the interface FilePath throws NotSupportedException and RotatedFileCount is fixed at 1.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor {
  internal abstract class ImageDictionaryMethodTree : ISpecifiesFileSync {
    #region ISpecifiesFileSync Members

    public abstract TimeSpan Period {
      get;
    }

    public abstract bool MaySyncToFileNow {
      get;
    }

    #endregion

    #region ISpecifiesFileSync Members

    string ISpecifiesFileSync.FilePath {
      get
      {
        throw new NotSupportedException();
      }
    }

    uint ISpecifiesFileSync.RotatedFileCount {
      get
      {
        return 1;
      }
    }

    #endregion
  }
}
