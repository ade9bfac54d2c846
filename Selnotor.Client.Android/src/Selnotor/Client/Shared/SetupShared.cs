/*
 * Wires shared client startup into the MvvmCross container and NLog. InitializeFirstChance
 * registers every creatable type whose name ends in "Service" as a lazy singleton under its
 * interfaces. InitializeLastChance resolves IAppSettingsService from that container and loads the
 * "AppSettings" settings, so a matching registration must already exist. SetupNLogCache adds a
 * logging target, on a background task, that passes every formatted log line to a static Log
 * method on App.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.IoC;
using NLog;
using Selnotor.BusinessLayer;
using Selnotor.DataModels.Services;
using Logger = NLog.Logger;

namespace Selnotor.Client.Shared
{
    public sealed class SetupShared
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void InitializeFirstChance(IEnumerable<Type> creatableTypes)
        {
            Logger.Info("Registering Services on DIC.");

            // AsInterfaces pairs each matching type with its interfaces, so
            // SecureAccountStorageService is registered as ISecureAccountStorageService. ToList
            // makes the logged count equal the number of entries registered.
            var services = creatableTypes.EndingWith("Service")
                .AsInterfaces()
                .ToList();

            // Each instance is created the first time it is resolved and then shared, so a
            // service's constructor work does not happen at registration.
            services.RegisterAsLazySingleton();

            Logger.Info("Registered {0} services on DIC.", services.Count);
        }

        public void InitializeLastChance()
        {
            // The load runs on the thread pool while the caller blocks below for at most 20
            // seconds. A slower load keeps running after this method returns, and its log line
            // appears later.
            var task = Task.Run(async () =>
            {
                var appSettingsService = Mvx.IoCProvider.Resolve<IAppSettingsService>();
                await appSettingsService.LoadSettings("AppSettings");
            });

            // The continuation runs whether the load completed or faulted and logs which. The
            // result of Wait is not checked.
            task.ContinueWith(task1 =>
            {
                // task1.Exception is the AggregateException wrapping whatever the settings load
                // threw.
                if (task1.IsFaulted) Logger.Error(task1.Exception, "Settings could not be loaded");
                else Logger.Info("Settings loaded");
            }).Wait(TimeSpan.FromSeconds(20));
        }

        public static void SetupNLogCache()
        {
            // The caller does not wait for this task. When NLog has no configuration, no target is
            // added.
            Task.Run(() =>
            {
                if (LogManager.Configuration != null)
                    try
                    {
                        // The target calls the static method Log on App, passing the rendered
                        // layout as its single "message" argument.
                        var target = new NLog.Targets.MethodCallTarget("methodlog");
                        target.ClassName = typeof(App).AssemblyQualifiedName;
                        target.MethodName = "Log";
                        // Each line holds the timestamp, logger name, upper-case level and
                        // message, then the full exception text on the next line.
                        target.Parameters.Add(new NLog.Targets.MethodCallParameter("message",
                            NLog.Layouts.Layout.FromString(
                                "${longdate}|${logger}|${level:uppercase=true}|${message}\n${exception:format=tostring}")));

                        var logConfiguration = LogManager.Configuration;
                        logConfiguration.AddTarget(target);
                        // Every level from every logger goes to the target.
                        // ReconfigExistingLoggers also applies it to loggers already created, such
                        // as this class's static Logger.
                        logConfiguration.AddRuleForAllLevels(target);
                        LogManager.ReconfigExistingLoggers();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Couldn't setup NLog log cache for crash reporting.");
                    }
            });
        }
    }
}
