using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using RensaBex.ViewModels;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Sqlite;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using Avalonia.Threading;
using RensaBex.Lang;
using RensaBex.Views;

namespace RensaBex;

public partial class App : Application
{
    /// <summary>The startup language, handed to the deferred language check of each main window.</summary>
    private static string _initialLang = "";

    /// <summary>The background database migration; what reads the database waits for it.</summary>
    private static Task _migration = Task.CompletedTask;

    /// <summary>
    /// Builds the startup window for desktop lifetimes. Database migration and the diagnostics run on
    /// thread-pool tasks, so creating the window does not wait on file access.
    /// </summary>
    private void StartDesktop(IClassicDesktopStyleApplicationLifetime desktop)
    {
        try
        {
            // Localization is set up first because the view model and the migration notices
            // read translated strings.
            RensaBex.Lang.LocalizationManager.Instance.Initialize();

            // NOTE: We DO NOT await MigrateDatabase() here. 
            // Running it asynchronously in the background prevents Avalonia from freezing if the DB file is locked.
            _migration = Task.Run(() => MigrateDatabase());

            // The startup language is captured here and handed to the deferred language check
            // below.
            _initialLang = RensaBex.Lang.LocalizationManager.Instance.CurrentLanguage;

            // The licence gate: the licence window, or the main window for a stored licence.
            desktop.MainWindow = BuildStartupWindow(desktop);

            // The diagnostics run on a pool thread once the migration is done, so they never hold
            // up the UI dispatcher and see the chosen database folder.
            _ = _migration.ContinueWith(_ => PrintInitialDiagnostics());
        }
        catch (Exception ex)
        {
            // On any startup exception, the message and stack trace go to a report file on the
            // desktop, overwriting an earlier one. The process then exits with code 1.
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string errorText = $"[FATAL XAML ERROR]\nDate: {DateTime.Now}\nMessage: {ex.Message}\n\n{ex.StackTrace}";
            File.WriteAllText(System.IO.Path.Combine(desktopPath, "RensaBex_Crash_Report.txt"), errorText);
            
            Environment.Exit(1);
        }
    }

    /// <summary>Queues the first refresh of a new main window.</summary>
    private static void ScheduleMainWindowRefresh(MainWindow mainWindow)
    {
            var initialLang = _initialLang;
            // Posted once the migration has chosen the database folder, at Background priority, so
            // it runs after higher-priority work such as layout and render. The DataContext check
            // skips the calls if the context was replaced in the meantime.
            _ = _migration.ContinueWith(_ => Dispatcher.UIThread.InvokeAsync(() => 
            {
                if (mainWindow.DataContext is MainWindowViewModel vm)
                {
                    vm.RefreshCurrentView();
                    vm.UpdateFooterStatus();
                    vm.PerformLanguageCheckIfOnline(initialLang);
                }
            }, Avalonia.Threading.DispatcherPriority.Background));
    }

