/*
 * Keeps the main window's court and group lists and its footer in step with the database. Loading
 * reads the database off the UI thread and posts the collection changes to the dispatcher. The
 * view model reloads whenever a LanguageChangedMessage arrives. It also writes timestamped lines
 * into the window's log box and hands out one shared command instance.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using RensaBex.Models;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RensaBex.Lang;
using CommunityToolkit.Mvvm.Messaging;

namespace RensaBex.ViewModels;

public partial class MainWindowViewModel
{
    public MainWindowViewModel()
    {
        // WeakReferenceMessenger holds the view model only weakly, so this registration alone does
        // not keep it alive. The handler runs on whichever thread set the new language.
        WeakReferenceMessenger.Default.Register<LanguageChangedMessage>(this, (r, m) => 
        {
            RefreshCurrentView();
        });
        UpdateFooterStatus();
    }
    
    public void RefreshCurrentView()
    {
        // Both loaders run on a pool thread and post their own UI changes, so the caller returns
        // at once. Startup posts the first call only after the database migration has finished.
        Task.Run(() =>
        {
            bool isDbOpened = IsTournamentActive || IsDrawActive; // true if we have DB loaded for drawing or tourny
            LoadCourtsAndGroupsFromDb(isDbOpened);
            LoadCsvsFromFolder(isDbOpened);
        });
    }
    
    [ObservableProperty] private string _footerStatus = "";

    /// <summary>
    /// Shows the active database folder only when it lies outside any path containing "FFreeEng".
    /// The test is a substring match on the whole directory, so a parent folder with that text in
    /// its name also hides the footer. Any other folder gives the localized FWarning text with the
    /// folder on the next line.
    /// </summary>
    public void UpdateFooterStatus()
    {
        var paths = Models.AppDb.GetDiagnosticPaths();
        var lm = LocalizationManager.Instance;
        
        // 1. Hide completely if there are no database files yet (fresh install)
        if (string.IsNullOrEmpty(paths.ActivePath))
        {
            FooterStatus = "";
            return;
        }
        
        var currentDir = Path.GetDirectoryName(paths.ActivePath);
        if (string.IsNullOrEmpty(currentDir))
        {
            FooterStatus = "";
            return;
        }
        
        bool isEngPath = currentDir.Contains("FFreeEng");
        
        // 2. Hide if this is the canonical ENGLISH path (AppData / Application Support) - truly singular path
        if (isEngPath)
        {
            FooterStatus = "";
            return;
        }
        
        // 3. For Vietnamese path (FFree) or other custom directories, display ONLY the active database path
        FooterStatus = $@"{lm["FWarning"]} 
{currentDir}";
    }

    /// <summary>
    /// The queries run on the calling thread; only the collection updates go to the UI thread. When
    /// no tournament or draw is active, the database is not created, only probed, with errors
    /// ignored. Any failure, such as missing tables, leaves the lists unchanged.
    /// </summary>
    private void LoadCourtsAndGroupsFromDb(bool isDbOpened)
    {
        try
        {
            using var db = new AppDb();
            if (isDbOpened)
            {
                db.Database.EnsureCreated();
            }
            else
            {
                try { db.Database.CanConnect(); } catch { }
            }

            var store = db.Courts.AsNoTracking().OrderBy(c => c.Id).ToList();
            // A court without a name is shown as "Court " plus its Id; for example, Id 3 gives
            // "Court 3".
            var items = store.Select(c => c.CourtName ?? ("Court " + c.Id)).ToList();

            var grpStore = db.Groups.AsNoTracking().OrderBy(g => g.Id).ToList();
            var grpItems = grpStore.Select(g => new GroupItem 
            { 
                Id = g.Id, 
                GroupName = g.GroupName, 
                Category = g.Category, 
                ExistsInDb = true 
            }).ToList();
            
            if (grpItems.Count == 0)
            {
                // A placeholder with ExistsInDb false keeps the group list from being empty.
                grpItems.Add(new GroupItem { ExistsInDb = false });
            }
            
            Dispatcher.UIThread.Post(() =>
            {
                
            Courts.Clear();
            foreach (var item in items) Courts.Add(item);

            if (Courts.Count == 0)
            {
                // With no courts in the database, one default entry is shown.
                Courts.Add("Court 1");
            }

            // The groups of a loaded roster (RebuildGroups sets HasGroups) stay; a language switch
            // must not wipe them.
            if (HasGroups) return;
            Groups.Clear();
            foreach (var item in grpItems)
            {
                Groups.Add(item);
            }
            SelectedGroup = Groups.FirstOrDefault();
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The generated command is LoadCourtsAndGroupsFromDispatcherSafeCommand. The database reads
    /// run on the caller's thread, and only the collection updates are posted.
    /// </summary>
    [RelayCommand]
    public void LoadCourtsAndGroupsFromDispatcherSafe()
    {
        LoadCourtsAndGroupsFromDb(IsDrawActive || IsTournamentActive);
    }

    /// <summary>
    /// Takes a localization key as the command parameter and logs its text; an unknown key is
    /// logged as the key itself.
    /// </summary>
    [RelayCommand]
    private void AppendMessageToSystemByMenu(string key)
    {
        LogToUi(LocalizationManager.Instance[key]);
    }

    /// <summary>
    /// Can be called from any thread, because the work is posted to the UI thread. If there is no
    /// desktop main window, or it has no control named LogBox, the line is dropped. Moving the
    /// caret to the end keeps the newest line in view.
    /// </summary>
    private void LogToUi(string textContent)
    {
        Dispatcher.UIThread.Post(() =>
        {
            var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            var logBox = mainWindow?.FindControl<TextBox>("LogBox");
            if (mainWindow != null && logBox != null)
            {
                var ts = DateTime.Now.ToString("HH:mm:ss");
                logBox.Text += $"[{ts}] {textContent}\n";
                logBox.CaretIndex = logBox.Text?.Length ?? 0;
            }
        });
    }
    
    private OpenPoolAppCommand? _openPoolAppCommand;
    
    /// <summary>
    /// Creates the command on the first call and returns the same instance afterwards.
    /// </summary>
    public OpenPoolAppCommand? GetOpenPoolAppCommand()
    {
        return _openPoolAppCommand ??= new OpenPoolAppCommand();
    }
}
