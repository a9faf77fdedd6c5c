using System;

namespace PRIRORA.GUIUtils {
    public interface IScrollable {
        /// <summary>
        /// Set by a scrolling ancestor so that the touch release ending the scroll is ignored.
        /// </summary>
        Boolean ParentHasScrolled { get; set; }
    }
}
