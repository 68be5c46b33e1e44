using System.IO;
using Xunit;
using Windows11DriveSectorSize.Helper;

namespace Windows11DriveSectorSize.Tests;

/// <summary>
/// The setup is searched next to Windows11DriveSectorSize.dll, so each case writes its file below
/// the test output folder and removes what it made afterwards.
/// </summary>
public class StartSetupHelperTests
{
    private static readonly string ProgramFolder = Path.GetDirectoryName(typeof(StartSetupHelper).Assembly.Location);

    private static bool IsFoundIn(params string[] foldersBelowProgram)
    {
        var setupFolder = Path.Combine([ProgramFolder, .. foldersBelowProgram]);
        Directory.CreateDirectory(setupFolder);
        var setupFile = Path.Combine(setupFolder, "Demo_KemSetup.exe");
        File.WriteAllText(setupFile, "");
        try
        {
            return StartSetupHelper.IsKemSetupAvailable();
        }
        finally
        {
            File.Delete(setupFile);
            if (foldersBelowProgram.Length > 0)
                Directory.Delete(Path.Combine(ProgramFolder, foldersBelowProgram[0]), true);
        }
    }

    [Fact]
    public void SetupInDirectSubfolderIsFound()
    {
        Assert.True(IsFoundIn("setup"));
    }

    [Fact]
    public void SetupOutsideDirectSubfoldersIsNotFound()
    {
        Assert.False(IsFoundIn());
        Assert.False(IsFoundIn("setup", "deeper"));
    }
}
