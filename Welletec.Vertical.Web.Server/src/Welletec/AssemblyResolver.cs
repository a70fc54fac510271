/*
 * Resolves assemblies from a list of probing folders kept in AppDomain data rather than in a
 * static field, so any code reading the same named slot in the process shares one list. The static
 * constructor seeds that list with default folders and appends a common folder to the process
 * PATH. Activate then hooks AssemblyResolve once per domain, and AddProbingPath extends the list.
 * The resolve handler, GetAssembly and GetAssemblyPath all walk the list in insertion order and
 * stop at the first folder that holds the file, so earlier folders win over later ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Welletec
{
	/// <summary>
	/// Загрузка сборок из каталога бинарников
	/// </summary>
	internal static class AssemblyResolver
	{
		/// <summary>
		/// Marker written to AppDomain data once the AssemblyResolve handler is attached, so a
		/// later Activate that checks the same key does not attach it again.
		/// </summary>
		private const string ACTIVATION_DATA_NAME = "WelletecAssemblyResolverActivated";
		/// <summary>
		/// Slot holding the shared List&lt;string&gt; of probing folders; readers cast with "as",
		/// so a value of another type stored there counts as absent.
		/// </summary>
		private const string PROBINGPATHS_DATA_NAME = "WelletecAssemblyResolverPaths";
		private const string SYSTEM_PATH = "PATH";

		// static
		/// <summary>
		/// статический конструктор
		/// </summary>
		static AssemblyResolver()
		{
			// Runs before the first use of any static member; if a list is already stored under
			// the key, it is kept as is and neither the defaults nor the PATH change are applied
			// again.
			if (AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) != null)
				return;

			List<string> paths = GetDefaultPaths();
			AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);

			// Find returns null when no folder matches. The test is a case-sensitive search for
			// the separator followed by "common" or "Common", so a folder such as
			// /opt/app/commons/net8.0 matches because it contains "/common".
			string commonFolder = paths.Find(item => item.Contains(Path.DirectorySeparatorChar + "common") || item.Contains(Path.DirectorySeparatorChar + "Common"));
			
			string environmentPath = Environment.GetEnvironmentVariable(SYSTEM_PATH) ?? string.Empty;
			// The folder is appended to PATH for this process only, and only when that exact
			// string is not already part of PATH.
			if (!string.IsNullOrEmpty(commonFolder) && !environmentPath.Contains(commonFolder))
				Environment.SetEnvironmentVariable(SYSTEM_PATH, environmentPath + ";" + commonFolder, EnvironmentVariableTarget.Process);
		}

		// public
		/// <summary>
		/// Активация resolver'а
		/// <para>для работы resolver'а необходимо вызвать: <see cref="Activate"/></para>
		/// </summary>
		public static void Activate()
		{
			// The local flag short-circuits repeat calls. If the domain marker is already set,
			// this class only records itself as active and does not subscribe a second handler.
			if (_IsActive)
				return;

			if (AppDomain.CurrentDomain.GetData(ACTIVATION_DATA_NAME) != null)
			{
				_IsActive = true;
				return;
			}

			// The handler is subscribed before the marker is written and is never removed for the
			// life of the domain.
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			AppDomain.CurrentDomain.SetData(ACTIVATION_DATA_NAME, true);

			_IsActive = true;
		}
		/// <summary>
		/// Добавление пути для поиска бинарников
		/// </summary>
		public static void AddProbingPath(string path)
		{
			// If no list is stored yet, the default list is built and stored, even when the path
			// passed in then turns out to be empty.
			List<string> paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
			if (paths == null)
			{
				paths = GetDefaultPaths();
				AppDomain.CurrentDomain.SetData(PROBINGPATHS_DATA_NAME, paths);
			}
			// Null or empty paths and exact duplicates (case-sensitive string comparison) are
			// ignored. New folders go to the end of the list, so they are probed after all the
			// defaults.
			if (string.IsNullOrEmpty(path))
				return;

			if (paths.Contains(path))
				return;

			paths.Add(path);
		}

		/// <summary>
		/// Поиск сборок
		/// </summary>
		public static Assembly GetAssembly(string assemblyFileName)
		{
			// Expects a file name that includes its extension, such as "Foo.dll". Returns null on
			// empty input or when no folder yields a loadable file.
			if (string.IsNullOrEmpty(assemblyFileName))
				return null;

			// When no list is stored, the defaults are built for this call only and are not saved
			// to the domain.
			List<string> paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
			if (paths == null)
				paths = GetDefaultPaths();

			foreach (string folder in paths)
			{
				Assembly foundAssembly = TryLoadAssembly(Path.Combine(folder, assemblyFileName));
				if (foundAssembly != null)
					return foundAssembly;
			}

			return null;
		}
		/// <summary>
		/// Поиск пути к файлу сборки
		/// </summary>
		public static string GetAssemblyPath(string assemblyFileName)
		{
			// Walks the folders in the same way as GetAssembly, but only checks that the file
			// exists and does not load it.
			if (string.IsNullOrEmpty(assemblyFileName))
				return null;

			List<string> paths = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
			if (paths == null)
				paths = GetDefaultPaths();

			foreach (string folder in paths)
			{
				string filePath = Path.Combine(folder, assemblyFileName);
				if (File.Exists(filePath))
					return filePath;
			}

			return null;
		}

		// private
		/// <summary>
		/// Поиск директорий бинарников по умолчанию для включения в результат 
		/// </summary>
		private static List<string> GetDefaultPaths()
		{
			// The order of the list is the probe order: this assembly's own folder comes first,
			// then the folders under the install root.
			List<string> paths = new List<string>();

			string executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
			if (!string.IsNullOrEmpty(executingAssemblyLocation))
				paths.Add(Path.GetDirectoryName(executingAssemblyLocation));

			// The machine-level variable takes precedence over the process-level variable of the
			// same name.
			string installPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH", EnvironmentVariableTarget.Machine);
			if (string.IsNullOrEmpty(installPath))
				installPath = Environment.GetEnvironmentVariable("WELLETEC_INSTALL_PATH");

			if (string.IsNullOrEmpty(installPath))
			{
				// Without the variable, the search starts at the parent of the application base
				// directory and climbs toward the root. The first directory that contains
				// "Commons" on Windows, or "commons" elsewhere, becomes the install root.
				DirectoryInfo directory = Directory.GetParent(AppContext.BaseDirectory);

				while (directory != null)
				{
					string netCoreCommonEntryPoint = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
						? Path.Combine(directory.FullName, "Commons")
						: Path.Combine(directory.FullName, "commons");

					if (Directory.Exists(netCoreCommonEntryPoint))
					{
						installPath = directory.FullName;
						break;
					}

					directory = Directory.GetParent(directory.FullName);
				}

				// If no such directory is found before the root, only the executing assembly's
				// folder is returned.
				if (string.IsNullOrEmpty(installPath))
					return paths;
			}

			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				// common
				paths.Add(Path.Combine(installPath, "Commons", "net8.0"));
				// With a UI culture of en-US, this line and the next add Commons\net8.0\en-US and
				// then Commons\net8.0\en.
				paths.Add(Path.Combine(installPath, "Commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.Name));
				paths.Add(Path.Combine(installPath, "Commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				// Only the folder that matches the process bitness is added: x64 for a 64-bit
				// process and x86 otherwise.
				if (Environment.Is64BitProcess)
					paths.Add(Path.Combine(installPath, "Commons", "net8.0", "x64"));
				else
					paths.Add(Path.Combine(installPath, "Commons", "net8.0", "x86"));
				// The native runtimes folder is added only when a runtimes directory exists, and
				// it is also picked by bitness.
				if (Directory.Exists(Path.Combine(installPath, "Commons", "net8.0", "runtimes")))
				{
					if (Environment.Is64BitProcess)
						paths.Add(Path.Combine(installPath, "Commons", "net8.0", "runtimes", "win-x64", "native"));
					else
						paths.Add(Path.Combine(installPath, "Commons", "net8.0", "runtimes", "win-x86", "native"));
				}

				//polynom
				paths.Add(Path.Combine(installPath, "Polynom\\Bin\\Client\\net8.0"));
				// The Polynom client folder and its culture subfolders are probed after the common
				// ones. The backslashes embedded in the segment are Windows separators, and these
				// entries are built only on Windows.
				paths.Add(Path.Combine(installPath, "Polynom\\Bin\\Client\\net8.0", System.Globalization.CultureInfo.CurrentUICulture.Name));
				paths.Add(Path.Combine(installPath, "Polynom\\Bin\\Client\\net8.0", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));

				//other
				paths.Add(Path.Combine(installPath, "Vertical"));
			}
			else
			{
				// common
				paths.Add(Path.Combine(installPath, "commons", "net8.0"));
				// Outside Windows, only common folders are listed, with no runtimes, Polynom or
				// Vertical entries. Both "commons" and "Commons" spellings are added because they
				// are different folders on a case-sensitive file system.
				paths.Add(Path.Combine(installPath, "commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.Name));
				paths.Add(Path.Combine(installPath, "commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				if (Environment.Is64BitProcess)
					paths.Add(Path.Combine(installPath, "commons", "net8.0", "x64"));
				else
					paths.Add(Path.Combine(installPath, "commons", "net8.0", "x86"));

				paths.Add(Path.Combine(installPath, "Commons", "net8.0"));
				paths.Add(Path.Combine(installPath, "Commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.Name));
				paths.Add(Path.Combine(installPath, "Commons", "net8.0", System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));
				if (Environment.Is64BitProcess)
					paths.Add(Path.Combine(installPath, "Commons", "net8.0", "x64"));
				else
					paths.Add(Path.Combine(installPath, "Commons", "net8.0", "x86"));
			}

			return paths;
		}
		/// <summary>
		/// Разрешение сборки разрешить
		/// </summary>
		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			// The runtime calls this when normal binding fails. If no list is stored, the defaults
			// are used for this call only.
			List<string> folders = AppDomain.CurrentDomain.GetData(PROBINGPATHS_DATA_NAME) as List<string>;
			if (folders == null)
				folders = GetDefaultPaths();

			AssemblyName aname = new AssemblyName(args.Name);
			string assemblyFileName = aname.Name + ".dll";

			foreach (string folder in folders)
			{
				Assembly foundAssembly = TryLoadAssembly(Path.Combine(folder, assemblyFileName));
				if (foundAssembly != null)
					return foundAssembly;
			}
			// Returning null lets the runtime report its usual load failure.
			return null;
		}
		private static Assembly TryLoadAssembly(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;

			try
			{
				// Any failure, such as an unreadable file or one that is not a valid assembly,
				// yields null, and the caller moves on to the next folder.
				if (!File.Exists(path))
					return null;

				return Assembly.LoadFrom(path);
			}
			catch (Exception)
			{
				return null;
			}
		}

		// data
		private static bool _IsActive;
	}
}
