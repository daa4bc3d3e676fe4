/*
 * Builds the dependency-injection registrations for the add-in and returns the collection unbuilt,
 * so the caller must still build a provider before anything can be resolved. The add-in instance
 * and the default settings object go in as ready-made singletons, repositories and services as
 * shared singletons, and view models as transients.
 */
using System.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ZallaTo.OfsOutlookAddin.Application.Properties;
using ZallaTo.OfsOutlookAddin.Application.Services;
using ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels;
using ZallaTo.OfsOutlookAddin.Application.WPF.Views;
using ZallaTo.OfsOutlookAddin.Domain.Services;
using ZallaTo.OfsOutlookAddin.Infrastructure.Repositories;

namespace ZallaTo.OfsOutlookAddin.Application
{
    static class DIConfig
    {
        public static IServiceCollection Initialize(ThisAddIn thisAddIn)
        {
            var serviceCollection = new ServiceCollection();

            // Generic inference registers the instance under its concrete ThisAddIn type, so
            // consumers must ask for ThisAddIn itself.
            serviceCollection.AddSingleton        (thisAddIn);
            serviceCollection.AddSingleton<ApplicationSettingsBase>(Settings.Default);

            serviceCollection.AddSingleton<IApplicationConfigurationRepository, ApplicationConfigurationRepository>();
            serviceCollection.AddSingleton<IUserConfigurationRepository       , PerUserRoamingAndLocalUserConfigurationRepository>();

            serviceCollection.AddSingleton<IAPIService              , APIService>();
            serviceCollection.AddSingleton<IURLOpener               , URLOpener>();
            serviceCollection.AddSingleton<IOutlookService          , OutlookService>();
            serviceCollection.AddSingleton<IDialogOpener            , DialogOpener>();

            // Transient registration gives each resolve a fresh view model, while the singletons
            // it depends on stay shared within one provider.
            serviceCollection.AddTransient<SubWindowViewModel    >();
            serviceCollection.AddTransient<SendViewModel         >();
            serviceCollection.AddTransient<ConfigurationViewModel>();
            serviceCollection.AddTransient<TermsViewModel        >();
            serviceCollection.AddTransient<DebugConfigViewModel  >();

            return serviceCollection;
        }
    }
}
