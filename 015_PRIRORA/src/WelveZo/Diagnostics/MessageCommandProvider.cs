/*
 * Gives message-sending commands the shared MessageHandler, whose Composer builds their messages.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.WelveZo;

    using System.ComponentModel.Composition;

    internal abstract class MessageCommandProvider : OperationCommandProvider
    {
        /// <summary>
        /// Shared policy gives every importer the same handler instance.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private MessageHandler messageHandler;

        public MessageHandler Handler => messageHandler;
    }
}
