/*
 * Configures NLog for the whole process and writes start and exit banners. InitializeLogger builds
 * a rolling file target and a trace target, wraps both in async wrappers, and installs them as the
 * global configuration. It then logs version, operating system, network and culture details, most
 * of them read once into static fields. FinalizeLogger writes the exit banner and shuts NLog down,
 * which flushes the async queues.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace RoleSettingApp.Models.Middlewares
{
    internal static class LoggerManager
    {
        private static readonly string OsVersion = Environment.OSVersion.VersionString;
        /// <summary>
        /// Read from the registry when the class is first used; GetRegistryValue supplies an empty
        /// string when the value name is missing.
        /// </summary>
        private static readonly string OsProductName = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
        private static readonly string OsRelease = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId");
        private static readonly string OsBuild = GetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
        private static readonly string OsBit = Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit";
        private static readonly string ProcessBit = Environment.Is64BitProcess ? "64 bit" : "32 bit";
        private static readonly string AppAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        private static readonly string CurrentCulture = CultureInfo.CurrentCulture.Name;

        /// <summary>
        /// Resolved anew on every read by a DNS lookup of the local host name, listing each address
        /// followed by a single space.
        /// </summary>
        private static string IpAddresses =>
            Dns.GetHostAddresses(Dns.GetHostName())
                .Aggregate(string.Empty, (addresses, ip) => addresses + $"{ip} ");

        internal static void InitializeLogger()
        {
            var config = new LoggingConfiguration();

            // Logs are kept under the current user's local application data folder, so each
            // Windows user has a separate log.
            var logPath = Path.Combine
            (
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Selnevel",
                "MultiCameraOrchestrationControlPanel",
                "Log"
            );

            // Each line holds the timestamp, the level cut to three letters (INFO becomes INF,
            // DEBUG becomes DEB), the thread id, the calling method, the message and any
            // exception. Once the file exceeds 10,485,760 bytes it moves to a numbered archive
            // named by the {#} pattern, and at most 9 archives are kept.
            var fileTarget = new FileTarget
            {
                FileName = Path.Combine
                (
                    logPath, "MultiCameraOrchestrationControlPanel.log"
                ),
                Header = string.Empty,
                Footer = string.Empty,
                Layout = "${longdate} | ${level:uppercase=true:truncate=3} | [${threadid}] | ${callsite:className=false:methodName=true}() | ${message} ${exception:format=tostring}",
                MaxArchiveFiles = 9,
                ArchiveAboveSize = 10_485_760,
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                ArchiveFileName = Path.Combine
                (
                    logPath, "MultiCameraOrchestrationControlPanel_{#}.log"
                )
            };

            var traceTarget = new TraceTarget();
            var wrappedFileTarget = new AsyncTargetWrapper(fileTarget);
            var wrappedTraceTarget = new AsyncTargetWrapper(traceTarget);

            // The file receives Info and above, while the trace target also receives Debug, so the
            // keyboard middleware's Debug messages reach only the trace output.
            config.AddRule(LogLevel.Info, LogLevel.Fatal, wrappedFileTarget);
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, wrappedTraceTarget);

            // Replaces any earlier configuration; AutoShutdown flushes the async wrappers when the
            // process exits, even if FinalizeLogger is never called.
            LogManager.Configuration = config;
            LogManager.AutoShutdown = true;

            LogManager.GetCurrentClassLogger().Info($"{new string('=', 60)}");
            LogManager.GetCurrentClassLogger().Info("======== MultiCameraOrchestrationControlPanel START ========");
            LogManager.GetCurrentClassLogger().Info($"{new string('=', 60)}");
            LogManager.GetCurrentClassLogger().Info($"---- Ver. {AppAssemblyVersion} / {ProcessBit}");
            LogManager.GetCurrentClassLogger().Info($"---- {OsVersion}");
            LogManager.GetCurrentClassLogger().Info($"---- {OsProductName} / {OsRelease}.{OsBuild} / {OsBit}");
            LogManager.GetCurrentClassLogger().Info($"---- {IpAddresses}");
            LogManager.GetCurrentClassLogger().Info($"---- CurrentCulture: {CurrentCulture}");
            LogManager.GetCurrentClassLogger().Info($"---- Framework: {RuntimeInformation.FrameworkDescription}");
        }

        internal static void FinalizeLogger()
        {
            LogManager.GetCurrentClassLogger().Info($"{new string('=', 60)}");
            LogManager.GetCurrentClassLogger().Info("======== MultiCameraOrchestrationControlPanel EXIT =========");
            LogManager.GetCurrentClassLogger().Info($"{new string('=', 60)}");
            // Shutdown flushes pending asynchronous writes, so the exit banner reaches the file.
            LogManager.Shutdown();
        }

        private static string GetRegistryValue(string keyname, string valuename)
        {
            // Registry.GetValue returns the given default, an empty string, when the value name is
            // missing under an existing key.
            return Registry.GetValue(keyname, valuename, string.Empty).ToString();
        }
    }
}
