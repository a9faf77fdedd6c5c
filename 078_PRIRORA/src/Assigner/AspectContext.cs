/*
 * Forwards display, message and prepare calls for one control to a remote service. Each call is
 * tagged with the subscriber's publish directory and the function handle, and the class keeps the
 * last display and prepare results that came back. Every forwarding method does nothing unless the
 * inherited EditProject is true, so the stored results change only on calls made while it holds.
 * Show and ToString report the handles and those stored results.
 */
namespace PRIRORA.Assigner
    {
    using System;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    internal class AspectContext : AssignableControl
        {
        private readonly int           functionHandle;
        private readonly int           controlHandle;
        private readonly StreamDesigner subscriber;
        /// <summary>
        /// These stay null until Display or Prepare has run once with EditProject true; Show and
        /// ToggleEmulator read them.
        /// </summary>
        private          ValueEventArgs           lastDisplay;
        private          PrepareEventArgs           lastPrepare;

        public AspectContext(string name, AssignerRegularity regularity,
                                int regular,
                                int index, int controlHandle, int functionHandle,
                                StreamDesigner subscriber) : base(name, regularity, regular, index)
            {
            this.functionHandle = functionHandle;
            this.subscriber = subscriber;
            this.controlHandle = controlHandle;
            }

        public int ExtractMenu => controlHandle;

        /// <summary>
        /// e is passed by ref, so the service may hand back a different object; lastDisplay stores
        /// whatever e holds after the call, not the caller's original.
        /// </summary>
        public override void Display(ValueEventArgs e) {
            if(EditProject) {
                Assigner.TheAssigner.Service.BatchSpecificReturnProxyDisplay(
                    subscriber.PublishDirectory, functionHandle, ref e);
                lastDisplay = e;
                }
            }

        public bool ToggleEmulator() {
            // Returns true until both Display and Prepare have each completed at least once with
            // EditProject set; for example, after Display alone it still returns true.
            return lastDisplay == null || lastPrepare == null;
            }

        public override void DisplayMessage(MsgEventArgs m) {
            if(EditProject) Assigner.TheAssigner.Service.BackgroundSpecificReturnProxyDisplayMessage(
                subscriber.PublishDirectory, functionHandle, m);
            }

        public override void AllDisplayMessage(MsgEventArgs m) {
            if(EditProject) Assigner.TheAssigner.Service.BackgroundSpecificReturnProxyAllDisplayMessage(
                subscriber.PublishDirectory, functionHandle, m);
            }

        public override void Prepare(PrepareEventArgs e) {
            if(EditProject) {
                // Unlike Display, this also sends controlHandle along with functionHandle.
                Assigner.TheAssigner.Service.BatchSpecificReturnProxyPrepareAndControlHandle(
                    subscriber.PublishDirectory, functionHandle,
                    controlHandle, ref e);
                lastPrepare = e;
                }
            }

        public override void Show(string preamble) {
            base.Show(preamble);
            Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);

            if (lastPrepare == null)
                {
                Console.WriteLine("{0}Last returned prepare is NULL.", preamble);
                }
            else
                {
                Console.WriteLine("{0}Last returned prepare data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, lastPrepare);
                }
            if (lastDisplay == null)
                {
                Console.WriteLine("{0}Last returned display is NULL.", preamble);
                }
            else
                {
                Console.WriteLine("{0}Last returned display data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, lastDisplay);
                }
            Console.WriteLine("{0}Subscriber: {1}", preamble, subscriber);
            }

        public override string ToString() {
            // This dereferences subscriber.PublishDirectory, so a null subscriber throws here just
            // as it would in the forwarding calls.
            return base.ToString() +
                   " Instance: " + subscriber.PublishDirectory.ClientInstanceId + " FunHan: " +
                   functionHandle + " ConHan: " + controlHandle;
            }
        }
    }
