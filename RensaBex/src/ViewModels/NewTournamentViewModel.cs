/*
 * Backs a form for starting a new tournament: bound fields hold the input, and Create checks it,
 * creates a tournament database, an event and its days, then raises Created with the result. A
 * failed check or an exception sets ErrorMessage and HasError instead; Cancel only raises
 * Cancelled.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RensaBex.Services;
using System;

namespace RensaBex.ViewModels
{
    public partial class NewTournamentViewModel : ObservableObject
    {
        [ObservableProperty] private string _name = "";

        [ObservableProperty] private string _city = "";
        [ObservableProperty] private string _venue = "";

        /// <summary>
        /// Both dates default to the current moment; Create keeps only their date part.
        /// </summary>
        [ObservableProperty] private DateTimeOffset? _startDate = DateTimeOffset.Now;
        [ObservableProperty] private DateTimeOffset? _endDate = DateTimeOffset.Now;
        [ObservableProperty] private int _courtCount = 2;
        [ObservableProperty] private string _errorMessage = "";
        [ObservableProperty] private bool _hasError;

        public event Action<NewTournamentResult>? Created;
        public event Action? Cancelled;

        [RelayCommand]
        private void Create()
        {
            // Each check sets the message and returns on the first failure.
            if (string.IsNullOrWhiteSpace(Name)) { ErrorMessage = "Turnuva adı zorunludur."; HasError = true; return; }
            if (!StartDate.HasValue || !EndDate.HasValue) { ErrorMessage = "Başlangıç ve bitiş tarihi seçilmelidir."; HasError = true; return; }

            var startDate = StartDate.Value.Date;
            var endDate = EndDate.Value.Date;

            // Equal dates pass, so a one-day tournament is accepted.
            if (endDate < startDate) { ErrorMessage = "Bitiş tarihi başlangıçtan önce olamaz."; HasError = true; return; }

            // Only the flag is cleared; ErrorMessage keeps its old text.
            HasError = false;

            try
            {
                var svc = new EventService();
                var dbPath = DatabaseService.CreateTournamentDb(Name.Trim(), startDate);

                // Every field is trimmed at each use, so the database, event and result share the
                // same values.
                var ev = svc.CreateEvent(Name.Trim(), City.Trim(), startDate, endDate, CourtCount, Venue.Trim(), "");
                // Runs after CreateEvent because the days need the new event's Id.
                svc.CreateDays(ev.Id, startDate, endDate);

                Created?.Invoke(new NewTournamentResult
                {
                    Name = Name.Trim(),
                    City = City.Trim(),
                    Venue = Venue.Trim(),
                    StartDate = startDate,
                    EndDate = endDate,
                    CourtCount = CourtCount,
                    DbPath = dbPath,
                    EventId = ev.Id
                });
            }
            catch (Exception ex) { ErrorMessage = "Hata: " + ex.Message; HasError = true; }
        }

        [RelayCommand]
        private void Cancel() => Cancelled?.Invoke();
    }
}
