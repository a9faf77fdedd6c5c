/*
 * Flattens each handler's declared classifications into pairs and keys them by classification. For
 * example, A{X,Y} and B{Z} give {X:A, Y:A, Z:B}. A classification declared twice makes
 * ToDictionary throw an ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.ClientControl
{
    public static class ClassificationsHandlerExtensions
    {
        public static Dictionary<Classification, ClassificationsHandler> ArrangeByHandledClassification(this IEnumerable<ClassificationsHandler> handlers)
            => (from h in handlers
                from c in h.HandledClassifications
                select new global::IODevice.ClientControl.ClassificationHandlerPair<Classification, ClassificationsHandler>(c, h)).ToDictionary(a => a.classification, a => a.handler);
    }
}
