/*
 * Operating system generation and SQL Server installation problems the code tells apart.
 */
namespace Windows11DriveSectorSize.Helper
{
    public enum OsVersion
    {
        Windows10,
        Windows11,
        Unknown
    }

    enum SqlServerInstallationProblem
    {
        None,
        SectorSizeTooBig,
        PathLengthTooBig
    }
}
