/*
 * Tests that GetPhysicalSectorSize returns the boot disk's physical sector size, or zero when no
 * disk is marked as boot, using a stub Get-Disk.
 */
using System;
using System.IO;
using Xunit;

namespace Windows11DriveSectorSize.Tests;

/// <summary>
/// Get-Disk comes from a Storage module written here, found through PSModulePath; both cases stay
/// in this class because the variable is process-wide.
/// </summary>
public class DriveInfoTests
{
    private static int SectorSizeWithDisks(string disks)
    {
        // A random folder name keeps each call's stub module separate.
        var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(folder, "Storage"));
        File.WriteAllText(Path.Combine(folder, "Storage", "Storage.psm1"),
            "function Get-Disk { " + disks + " }");
        var oldModulePath = Environment.GetEnvironmentVariable("PSModulePath");
        try
        {
            Environment.SetEnvironmentVariable("PSModulePath", folder);
            return new Helper.DriveInfo().GetPhysicalSectorSize();
        }
        finally
        {
            // The original path is restored in finally, before the folder is deleted, so later
            // code sees it even when the call throws.
            Environment.SetEnvironmentVariable("PSModulePath", oldModulePath);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BootDiskSectorSizeIsReturned()
    {
        // The 512-byte non-boot disk is listed first, so returning the first disk's size would
        // fail this case; the IsBoot flag has to decide.
        Assert.Equal(16384, SectorSizeWithDisks(
            "[pscustomobject]@{ IsBoot = $false; PhysicalSectorSize = 512 }; " +
            "[pscustomobject]@{ IsBoot = $true; PhysicalSectorSize = 16384 }"));
    }

    [Fact]
    public void NoBootDiskGivesZero()
    {
        Assert.Equal(0, SectorSizeWithDisks(
            "[pscustomobject]@{ IsBoot = $false; PhysicalSectorSize = 512 }"));
    }
}
