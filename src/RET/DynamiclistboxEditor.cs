/*
 * Declares the callback shape that supplies a string list for a given data structure object.
 */
using DRAVEVIO.PCM.Data;

namespace DRAVEVIO.PCM.ObjectTypes.FI.RET
{
    public delegate string[] GetDynamicEnumListContentsDelegate(IDataStructureObject dso);
}
