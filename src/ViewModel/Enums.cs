/*
 * Outcomes reported by the machine analysis and by the registry change step.
 */
using System.Windows;

namespace Windows11DriveSectorSize.ViewModel
{
    public enum AnalyzeResult
    {
        Ok,
        SectorSizeTooBig,
        WindowsTooOld,
        PathLengthTooBig
    }

    public enum ChangeRegistryResult
    {
        None,
        Ok,
        Error
    }
}
