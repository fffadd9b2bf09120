/*
 * Whether an export search runs against a list or against a file.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum BatchControlExportSearchType
    {
        ListToSearch,
        FileToSearch
    }
}
