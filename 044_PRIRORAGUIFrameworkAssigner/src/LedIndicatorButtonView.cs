/*
 * A ButtonView subclass that only loads its markup.
 */
namespace PRIRORA.GUIFramework.Assigner {
    public partial class LedIndicatorButtonView : ButtonView {
        public LedIndicatorButtonView() {
            InitializeComponent();
        }
    }
}
