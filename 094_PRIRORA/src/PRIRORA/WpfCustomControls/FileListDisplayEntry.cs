/*
 * Declares a headered content control whose static constructor points its default style key at its
 * own type, so its look comes from a matching theme style.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace PRIRORA.WpfCustomControls
{
  public class FileListDisplayEntry : HeaderedContentControl
  {
    static FileListDisplayEntry()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof (FileListDisplayEntry), new FrameworkPropertyMetadata(typeof (FileListDisplayEntry)));
    }
  }
}
