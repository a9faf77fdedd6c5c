/*
 * A ResourceDictionary whose Source setter loads each URI only once through
 * SharedResourceDictionaryManager.Instance. The first dictionary given a URI loads it and
 * registers itself, and later ones merge that registered instance instead of loading again. In
 * design mode it loads normally.
 */
using System;
using System.ComponentModel;
using System.Windows;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIUtils.HelperClasses {
    public class SharedResourceDictionary : ResourceDictionary {
        private Uri sourceV;

        public SharedResourceDictionary() {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Uri Source {
            get {
                return this.sourceV;
            }
            set {
                // This path never sets sourceV, so in the designer the getter keeps returning its
                // earlier value.
                if (ProcessUtil.IsInDesignMode) {
                    base.Source = value;
                    return;
                }
                this.sourceV = value;
                if (!SharedResourceDictionaryManager.Instance.HasDictionaryByUri(value)) {
                    base.Source = value;
                    SharedResourceDictionaryManager.Instance.AddDictionary(value, this);
                } else {
                    // Later dictionaries with the same URI reuse the first instance's resources
                    // through merging.
                    base.MergedDictionaries.Add(SharedResourceDictionaryManager.Instance.GetDictionaryByUri(value));
                }
            }
        }
    }
}
