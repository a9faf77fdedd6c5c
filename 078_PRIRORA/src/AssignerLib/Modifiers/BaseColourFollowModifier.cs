namespace PRIRORA.AssignerLib.Modifiers {
    using NetworkTypes;

    /// <summary>
    /// Copies the base colour from a leading function's prepare data to every following function,
    /// each time that prepare changes.
    /// </summary>
    public class BaseColourFollowModifier {

        private readonly AssignerFunction[] colourFollowingFunctions;

        /// <summary>
        /// Constructor that takes a colour leading function name, and starts observing it.
        /// </summary>
        /// <param name="colourFollowingFunctions"></param>
        /// <param name="colourLeadingFunctionName">The name of the function to follow</param>
        /// <param name="colourLeadingfunctionRegularity">The regularity of the function to follow</param>
        /// <param name="colourLeadingFunctionRegular">The regular of the function to follow</param>
        /// <param name="colourLeadingFunctionIndex">The index of the function to follow</param>
        /// <param name="colourLeadingFunctionLocation">The location of the function to follow (raw, default or specific device)</param>
        public BaseColourFollowModifier(AssignerFunction[] colourFollowingFunctions, 
                            string colourLeadingFunctionName, AssignerRegularity colourLeadingfunctionRegularity, int colourLeadingFunctionRegular, int colourLeadingFunctionIndex, AssignerFunctionLocation colourLeadingFunctionLocation) {
            this.colourFollowingFunctions = colourFollowingFunctions;
            //Assign to it as a control, we cant just subscribe to function events, that would be an abuse.
            EventAssignerControl ctrl = new EventAssignerControl(colourLeadingFunctionName + ".Control", colourLeadingfunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex);
            FunctionId functionId = new FunctionId(colourLeadingFunctionName, colourLeadingfunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex);
            // The handler is attached before AssignById, so a prepare raised while the assignment
            // is being made is seen here.
            ctrl.PrepareChanged += OnPrepareChanged;
            Assigner.TheAssigner.AssignById(ctrl, functionId, colourLeadingFunctionLocation);
        }

        private void OnPrepareChanged(object sender, PrepareEventArgs e) {
            foreach (var function in colourFollowingFunctions) {
                // The same base colour goes to every following function, in array order.
                function.SetBaseColour(e.BaseColour, true);  
            }
        }
    }
}
