/*
 * Locates and loads assemblies from an ordered list of probing directories kept in the current
 * AppDomain's data store, so every copy of this class loaded in the process shares one list. The
 * static constructor builds the default list once, stores it, and appends a common-libraries
 * folder to the process PATH. Activate subscribes the resolve handler at most once per domain. The
 * handler, GetAssembly and GetAssemblyPath walk the list in order and return the first match,
 * while AddProbingPath appends to the same list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Welletec;

static class AssemblyResolver
{
    /// <summary>
    /// Keys into AppDomain data; they let separately loaded copies of this class see each other's
    /// state.
    /// </summary>
    private const string ACTIVATION_DATA_NAME = "WelletecAssemblyResolverActivated";
    private const string PROBINGPATHS_DATA_NAME = "WelletecAssemblyResolverPaths";
    private const string SYSTEM_PATH = "PATH";
    private static bool _IsActive = false;

    static AssemblyResolver()
    {
        // Another copy already stored a list, so both the list and PATH are left untouched.
        if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) != null) return;       

        List<string> paths = GetDefaultPaths();
        AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);

        // Substring match, so an entry such as ".../Commons/net8.0" qualifies; the first matching
        // entry in list order wins.
        string? commonPath = paths.Find(item => item.Contains($"{Path.DirectorySeparatorChar}common") 
            || item.Contains($"{Path.DirectorySeparatorChar}Common"));

        string systemPath = Environment.GetEnvironmentVariable(SYSTEM_PATH) ?? string.Empty;
        // The check is a plain text search of PATH; the change is made only for this process.
        if (!string.IsNullOrEmpty(commonPath) && !systemPath.Contains(commonPath))
            Environment.SetEnvironmentVariable(SYSTEM_PATH, systemPath + ";" + commonPath, EnvironmentVariableTarget.Process);
    }

    public static void Activate()
    {
        if (_IsActive) return;

        // Another copy already subscribed the handler, so this one only marks itself active to
        // avoid a second subscription.
        if (AppDomain.CurrentDomain.GetData(ACTIVATION_DATA_NAME) != null)
        {
            _IsActive = true;
            return;
        }
       
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        AppDomain.CurrentDomain.SetData(ACTIVATION_DATA_NAME, true);

        _IsActive = true;       
    }
   
    public static void AddProbingPath(string path)
    {
        // The list is stored by reference, so adding to it changes what every reader sees without
        // calling SetData again.
        var paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
        if (paths == null)
        {
            paths = GetDefaultPaths();
            AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);
        }

        // The list is created even when the path is empty. The duplicate test compares exact,
        // case-sensitive strings.
        if (string.IsNullOrEmpty(path)) return;
        if (paths.Contains(path)) return;

        paths.Add(path);
    }

    /// <summary>
    /// Expects a file name with its extension. A list built here as a fallback is not stored.
    /// </summary>
    public static Assembly? GetAssembly(string assemblyFileName)
    {
        if (string.IsNullOrEmpty(assemblyFileName)) return null;

        var paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
        if (paths == null) paths = GetDefaultPaths();

        foreach (var path in paths)
        {
            var assembly = TryLoadAssembly(Path.Combine(path, assemblyFileName));
            if (assembly != null) return assembly;
        }

        return null;
    }

    /// <summary>
    /// Checks only that the file exists and never loads it.
    /// </summary>
    public static string? GetAssemblyPath(string assemblyFileName)
    {
        if (string.IsNullOrEmpty(assemblyFileName)) return null;

        var paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
        if (paths == null) paths = GetDefaultPaths();

        foreach (var path in paths)
        {
            var filePath = Path.Combine(path, assemblyFileName);
            if (File.Exists(filePath)) return filePath;
        }

        return null;
    }

    private static List<string> GetDefaultPaths()
    {
        List<string> paths = new();

        // Location can be empty, for example for assemblies loaded from memory, and then this
        // folder is skipped.
        var currentAssemblyLocation = Assembly.GetExecutingAssembly().Location;
        if (!string.IsNullOrEmpty(currentAssemblyLocation)) paths.Add(Path.GetDirectoryName(currentAssemblyLocation)!);
       
        // The machine-level value is preferred; the process-level value is read only if that is
        // empty.
        var welletecInstallPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH", EnvironmentVariableTarget.Machine);
        if (string.IsNullOrEmpty(welletecInstallPath)) welletecInstallPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH");

        if (string.IsNullOrEmpty(welletecInstallPath))
        {
            // Since BaseDirectory ends with a separator, the first parent is the base directory
            // itself. With base "C:\app\bin\", the loop checks "C:\app\bin\Commons", then
            // "C:\app\Commons", then "C:\Commons", and stops at the first that exists.
            for (var assemblyDir = Directory.GetParent(AppContext.BaseDirectory); assemblyDir != null; assemblyDir = Directory.GetParent(assemblyDir.FullName))
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    var commonsDir = Path.Combine(assemblyDir.FullName, "Commons");
                    if (Directory.Exists(commonsDir))
                    {
                        welletecInstallPath = assemblyDir.FullName;
                        break;
                    }
                }
                else
                {
                    var commonsDir = Path.Combine(assemblyDir.FullName, "commons");
                    if (Directory.Exists(commonsDir))
                    {
                        welletecInstallPath = assemblyDir.FullName;
                        break;
                    }
                }
            }
        }

        // With no install root, only the executing assembly's folder is probed.
        if (string.IsNullOrEmpty(welletecInstallPath)) return paths;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0"));
            // The two culture subfolders, such as "de-DE" then "de", hold satellite resource
            // assemblies.
            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            if (Environment.Is64BitProcess)
                paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "x64"));
            else
                paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "x86"));
            // The native runtime folder is added only when a runtimes directory exists.
            if (Directory.Exists(Path.Combine(welletecInstallPath, "Commons", "net8.0", "runtimes")))
            {
                if (Environment.Is64BitProcess)
                    paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "runtimes", "win-x64", "native"));
                else
                    paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "runtimes", "win-x86", "native"));
            }

            // The backslashes in this literal are path separators only on Windows, which is the
            // only branch that uses them.
            paths.Add(Path.Combine(welletecInstallPath, "Polynom\\Bin\\Client\\net8.0"));
            paths.Add(Path.Combine(welletecInstallPath, "Polynom\\Bin\\Client\\net8.0", CultureInfo.CurrentUICulture.Name));
            paths.Add(Path.Combine(welletecInstallPath, "Polynom\\Bin\\Client\\net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            paths.Add(Path.Combine(welletecInstallPath, "Vertical"));
        }
        else
        {
            // Both casings are listed because file systems outside Windows are usually
            // case-sensitive.
            paths.Add(Path.Combine(welletecInstallPath, "commons", "net8.0"));
            paths.Add(Path.Combine(welletecInstallPath, "commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            paths.Add(Path.Combine(welletecInstallPath, "commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            if (Environment.Is64BitProcess)
                paths.Add(Path.Combine(welletecInstallPath, "commons", "net8.0", "x64"));
            else
                paths.Add(Path.Combine(welletecInstallPath, "commons", "net8.0", "x86"));

            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0"));
            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.Name));
            paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
            if (Environment.Is64BitProcess)
                paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "x64"));
            else
                paths.Add(Path.Combine(welletecInstallPath, "Commons", "net8.0", "x86"));
        }

        return paths;
    }

    private static Assembly? OnAssemblyResolve(object? sender, ResolveEventArgs args)
    {
        var paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
        if (paths == null) paths = GetDefaultPaths();

        var assemblyName = new AssemblyName(args.Name);
        string fileName = assemblyName.Name + ".dll";

        foreach (var path in paths)
        {
            var assembly = TryLoadAssembly(Path.Combine(path, fileName));
            if (assembly != null) return assembly;
        }

        // Returning null lets the runtime continue with any other handlers or report the load
        // failure.
        return null;
    }

    /// <summary>
    /// Every exception is swallowed so a bad file in one directory does not stop the search of the
    /// next.
    /// </summary>
    private static Assembly? TryLoadAssembly(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;

        try
        {
            if (!File.Exists(path)) return null;

            return Assembly.LoadFrom(path);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
