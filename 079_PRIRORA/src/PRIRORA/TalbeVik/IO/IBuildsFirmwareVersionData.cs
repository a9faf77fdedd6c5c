/*
 * Declares three builders that produce VersionData from VersionedComponentInfo; two of them also
 * take a card number.
 */
using PRIRORA.NetworkTypes;
namespace PRIRORA.TalbeVik.IO
{
    public interface IBuildsFirmwareVersionData
    {
        VersionData Get023VersionData(VersionedComponentInfo info, int cardNum);
        VersionData Get053VersionData(VersionedComponentInfo info, int cardNum);
        VersionData Get041VersionData(VersionedComponentInfo info);
    }
}
