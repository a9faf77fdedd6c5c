using PRIRORA.Diagnostics.Reflection;

namespace PRIRORA.Diagnostics.Environmental
{
}
