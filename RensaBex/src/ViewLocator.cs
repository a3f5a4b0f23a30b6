/*
 * Maps view models to views by naming convention. Match accepts only ViewModelBase instances, and
 * Build replaces "ViewModel" with "View" in the full type name, then creates that type through
 * reflection. If no such type exists, it returns a "Not Found" text block.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using RensaBex.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RensaBex;

[RequiresUnreferencedCode(
    "Default implementation of ViewLocator involves reflection which may be trimmed away.",
    Url = "https://docs.avaloniaui.net/docs/concepts/view-locator")]
public class ViewLocator : IDataTemplate
{
    public Control Build(object? param)
    {
        if (param is null)
            return null!;

        // Every occurrence is replaced, namespace included. Example:
        // RensaBex.ViewModels.LicenseViewModel becomes RensaBex.Views.LicenseView.
        var fullName = param.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        // Without an assembly name, Type.GetType searches only the calling assembly and the core
        // library, so views must live in this assembly.
        var type = Type.GetType(fullName);

        if (type != null)
        {
            return (Control)Activator.CreateInstance(type)!;
        }

        return new TextBlock { Text = "Not Found: " + fullName };
    }

    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }
}
