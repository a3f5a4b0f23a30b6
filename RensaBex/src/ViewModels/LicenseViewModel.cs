/*
 * Backs a license screen with two tabs: activating with a license key or registering for a demo.
 * Each command checks its inputs, sets IsBusy and clears the status, awaits the LicenseService,
 * and then either raises LicenseAccepted with the service's State or shows the returned message as
 * an error. IsBusy is reset in finally, so it clears even when the service call throws.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.License;

namespace RensaBex.ViewModels
{
    /// <summary>Lisans aktivasyon / demo kayıt ekranı ViewModel'i</summary>
    public partial class LicenseViewModel : ViewModelBase
    {
        private readonly LicenseService _svc;

        /// <summary>
        /// Changing ActiveTab also notifies IsActivateTab and IsDemoTab, because both are computed
        /// from it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsActivateTab), nameof(IsDemoTab))]
        private string _activeTab = "activate"; // "activate" | "demo"

        [ObservableProperty] private bool   _isBusy;
        [ObservableProperty] private string _statusMessage = "";
        [ObservableProperty] private bool   _isError;

        // Activation fields
        [ObservableProperty] private string _licenseKey = "";

        // Demo fields
        [ObservableProperty] private string _demoFirstName = "";
        [ObservableProperty] private string _demoLastName  = "";
        [ObservableProperty] private string _demoEmail     = "";
        [ObservableProperty] private string _demoPhone     = "";
        [ObservableProperty] private string _demoClub      = "";

        public bool IsActivateTab => ActiveTab == "activate";
        public bool IsDemoTab     => ActiveTab == "demo";

        /// <summary>Activation veya demo başarılı olunca tetiklenir</summary>
        public event Action<LicenseState>? LicenseAccepted;

        public LicenseViewModel(LicenseService svc)
        {
            _svc = svc;
        }

        // ── Commands ──────────────────────────────────────────────────────────

        [RelayCommand]
        private async Task Activate()
        {
            // A blank key returns without setting any message, unlike StartDemo, which reports its
            // missing fields.
            if (string.IsNullOrWhiteSpace(LicenseKey)) return;
            IsBusy = true; StatusMessage = ""; IsError = false;
            try
            {
                var (ok, msg) = await _svc.ActivateAsync(LicenseKey.Trim());
                // The event receives _svc.State as read after the await completes, and the status
                // stays empty on success.
                if (ok) LicenseAccepted?.Invoke(_svc.State);
                else { StatusMessage = msg; IsError = true; }
            }
            finally { IsBusy = false; }
        }

        [RelayCommand]
        private async Task StartDemo()
        {
            // Only the first name and email are required, so last name, phone and club may be
            // blank and are sent as empty strings after trimming.
            if (string.IsNullOrWhiteSpace(DemoFirstName) ||
                string.IsNullOrWhiteSpace(DemoEmail))
            {
                StatusMessage = "Ad ve e-posta zorunludur.";
                IsError = true;
                return;
            }

            IsBusy = true; StatusMessage = ""; IsError = false;
            try
            {
                var reg = new DemoRegInfo
                {
                    FirstName = DemoFirstName.Trim(),
                    LastName  = DemoLastName.Trim(),
                    Email     = DemoEmail.Trim(),
                    Phone     = DemoPhone.Trim(),
                    Club      = DemoClub.Trim()
                };
                var (ok, msg) = await _svc.RegisterDemoAsync(reg);
                if (ok) LicenseAccepted?.Invoke(_svc.State);
                else { StatusMessage = msg; IsError = true; }
            }
            finally { IsBusy = false; }
        }

        [RelayCommand]
        private void SwitchTab(string tab)
        {
            // Any string is accepted, and a value other than "activate" or "demo" leaves both tab
            // flags false.
            ActiveTab = tab;
            StatusMessage = "";
            IsError = false;
        }
    }
}
