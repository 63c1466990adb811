/*
 * Resolves registered services from the running MAUI application's dependency-injection container,
 * read from MauiApplication.Current on every call.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ShifterApp.Helpers
{
    public static class ServiceHelper
    {
        public static TService GetService<TService>() => Current.GetService<TService>();

        public static IServiceProvider Current => global::Microsoft.Maui.MauiApplication.Current.Services;
    }
}
