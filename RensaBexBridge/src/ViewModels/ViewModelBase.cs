/*
 * Empty base for view models; ObservableObject supplies property-change notification that bindings
 * rely on.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RensaBex.Bridge.ViewModels;

public class ViewModelBase : ObservableObject
{
}
