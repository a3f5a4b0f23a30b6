/*
 * Shows the athlete's five text fields in boxes. Only Save copies the edited text back onto the
 * same Athlete object. The caller sees the changes by reading the instance it passed in.
 */
using Avalonia.Controls;
using RensaBex.Models;

namespace RensaBex.Views;

/// <summary>Edits one athlete in place; only Save writes to it.</summary>
public partial class AthleteEditDialog : Window
{
    public AthleteEditDialog() : this(new Athlete()) { }

    public AthleteEditDialog(Athlete a)
    {
        InitializeComponent();
        TxtAdSoyad.Text = a.AdSoyad;
        TxtKulup.Text = a.Kulup;
        TxtKategori.Text = a.Kategori;
        TxtSiklet.Text = a.Siklet;
        TxtCinsiyet.Text = a.Cinsiyet;
        BtnCancel.Click += (_, _) => Close();
        BtnSave.Click += (_, _) =>
        {
            // Each value is trimmed, and a null box becomes an empty string, so none of these
            // fields is null after Save. Cancel leaves all five unchanged.
            a.AdSoyad  = TxtAdSoyad.Text?.Trim() ?? "";
            a.Kulup    = TxtKulup.Text?.Trim() ?? "";
            a.Kategori = TxtKategori.Text?.Trim() ?? "";
            a.Siklet   = TxtSiklet.Text?.Trim() ?? "";
            a.Cinsiyet = TxtCinsiyet.Text?.Trim() ?? "";
            Close();
        };
    }
}
