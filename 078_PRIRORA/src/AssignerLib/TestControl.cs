using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
    /// <summary>
    /// This class serves to test the logic of the Assigner prior to
    /// connecting it to a physical board
    /// </summary>
    public class TestControl : AssignerControl {
        public TestControl(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index) {
        }

        #region implemented abstract members of AssignerControl

        /// <summary>
        /// Only prints the call, so display logic can be checked without hardware.
        /// </summary>
        public override void Display(ValueEventArgs e) {
            Console.WriteLine("Test control {0}'s display called with {1}", Id.Name, e);
        }

        public override void Prepare(PrepareEventArgs e) {
            Console.WriteLine("Test control {0}'s prepare called with {1}", Id.Name, e);
        }

        #endregion
    }
}
