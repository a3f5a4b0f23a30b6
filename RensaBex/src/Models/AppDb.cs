using Microsoft.EntityFrameworkCore;

namespace RensaBex.Models;

public class Court
{
    public int Id { get; set; }
    public string? CourtName { get; set; }
}

public class Group
{
    public int Id { get; set; }
    public string GroupName { get; set; } = "";
    public string Category { get; set; } = "";
}

/// <summary>The licence stored by the licence window's online commands.</summary>
public class SoftwareLicense
{
    public int Id { get; set; }
    public string LicenseKey { get; set; } = "";
    public string Plan { get; set; } = "";
    public bool IsOneTime { get; set; }
    public string CustomerInfo { get; set; } = "";
    public DateTime? ExpirationDate { get; set; }
    public bool IsLocked { get; set; }
}

/// <summary>Where the application database is and which stray copies were seen beside it.</summary>
public record DbDiagnosticPaths(string ActivePath, string LegacyPath1, string LegacyPath2, string LocalPath);

/// <summary>
/// The application database (courts, groups, licence) in tournament.db, in the AppData folder
/// until MigrateDatabase points it at its chosen folder.
/// </summary>
public class AppDb : DbContext
{
    private const string FileName = "tournament.db";
    private static readonly string AppDataDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RensaBex");
    private static string _dbDir = AppDataDir;

    public static string DbPath => Path.Combine(_dbDir, FileName);

    public DbSet<Court> Courts => Set<Court>();
    public DbSet<Group> Groups => Set<Group>();
    public DbSet<SoftwareLicense> SoftwareLicenses => Set<SoftwareLicense>();

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        Directory.CreateDirectory(_dbDir);
        options.UseSqlite($"Data Source={DbPath}");
    }

    public static void ApplyDatabasePathOverride(string dir) => _dbDir = dir;

    /// <summary>
    /// ActivePath is empty until the database file exists; each legacy path is empty unless a copy
    /// lies there.
    /// </summary>
    public static DbDiagnosticPaths GetDiagnosticPaths()
    {
        string IfOther(string path) =>
            File.Exists(path) && Path.GetFullPath(path) != Path.GetFullPath(DbPath) ? path : "";
        var baseDir = AppContext.BaseDirectory;
        return new DbDiagnosticPaths(
            File.Exists(DbPath) ? DbPath : "",
            IfOther(Path.Combine(baseDir, "..", FileName)),
            IfOther(Path.Combine(Path.GetDirectoryName(AppDataDir)!, "FFreeDbg", FileName)),
            IfOther(Path.Combine(baseDir, FileName)));
    }
}
