/*
 * Picks where assigner functions live: the audio server when the assigner runs there, otherwise
 * the preview server.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.ViewModels
{
    public static class AssignerFunctionsHelper
    {
        public static AssignerFunctionLocation FunctionsLocation => Assigner.TheAssigner.Location != ServerLocation.AudioServer ? AssignerFunctionLocation.PreviewServer : AssignerFunctionLocation.AudioServer;
    }
}
