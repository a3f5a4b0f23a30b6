using System.Text;
using Avalonia;

namespace RensaBex.Bridge;

sealed class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // CsvLoader BOM'suz CSV'yi windows-1254 okur; bu kod sayfası .NET'te sağlayıcı kaydıyla gelir.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
