/*
 * Backs a settings page with theme and language switches and a licence panel that mirrors
 * LicenseService.State. The panel lets the user activate a key, register a demo or revoke the
 * stored licence. RefreshLicenseInfo copies the state into the bound labels and visibility flags.
 * The constructor calls it, and so do a language change, a revoke and each activation or demo
 * registration that succeeds. The async commands set IsBusy while they work and report through
 * StatusMessage and IsError.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.License;
using System;
using System.Threading.Tasks;

namespace RensaBex.ViewModels;

public partial class SettingsPageViewModel : ViewModelBase
{
    private readonly LicenseService _licSvc;

    public string AppVersion => "v1.0.0";

    [ObservableProperty] private int _selectedLangIndex;
    [ObservableProperty] private string _licModeLabel = "";
    [ObservableProperty] private string _customerName = "";
    [ObservableProperty] private string _edition = "";
    [ObservableProperty] private string _daysLeftLabel = "";
    [ObservableProperty] private bool _showRevoke;
    [ObservableProperty] private bool _showActivationForm;

    [ObservableProperty] private string _licenseKey = "";
    [ObservableProperty] private bool _isActivateTab = true;
    [ObservableProperty] private bool _isDemoTab;
    [ObservableProperty] private string _demoFirstName = "";
    [ObservableProperty] private string _demoLastName = "";
    [ObservableProperty] private string _demoEmail = "";
    [ObservableProperty] private string _demoPhone = "";
    [ObservableProperty] private string _demoClub = "";

    [ObservableProperty] private string _statusMessage = "";
    [ObservableProperty] private bool _isError;
    [ObservableProperty] private bool _isBusy;

    [ObservableProperty] private bool _isDarkTheme = App.IsDarkTheme;

    public SettingsPageViewModel(LicenseService licSvc)
    {
        _licSvc = licSvc;
        // Index 1 means "en", and any other current language maps to 0, matching ChangeLanguage
        // where 1 is "en" and 0 is "tr".
        SelectedLangIndex = Lang.L.Current == "en" ? 1 : 0;
        RefreshLicenseInfo();
    }

    [RelayCommand]
    private void ChangeTheme(string? param)
    {
        // Any parameter other than "light", including null, selects the dark theme.
        var dark = param != "light";
        App.SetTheme(dark ? Avalonia.Styling.ThemeVariant.Dark : Avalonia.Styling.ThemeVariant.Light);
        IsDarkTheme = dark;
    }

    [RelayCommand]
    private void ChangeLanguage(string? param)
    {
        // Only the string "1" selects English; null or any other value falls back to index 0 and
        // "tr".
        var idx = param == "1" ? 1 : 0;
        Lang.L.SetLanguage(idx == 1 ? "en" : "tr");
        SelectedLangIndex = idx;
        // The licence texts are made here, not bound through Lm.I, so they are made again.
        RefreshLicenseInfo();
    }

    [RelayCommand]
    private void SwitchTab(string? tab)
    {
        // Only "demo" shows the demo tab, and every other value, null included, shows the activate
        // tab, so exactly one of the two flags is true.
        IsActivateTab = tab != "demo";
        IsDemoTab = tab == "demo";
        // Clearing the status stops a message from one tab from lingering on the other.
        StatusMessage = "";
        IsError = false;
    }

    [RelayCommand]
    private async Task Activate()
    {
        // A blank or whitespace-only key is rejected before IsBusy is set, so the service is never
        // called.
        if (string.IsNullOrWhiteSpace(LicenseKey))
        {
            IsError = true;
            StatusMessage = "Lisans anahtarı boş olamaz.";
            return;
        }
        IsBusy = true;
        StatusMessage = "";
        IsError = false;
        try
        {
            var (ok, msg) = await _licSvc.ActivateAsync(LicenseKey.Trim());
            // The service's ok flag decides IsError, and its message is shown whether or not
            // activation succeeded.
            IsError = !ok;
            StatusMessage = msg;
            if (ok)
            {
                // The key is cleared only on success, so a rejected key stays in the box for
                // editing.
                LicenseKey = "";
                RefreshLicenseInfo();
            }
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private async Task StartDemo()
    {
        // Only first name and email are required; last name, phone and club may stay empty.
        if (string.IsNullOrWhiteSpace(DemoFirstName) ||
            string.IsNullOrWhiteSpace(DemoEmail))
        {
            IsError = true;
            StatusMessage = "Ad ve e-posta zorunludur.";
            return;
        }
        IsBusy = true;
        StatusMessage = "";
        IsError = false;
        try
        {
            var reg = new DemoRegInfo
            {
                FirstName = DemoFirstName,
                LastName = DemoLastName,
                Email = DemoEmail,
                Phone = DemoPhone,
                Club = DemoClub
            };
            var (ok, msg) = await _licSvc.RegisterDemoAsync(reg);
            IsError = !ok;
            StatusMessage = msg;
            if (ok) RefreshLicenseInfo();
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private async Task RevokeLicense()
    {
        IsBusy = true;
        StatusMessage = "";
        IsError = false;
        try
        {
            // The clear and the status text happen inside try, so IsBusy is already false again
            // while LoadAndVerifyAsync runs below.
            LicenseStore.Clear();
            StatusMessage = Lang.L.Get("LicenseRevoked");
        }
        finally { IsBusy = false; }
        // With the store cleared, the service's state goes back to no licence (no server call).
        await _licSvc.LoadAndVerifyAsync();
        RefreshLicenseInfo();
    }

    internal void RefreshLicenseInfo()
    {
        var s = _licSvc.State;
        LicModeLabel = s.Mode switch
        {
            LicenseMode.Licensed => Lang.L.Get("Licensed"),
            LicenseMode.Demo => Lang.L.Get("Demo"),
            _ => Lang.L.Get("NoLicense"),
        };
        CustomerName = s.CustomerName;
        Edition = s.Edition;
        // For a demo with DaysLeft of 12 this gives "12 " followed by the localized DaysLeft text;
        // outside demo mode the label is empty.
        DaysLeftLabel = s.IsDemo ? $"{s.DaysLeft} {Lang.L.Get("DaysLeft")}" : "";
        // The revoke button follows IsValid, while the activation form is hidden only once
        // IsLicensed is true.
        ShowRevoke = s.IsValid;
        ShowActivationForm = !s.IsLicensed;
    }

}
