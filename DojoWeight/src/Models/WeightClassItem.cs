/*
 * A selectable weight class whose IsSelected raises change notifications; Label combines the name
 * with its competitor count.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DojoWeight.Models;

public partial class WeightClassItem : ObservableObject
{
    public string Name { get; set; } = "";
    public int    Count { get; set; }
    public string Label => $"{Name}  ({Count} sporcu)";

    [ObservableProperty] private bool _isSelected = true;
}
