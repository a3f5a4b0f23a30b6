/*
 * Talks to the licence server for the licence view. One command activates an entered key; the
 * other registers a trial from the demo form fields. Both post JSON to ApiBaseUrl and read the
 * reply as untyped JSON. On success they replace every stored SoftwareLicense row with a single
 * new one, so the table then holds exactly one licence. IsBusy, IsError and StatusMessage report
 * progress to the view, and IsBusy also feeds the commands' can-execute checks.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Lang;
using RensaBex.Models;
using Microsoft.EntityFrameworkCore;

namespace RensaBex.ViewModels;

public partial class LicenseViewModel
{
    /// <summary>The licence API base; the RENSABEX_LICENSE_API_V1 setting points it elsewhere.</summary>
    private static readonly string ApiBaseUrl =
        Environment.GetEnvironmentVariable("RENSABEX_LICENSE_API_V1") ?? "https://license.example/api/v1/license";
    /// <summary>
    /// One client serves both calls. A reply slower than 15 seconds ends in an exception, which the
    /// catch blocks turn into an error message.
    /// </summary>
    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

    // These two commands post to ApiBaseUrl and keep their own names beside the view's
    // Activate/StartDemo.
    private AsyncRelayCommand? _activateAsyncCommand, _startDemoAsyncCommand;
    /// <summary>
    /// Each command is created on first access and then reused. Its can-execute delegate is read
    /// again only when the command's NotifyCanExecuteChanged is called.
    /// </summary>
    public IAsyncRelayCommand ActivateAsyncCommand => _activateAsyncCommand ??= new(ActivateAsync, CanActivate);
    public IAsyncRelayCommand StartDemoAsyncCommand => _startDemoAsyncCommand ??= new(StartDemoAsync, CanActivateDemo);

    /// <summary>
    /// A blank key stops here with an error, and nothing is sent. Otherwise the key is posted, and
    /// a success reply is read for plan, email and expireDate. A missing or null field falls back
    /// to "" for the plan, to the entered key for the email, and to no expiry.
    /// </summary>
    private async Task ActivateAsync()
    {
        var lm = LocalizationManager.Instance;
        if (string.IsNullOrWhiteSpace(LicenseKey))
        {
            IsError = true;
            StatusMessage = lm["LicenseSubmitKeyEng"];
            return;
        }

        IsBusy = true;
        IsError = false;
        StatusMessage = "Connecting to license server...";

        try
        {
            var payload = new
            {
                licenseKey = LicenseKey
            };

            var response = await _client.PostAsJsonAsync($"{ApiBaseUrl}/activate", payload);
            string responseBody = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                // A body that is not JSON throws here and is reported through the catch block, in
                // the same way as a network failure.
                var result = JsonSerializer.Deserialize<JsonElement>(responseBody);
                
                string plan = result.TryGetProperty("plan", out var prop) ? prop.GetString() ?? "" : "";
                string customerInfo = result.TryGetProperty("email", out var emailProp) ? emailProp.GetString() ?? LicenseKey : LicenseKey;
                string expDateStr = result.TryGetProperty("expireDate", out var expprop) ? expprop.GetString() ?? "" : "";
                
                DateTime? expDate = null;
                // Without a parseable expiry, IsOneTime becomes true below, so a reply with no
                // expireDate is stored as a one-time licence.
                if (!string.IsNullOrEmpty(expDateStr) && DateTime.TryParse(expDateStr, out var parsedExp))
                    expDate = parsedExp;

                // Save to SQLite
                using var db = new AppDb();
                // Creates the database and its tables if they do not exist yet, so the query below
                // does not fail on a fresh install.
                db.Database.EnsureCreated();
                
                // The old rows are deleted and the new one is added in a single SaveChangesAsync
                // call, so a failure there keeps the previous licence.
                var oldLicenses = await db.SoftwareLicenses.ToListAsync();
                db.SoftwareLicenses.RemoveRange(oldLicenses);

                var newLicense = new SoftwareLicense
                {
                    LicenseKey = LicenseKey,
                    Plan = plan,
                    IsOneTime = expDate == null,
                    CustomerInfo = customerInfo,
                    ExpirationDate = expDate,
                    IsLocked = false
                };
                db.SoftwareLicenses.Add(newLicense);
                await db.SaveChangesAsync();

                IsError = false;
                StatusMessage = "License activated successfully!";
            }
            else
            {
                IsError = true;
                // The raw response body is shown as is, after the localized failure prefix.
                StatusMessage = $"{lm["LicenseTrialFail"]}: {responseBody}";
            }
        }
        catch (Exception ex)
        {
            IsError = true;
            StatusMessage = $"{lm["LicenseTrialFail"]}: " + ex.Message;
        }
        finally
        {
            // Runs on every path, so the busy flag is cleared even after an exception.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Sends the demo fields as entered, without checking them first; the server's reply decides
    /// success. A missing licenseKey is stored as "", a missing plan as "7-Day Trial" and a missing
    /// email as DemoEmail.
    /// </summary>
    private async Task StartDemoAsync()
    {
        var lm = LocalizationManager.Instance;
        IsBusy = true;
        StatusMessage = "Registering demo...";
        IsError = false;

        try
        {
            var payload = new
            {
                firstName = DemoFirstName,
                lastName = DemoLastName,
                email = DemoEmail,
                phone = DemoPhone,
                club = DemoClub
            };

            var response = await _client.PostAsJsonAsync($"{ApiBaseUrl}/register-demo", payload);
            string responseBody = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                var result = JsonSerializer.Deserialize<JsonElement>(responseBody);
                
                string licenseKey = result.TryGetProperty("licenseKey", out var keyProp) ? keyProp.GetString() ?? "" : "";
                string plan = result.TryGetProperty("plan", out var planProp) ? planProp.GetString() ?? "7-Day Trial" : "7-Day Trial";
                string customerInfo = result.TryGetProperty("email", out var emailProp) ? emailProp.GetString() ?? DemoEmail : DemoEmail;
                string expDateStr = result.TryGetProperty("expireDate", out var expprop) ? expprop.GetString() ?? "" : "";
                
                DateTime? expDate = null;
                if (!string.IsNullOrEmpty(expDateStr) && DateTime.TryParse(expDateStr, out var parsedExp))
                    expDate = parsedExp;

                // Save to SQLite
                using var db = new AppDb();
                db.Database.EnsureCreated();

                var oldLicenses = await db.SoftwareLicenses.ToListAsync();
                db.SoftwareLicenses.RemoveRange(oldLicenses);

                var newLicense = new SoftwareLicense
                {
                    LicenseKey = licenseKey,
                    Plan = plan,
                    IsOneTime = expDate == null,
                    CustomerInfo = customerInfo,
                    ExpirationDate = expDate,
                    IsLocked = false
                };
                db.SoftwareLicenses.Add(newLicense);
                await db.SaveChangesAsync();
                
                // IsError was already cleared at the start, so only the message changes on
                // success.
                StatusMessage = "Trial started successfully!";
            }
            else
            {
                IsError = true;
                StatusMessage = $"{lm["LicenseTrialFail"]}: {responseBody}";
            }
        }
        catch (Exception ex)
        {
            IsError = true;
            StatusMessage = $"{lm["LicenseTrialFail"]}: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Activation needs the activate tab shown and no request in flight; CanActivateDemo applies
    /// the same rule to the demo tab.
    /// </summary>
    private bool CanActivate()
    {
        return IsActivateTab && !IsBusy;
    }

    private bool CanActivateDemo()
    {
        return IsDemoTab && !IsBusy;
    }
}
