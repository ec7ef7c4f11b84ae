/*
 * Builds an Application Insights client from the given instrumentation key and stamps its context
 * with the entry assembly's version, a new session GUID, the OS version, the machine name and a
 * fixed "Desktop" device type. It then registers a single ZALRERIOTelemetry instance wrapping that
 * client as a singleton.
 */
using System;
using System.Reflection;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;

namespace ZALRERIO.Telemetry.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTelemetry(this IServiceCollection services, string instrumentationKey)
    {
        var config = TelemetryConfiguration.CreateDefault();
        config.InstrumentationKey = instrumentationKey;

        var client = new TelemetryClient(config);
        client.Context.Component.Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
        // Each call to AddTelemetry creates a new session id, so every registration reports under
        // its own session.
        client.Context.Session.Id = Guid.NewGuid().ToString();
        client.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
        client.Context.Device.Id = Environment.MachineName;
        client.Context.Device.Type = "Desktop";

        services.AddSingleton(new ZALRERIOTelemetry(client)); 

        return services;
    }
}
