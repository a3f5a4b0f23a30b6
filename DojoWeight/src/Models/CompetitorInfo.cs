/*
 * Defines the competitor details used for the weight check and the record of one weigh-in, which
 * WeighinService stores as a row of the weighin table. The record also exposes read-only display
 * strings so that bindings need no converters.
 */
using System;

namespace DojoWeight.Models;

public class CompetitorInfo
{
    public string Id          { get; set; } = "";
    public string FullName    { get; set; } = "";
    public string Club        { get; set; } = "";
    public string Category    { get; set; } = "";
    public string WeightClass { get; set; } = "";
    public string Gender      { get; set; } = "";
}

public class WeighinRecord
{
    /// <summary>
    /// A value of 0 means the record is not yet stored: Save inserts it and assigns the generated
    /// row id, and any other value is updated in place.
    /// </summary>
    public int      Id            { get; set; }
    public string   CompetitorId  { get; set; } = "";
    public string   FullName      { get; set; } = "";
    public string   Club          { get; set; } = "";
    public string   WeightClass   { get; set; } = "";
    public string   Gender        { get; set; } = "";
    public float    Attempt1      { get; set; }
    public float    Attempt2      { get; set; }
    public float    FinalWeight   { get; set; }
    public bool     Passed        { get; set; }
    public DateTime WeighinTime   { get; set; }
    /// <summary>
    /// Rows with false are returned by GetUnsynced until MarkSynced sets them to 1.
    /// </summary>
    public bool     Synced        { get; set; }

    // Computed properties for XAML binding (no IValueConverter needed)
    public string Attempt1Text    => Attempt1 > 0 ? $"{Attempt1:F1}" : "---";
    /// <summary>
    /// A value of zero or below shows "---"; otherwise it uses one decimal in the current culture,
    /// so 72.46 shows as 72.5.
    /// </summary>
    public string Attempt2Text    => Attempt2 > 0 ? $"{Attempt2:F1}" : "---";
    public string PassedLabel     => Passed ? "GEÇTİ" : "GEÇEMEDİ";
    public string WeighinTimeLabel => WeighinTime.ToString("HH:mm");
}
