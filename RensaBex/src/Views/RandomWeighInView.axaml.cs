using Avalonia.Controls;

namespace RensaBex.Views;

/// <summary>The random weigh-in page; all its work is in RandomWeighInViewModel.</summary>
public partial class RandomWeighInView : UserControl
{
    public RandomWeighInView()
    {
        InitializeComponent();
    }
}
