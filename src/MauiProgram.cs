/*
 * Creates the MAUI app with App as its root and registers the shared services (logging, packet
 * send and receive, APFP and common utilities) with DependencyService before building, so pages
 * can resolve them.
 */
using MagicalFinder.Shared;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace MagicalFinder;
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        DependencyService.Register<IAPFPUtility, APFPUtility>();
        DependencyService.Register<ILoggingService, LoggingService>();
        DependencyService.Register<IReceivePacket, ReceivePacket>();
        DependencyService.Register<ICommonUtility, CommonUtility>();
        DependencyService.Register<ISendPacket, SendPacket>();

        return builder.Build();
    }
}
