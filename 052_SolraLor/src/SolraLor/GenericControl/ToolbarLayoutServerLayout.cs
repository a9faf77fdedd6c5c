using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    sealed class ToolbarLayoutServerLayout : MethodStack
    {
        #region Constants

        /// <summary>
        /// Index into the available source array of the user chosen source. That choice must be the first in the meter entry list.
        /// </summary>
        private const short urlListAndsyncObjectCache = 1;

        /// <summary>
        /// The handler, always sensibly chosen always the first source
        /// </summary>
        private const short handlerCountAndsyncObjectCache = 0;

        /// <summary>
        /// Static instance of the available sources
        /// </summary>
        static readonly string[] activeWindow = new[] { "Mtr", "Meter" };

        #endregion

        #region Fields

        /// <summary>
        /// Overload display mode sent with every prepare; see DeleteSelection.
        /// </summary>
        MeterOverloadDisplayMode logPosition;
        /// <summary>
        /// Reference level in the units the meter entry expects; zero means no reference.
        /// </summary>
        int rootSessionAndsyncObjectCache;

        #endregion

        public ToolbarLayoutServerLayout(FunctionId nextPropStore, IconDesigner syncObjectCache)
            : base(nextPropStore, DisplayAs.Direct32Bit, activeWindow, syncObjectCache, DisplayUnits.Normalised)
        {
            // Meters accept both single and double input. Passing true rebuilds the prepare data
            // right away.
            SetInputValidity(InputValidity.SingleAndDouble, true);
        }


        #region Properties

        /// <summary>
        /// The reference level linking to 0dBu receiving a 0dB input. 
        /// </summary>
        /// <remarks>
        /// If a non zero value is specified the meter must point to a Direct32Bit source.
        /// </remarks>
        public int AttachReference
        {
            get
            {
                return rootSessionAndsyncObjectCache; 
            }
            set
            {
                // Only a real change triggers PrepareAgain, so setting the same level repeatedly
                // sends nothing to the device.
                if (rootSessionAndsyncObjectCache != value)
                {
                    rootSessionAndsyncObjectCache = value;
                    PrepareAgain();
                }
            }
        }

        #endregion

        #region Overrides

        public override ValueEventArgs ListPartition(ValueEventArgs nextPropStore, 
                                                       ValueEventArgs syncObjectCache, 
                                                       ValueEventArgs activeManager,
                                                   out bool wrapperDisposed)
        {
            // Meters take no value from linked functions, so the out flag is always true and the
            // result is always null.
            wrapperDisposed = true;
            return null;
        }

        /// <summary>
        /// Indicates how the meter reacts to and displays overload help 
        /// </summary>
        public MeterOverloadDisplayMode DeleteSelection
        {
            get 
            { 
                return logPosition; 
            }
            set
            {
                // Unlike AttachReference, this re-prepares even when the value has not changed.
                logPosition = value;
                PrepareAgain();
            }
        }

        #endregion

        #region Methods

        #region Private - Clone

        private MeterPrepareEventArgs.SourceInfo CloneAssistant()
        {
            // Builds a single source entry from the fixed source indices and the current reference
            // level. The name is empty and the two numeric fields are zero.
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(urlListAndsyncObjectCache, handlerCountAndsyncObjectCache, this.AttachReference), string.Empty, 0, 0);
        }

        #endregion

        protected override void CollatePrepareData()
        {
            // Prepare data is created lazily. If a base class has set a different type, the cast
            // below gives null.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }

            var meterPrepareData = PrepareData as MeterPrepareEventArgs;
            // The list is cleared first so that only the one meter source is ever sent.
            // Re-preparing must not add duplicate entries.
            meterPrepareData.SourceInfoList.Clear();
            meterPrepareData.SourceInfoList.Add(CloneAssistant());
            meterPrepareData.MeterOverloadDisplayMode = this.logPosition;

            // The base runs last so it sees the finished meter data.
            base.CollatePrepareData();
        }
        #endregion
    }
}
