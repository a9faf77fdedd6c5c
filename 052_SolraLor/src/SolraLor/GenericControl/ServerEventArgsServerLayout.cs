/*
 * Contract exposing an IconDesigner and a settable TemplateServerLayout.
 */
using GenericFunction;

using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public interface ServerEventArgsServerLayout
    {
        IconDesigner DeployPane { get; }
        TemplateServerLayout UpdateMenu { get; set; }
    }
}