    /// <summary>
    /// Escapes backslashes before quotes so the text fits inside an AppleScript string literal.
    /// Reversing the order would double the backslash added for each quote. Null becomes empty.
    /// Example: C:\x"y becomes C:\\x\"y.
    /// </summary>
    private static string EscapeForAppleScript(string value)
    {
        return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
    
    /// <summary>
    /// Chooses the database directory, removes or moves older copies, then points AppDb at the
    /// chosen directory. Each cleanup step catches its own exceptions, so a locked or missing file
    /// never stops the override at the end.
    /// </summary>
    private void MigrateDatabase()
    {
        // 1. Identify the unified Vault (AppData instead of Program Files or temp copies)
        var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        var dojoDdrawAppDataDir = Path.Combine(appDataPath, "RensaBex");
        var customConfigFile = Path.Combine(dojoDdrawAppDataDir, "db_path.conf");
        
        string officialDir = dojoDdrawAppDataDir;
        // db_path.conf holds a directory path. It is used only if it is non-blank after trimming
        // and the directory already exists; otherwise the AppData folder stays.
        if (File.Exists(customConfigFile))
        {
            string overriddenPath = File.ReadAllText(customConfigFile).Trim();
            if (!string.IsNullOrEmpty(overriddenPath) && Directory.Exists(overriddenPath))
            {
                officialDir = overriddenPath;
            }
        }
        
        Directory.CreateDirectory(officialDir);
        var officialDbPath = Path.Combine(officialDir, "tournament.db");

        string currentBaseDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        // Debug mode means a debugger is attached or the executable runs from a bin/Debug folder.
        // The deletions beside the executable below happen only in that mode.
        bool isDebug = System.Diagnostics.Debugger.IsAttached || currentBaseDir.Contains("bin" + Path.DirectorySeparatorChar + "Debug");

        // 3. Dọn dẹp bản sao lưu Database cũ bị rác dơ của các phiên bản cũ (bin/Release, bin/Debug, FFreeDbg...)
        try
        {
            // Nếu FFreeDbg (cha của AppDataDbg) tồn tại sai chỗ -> Xóa sạch
            var legacyDbgDir = Path.Combine(appDataPath, "FFreeDbg");
            // The FFreeDbg folder under AppData is deleted recursively in every mode. On macOS a
            // dialog then reports the deletion.
            if (Directory.Exists(legacyDbgDir))
            {
                Directory.Delete(legacyDbgDir, true);
                if (OperatingSystem.IsMacOS())
                {
                    var osascriptMessageDelBak = $@"tell application ""System Events""
                        display dialog (""⚠️ ALERT:\nIncorrect tally directory "" & linefeed & linefeed & ""{EscapeForAppleScript(legacyDbgDir)}."" & linefeed & linefeed & ""It has been permanently deleted!"") buttons {{""OK""}} default button ""OK""
                    end tell";
                    // Not awaited: the dialog runs in its own osascript process and this thread
                    // continues at once. ArgumentList passes the script as a single argument
                    // without shell quoting.
                    Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascriptMessageDelBak.Trim() }, CreateNoWindow = true, UseShellExecute = false });
                }
            }
            // Nếu DB nằm sai chỗ trong thư mục Program Files -> Xóa luôn
            var exeLegacyDbDir = Path.Combine(currentBaseDir, "..", "AppDataDbg");
            // Folders one level above the executable's folder.
            if (Directory.Exists(exeLegacyDbDir) && isDebug)
            {
                Directory.Delete(exeLegacyDbDir, true);
            }
            var exeLegacyDir = Path.Combine(currentBaseDir, "..", "FFreeDbg");
            if (Directory.Exists(exeLegacyDir) && isDebug)
            {
                Directory.Delete(exeLegacyDir, true);
                if (OperatingSystem.IsMacOS())
                {
                    var osascriptMessageDelBak = $@"tell application ""System Events""
                        display dialog (""⚠️ ALERT:\nIncorrect tally directory "" & linefeed & linefeed & ""{EscapeForAppleScript(exeLegacyDir)}."" & linefeed & linefeed & ""It has been permanently deleted!"") buttons {{""OK""}} default button ""OK""
                    end tell";
                    Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascriptMessageDelBak.Trim() }, CreateNoWindow = true, UseShellExecute = false });
                }
            }
        }
        catch { }

        // 4. Đẩy được file tournament.db đang nằm thừa ở thư mục ngoài App về lại AppData, rồi xoá file cũ ngoài
        // Step 5 reads both: the local database that is not safe to move stays where it is.
        var sourceLocalDbPath = Path.Combine(currentBaseDir, "tournament.db");
        bool safeToMove = true;
        try
        {
            var configFile = Path.Combine(dojoDdrawAppDataDir, "db_path.conf");
            
            // The local copy is moved only when no override points elsewhere. An empty config
            // keeps the move allowed. A path GetFullPath rejects throws into the outer catch and
            // skips the move.
            if (File.Exists(configFile))
            {
                string configDir = File.ReadAllText(configFile).Trim();
                if (!string.IsNullOrEmpty(configDir))
                {
                    if (Path.GetFullPath(configDir) != Path.GetFullPath(dojoDdrawAppDataDir))
                    {
                        safeToMove = false;
                    }
                }
            }

            // Executable folders ending in FFreeDbgEng are excluded here; step 5 handles them.
            bool isEngSuffix = File.Exists(sourceLocalDbPath) && currentBaseDir.EndsWith("FFreeDbgEng");

            if (File.Exists(sourceLocalDbPath) && safeToMove && !isEngSuffix)
            {
                // An existing official database is never overwritten. The local file is still
                // deleted below in that case.
                if (!File.Exists(officialDbPath))
                {
                    File.Copy(sourceLocalDbPath, officialDbPath);
                    // Its write-ahead log goes along, or the changes not yet checkpointed are lost.
                    if (File.Exists(sourceLocalDbPath + "-wal")) File.Copy(sourceLocalDbPath + "-wal", officialDbPath + "-wal");
                    var sMess = LocalizationManager.Instance["DbMigratedEng"];
                    
                    if (OperatingSystem.IsMacOS())
                    {
                        var osascript = $@"tell application ""System Events""
                            display dialog (""ℹ️ NOTICE:\n{EscapeForAppleScript(sMess)}\n\n{EscapeForAppleScript(officialDir)}"") buttons {{""OK""}} default button ""OK""
                        end tell";
                        Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascript.Trim() }, CreateNoWindow = true, UseShellExecute = false });
                    }
                }
                // A failed delete is ignored, so the file stays and is seen again on the next
                // start.
                try { File.Delete(sourceLocalDbPath); } catch { }
            }
        }
        catch { }

        // 5. Thu hồi và xóa sổ vĩnh viễn mọi file .db, .db-shm, .db-wal bị cặn, vương vãi rải rác trên toàn hệ thống (ngoại trừ file ở thư mục chính chủ AppData)
        try
        {
            // The AppData FFreeDbg folder is normally gone after step 3, so it is only found here
            // if that delete failed.
            var searchDirs = new List<string> { currentBaseDir };
            var legacyFFreeDbg = Path.Combine(appDataPath, "FFreeDbg");
            searchDirs.Add(legacyFFreeDbg);

            foreach (var dir in searchDirs)
            {
                if (Directory.Exists(dir))
                {
                    try 
                    {
                        // The pattern matches tournament.db together with its -wal and -shm files.
                        // Each is handled separately.
                        var files = System.IO.Directory.GetFiles(dir, "*.db*");
                        // Read once before the scan, so one database's files all take the same branch.
                        bool officialExisted = File.Exists(officialDbPath);
                        foreach (var f in files)
                        {
                            // Tuyệt đối không xóa nhầm file database nằm trong thư mục chính chủ! (with its -wal and -shm)
                            if (!Path.GetFullPath(f).StartsWith(Path.GetFullPath(officialDbPath)))
                            {
                                // FF: Chỉ thu phục các file tournament.db bị rác ở cặp thư mục FFreeEng/FFreeDbgEng
                                bool isFFEngSuffix = dir.EndsWith("FFreeEng") || dir.EndsWith("FFreeDbgEng");
                                // In folders ending FFreeEng or FFreeDbgEng, each file is copied
                                // under its own name beside the official database, or into
                                // LegacyDbBak when an official database was there before the scan,
                                // and then deleted.
                                if (isFFEngSuffix)
                                {
                                    var destPath = Path.Combine(officialDir, Path.GetFileName(f));
                                    
                                    try 
                                    {
                                        if (officialExisted)
                                        {
                                            var backupDir = Path.Combine(officialDir, "LegacyDbBak");
                                            Directory.CreateDirectory(backupDir);
                                            // Backup names carry the source folder name, e.g.
                                            // FFreeEng_tournament.db-wal. A backup with the same
                                            // name is overwritten.
                                            var backupPath = Path.Combine(backupDir, $"{Path.GetFileName(dir)}_{Path.GetFileName(f)}");
                                            File.Copy(f, backupPath, true);
                                            var sMessBak = LocalizationManager.Instance["DbBackup"];
                                            
                                            if (OperatingSystem.IsMacOS())
                                            {
                                                var osascriptMessageBak = $@"tell application ""System Events""
                                                    display dialog (""⚠️ ALERT:\nTournament tally file found in legacy folder"" & ""."" & linefeed & linefeed & ""A backup with\n"" & linefeed & ""{EscapeForAppleScript(sMessBak)}."" & linefeed & linefeed & ""{EscapeForAppleScript(backupDir)}."") buttons {{""OK""}} default button ""OK""
                                                end tell";
                                                Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascriptMessageBak.Trim() }, CreateNoWindow = true, UseShellExecute = false });
                                            }
                                        }
                                        else
                                        {
                                            // tournament.db and its -wal land together as the
                                            // official database.
                                            File.Copy(f, destPath);
                                            var sMessNew = LocalizationManager.Instance["DbMigratedEng"];
                                            
                                            if (OperatingSystem.IsMacOS())
                                            {
                                                var osascriptMessageNew = $@"tell application ""System Events""
                                                    display dialog (""ℹ️ NOTICE:\n{EscapeForAppleScript(sMessNew)}\n\n{EscapeForAppleScript(officialDir)}"") buttons {{""OK""}} default button ""OK""
                                                end tell";
                                                Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascriptMessageNew.Trim() }, CreateNoWindow = true, UseShellExecute = false });
                                            }
                                        }
                                        // Reached only if the copy succeeded. Any failure leaves
                                        // the source in place.
                                        File.Delete(f);
                                    }
                                    catch { }
                                    
                                    continue; // Yêu cầu giữ lại các file .db này, không bị xóa đi ở bước phía dưới
                                }
                                
                                // Files in other folders are deleted without a copy, but for the
                                // local database step 4 kept because an override points elsewhere.
                                if (!safeToMove && f.StartsWith(sourceLocalDbPath)) continue;
                                File.Delete(f);
                            }
                        }
                    } 
                    catch { }
                }
            }
        }
        catch { }

        // Reached whatever the cleanup outcome, because every step above catches its own
        // exceptions.
        Models.AppDb.ApplyDatabasePathOverride(officialDir);
        
        // 6. Đảm bảo Radio buttons thiết lập giao diện luôn đồng bộ chính xác
        RensaBex.Lang.LocalizationManager.Instance.SyncSelectedLanguage();
    }

    /// <summary>
    /// Writes the active and legacy database paths to debug output. On macOS it shows one dialog
    /// listing every legacy path found.
    /// </summary>
    private void PrintInitialDiagnostics()
    {
        var dbPathConfig = Models.AppDb.GetDiagnosticPaths();

        // Empty when GetDirectoryName returns null.
        string officialDir = System.IO.Path.GetDirectoryName(dbPathConfig.ActivePath) ?? "";
        var sMess = LocalizationManager.Instance["DbMigratedEng"];
        
        string lineInfo = $"INFO: STORE PATH: {officialDir} (SOURCE: APPDATA)";
        // The translated text may use {0} only. A higher placeholder makes string.Format throw,
        // because only one argument is given.
        System.Diagnostics.Debug.WriteLine(string.Format(sMess, lineInfo));
        
        // --- THU THẬP KẾT QUẢ TỪ TẤT CẢ THƯ MỤC NGOẠI VI (Legacy side-by-side) ---
        var legacyDetected = new System.Text.StringBuilder();
        
        // Each legacy path found is appended on its own line for the single dialog below.
        if (!string.IsNullOrEmpty(dbPathConfig.LegacyPath1))
        {
            var f1 = Path.GetFileName(dbPathConfig.LegacyPath1);
            var m = $"WARN: IGNORED {f1} BECAUSE 1 EXISTS IN PROJECT ROOT: {dbPathConfig.LegacyPath1}";
            System.Diagnostics.Debug.WriteLine(m);
            legacyDetected.AppendLine(dbPathConfig.LegacyPath1);
        }
        if (!string.IsNullOrEmpty(dbPathConfig.LegacyPath2))
        {
            var f2 = Path.GetFileName(dbPathConfig.LegacyPath2);
            var m = $"WARN: IGNORED {f2} BECAUSE 2 EXISTS IN EMBEDED PATH: {dbPathConfig.LegacyPath2}";
            System.Diagnostics.Debug.WriteLine(m);
            legacyDetected.AppendLine(dbPathConfig.LegacyPath2);
        }

        if (!string.IsNullOrEmpty(dbPathConfig.LocalPath))
        {
            var fc = Path.GetFileName(dbPathConfig.LocalPath);
            var m = $"WARN: IGNORED {fc} BECAUSE COPY EXISTS IN CURRENT PATH: {dbPathConfig.LocalPath}";
            System.Diagnostics.Debug.WriteLine(m);
            legacyDetected.AppendLine(dbPathConfig.LocalPath);
        }
        
        // --- HỘP THOẠI ĐỘC LẬP DUY NHẤT (GIẢI QUYẾT TRIỆT ĐỂ ĐA LUỒNG VÀ GIAO DIỆN Z-ORDER) ---
        // osascript chạy trên tiến trình độc lập -> Chắc chắn hiện đè lên mặt Avalonia Window.
        if (OperatingSystem.IsMacOS() && legacyDetected.Length > 0)
        {
            // One dialog collects all the paths, so several finds never open several windows.
            var sMessLegacy = LocalizationManager.Instance["DbLegacyWarning"];
            var sMessLegacySub = LocalizationManager.Instance["DbLegacyWarningSub"];
            var osascript = $@"tell application ""System Events""
                display dialog (""⚠️ {EscapeForAppleScript(sMessLegacy)}
{EscapeForAppleScript(legacyDetected.ToString())}
{EscapeForAppleScript(sMessLegacySub)}"") buttons {{""OK""}} default button ""OK"" with title ""TournamentWarning""
            end tell";
            System.Diagnostics.Debug.WriteLine(string.Format(sMessLegacy, legacyDetected.ToString()));
            Process.Start(new ProcessStartInfo { FileName = "osascript", ArgumentList = { "-e", osascript.Trim() }, CreateNoWindow = true, UseShellExecute = false });
        }
    }
}
