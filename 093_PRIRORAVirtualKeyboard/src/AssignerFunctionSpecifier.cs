using PRIRORA.NetworkTypes;

namespace PRIRORA.VirtualKeyboard
{
    public class AssignerFunctionSpecifier
    {
        //These properties are used to set ToolTips and captions on the Buttons when Assigner mode is enabled.
        public AssignerFunctionLocation FuncLocation { get; set; }
        public AssignerRegularity FuncRegularity { get; set; }
        public int FuncRegular { get; set; }
        public int FuncIndex { get; set; }
        public string FuncName { get; set; }

        /// <summary>
        /// All five properties are passed on unchanged. FuncName may still be null here.
        /// </summary>
        public NetworkFunctionId ToNetworkFunctionId()
        {
            return new NetworkFunctionId(FuncName, FuncRegularity, FuncRegular, FuncIndex, FuncLocation);
        }
    }
}
