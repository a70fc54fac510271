/*
 * Loads a compiled scripts assembly from raw bytes and runs its public static methods as model
 * scripts. The constructor picks which Assembly object to use and works out the namespace that
 * holds the script classes. Invoke then maps a script's owner to a class name in that namespace,
 * finds the method named after the script and awaits the Task it returns. Validate checks the
 * assembly's Welletec references against what the current domain can load. Both fields are set
 * once in the constructor and only read after that.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Welletec.Extensions;

namespace Welletec.Vertical.Core.Scripting
{
	public class CsScriptEngine : ITechScriptEngine
	{
		private readonly Assembly _Assembly;
		private readonly string _Namespace;

		/// <summary>
		/// An empty array is rejected before the try block, so it surfaces as ArgumentException;
		/// any failure inside the try is logged and rethrown as InvalidOperationException wrapping
		/// the cause.
		/// </summary>
		public CsScriptEngine(byte[] assembly)
		{
			if (assembly.Length == 0)
			{
				throw new ArgumentException(Resources.AssemblyValueIsntSet);
			}

			try
			{
				if (!Directory.Exists(VerticalEnvironment.TemporaryPath))
				{
					Directory.CreateDirectory(VerticalEnvironment.TemporaryPath);
				}

				// The bytes go to a uniquely named temporary file so AssemblyName.GetAssemblyName
				// can read the full name without loading the assembly; the file is deleted right
				// after.
				var tmpDllPath = Path.Combine(VerticalEnvironment.TemporaryPath, Guid.NewGuid().ToString() + "_Scripts.dll");
				using (var output = new FileStream(tmpDllPath, FileMode.Create, FileAccess.Write))
				{
					output.Write(assembly, 0, assembly.Length);
					output.Close();
				}

				var assemblyName = AssemblyName.GetAssemblyName(tmpDllPath).FullName;
				File.Delete(tmpDllPath);
				// Reusing an already loaded assembly with the same full name keeps one copy in the
				// domain when the same build is passed in again.
				var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == assemblyName);
				if (loadedAssembly == null)
				{
					_Assembly = Assembly.Load(assembly);
				}
				else
				{
					_Assembly = loadedAssembly;
				}

				var name = _Assembly.GetName().Name;
				if (String.IsNullOrEmpty(name))
				{
					throw new InvalidOperationException(Resources.FailedToDetermineAssemblyName);
				}

				// The suffix is everything after the first underscore of the simple name, e.g.
				// "Scripts_ab12" gives "ab12" and namespace Welletec.Vertical.Scripts_ab12; with
				// no underscore IndexOf gives -1, so the whole name is used.
				var uid = name.Substring(name.IndexOf('_') + 1);
				_Namespace = "Welletec.Vertical.Scripts_" + uid;
			}
			catch (Exception ex)
			{
				Logger.Current.Error("Не удалось загрузить сборку со скриптами.", ex.GetMessage());
				throw new InvalidOperationException(Resources.FailedToLoadAssembly, ex);
			}
		}

		public async Task<object> Invoke(ITechScriptFunction script, params object[] args)
		{
			if (script == null)
			{
				throw new ArgumentNullException(nameof(script));
			}

			return await Task.Run(async () =>
			{
				var className = String.Empty;

				// The first matching owner check wins; attribute scripts share their object type's
				// class, and an owner matching none leaves the class name empty.
				if (script.Owner is ITechModel)
				{
					className = "Globals";
				}
                else if (script.Owner is ITechObjectType objectType)
                {
                    className = $"type_{objectType.Id}";
                }
                else if (script.Owner is ITechObjectTypeAttribute attribute)
                {
                    className = $"type_{attribute.ObjectType.Id}";
                }
                else if (script.Owner is ITechObjectsTypesLinkAttribute objectsLink)
                {
                    // Example: a link between object types 3 and 5 with link type 7 gives
                    // objectsLink_3_5_7.
                    className = $"objectsLink_{objectsLink.ObjectsTypesLink.ObjectType1.Id}_{objectsLink.ObjectsTypesLink.ObjectType2.Id}_{objectsLink.ObjectsTypesLink.LinkType.Id}";
                }
                else if (script.Owner is ITechNumerator numerator)
                {
                    className = $"numerator_{numerator.Id}";
                }

                var classFullName = _Namespace + "." + className;
				var type = _Assembly.GetType(classFullName);
				if (type == null)
				{
					var errMsg = String.Format(Resources.Class_NotFoundInScriptsLibrary, className);
					Logger.Current.Debug($"Скрипт {className}.{script.Name} не выполнен.", errMsg);

					throw new ScriptExecutionException(errMsg);
				}

				var methodInfo = type.GetMethod(script.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod);
				if (methodInfo == null)
				{
					var errMsg = String.Format(Resources.Method_NotFoundInScriptsLibrary, className + "." + script.Name);
					Logger.Current.Debug($"Скрипт {className}.{script.Name} не выполнен.", errMsg);
					throw new ScriptExecutionException(String.Format(Resources.Method_NotFoundInScriptsLibrary, className + "." + script.Name));
				}

				try
				{
					// With no return type the result is cast to Task, awaited and null returned;
					// otherwise dynamic await unwraps the returned awaitable, so a Task<T> yields
					// its value.
					if (String.IsNullOrEmpty(script.ReturnType))
					{
						await (Task)methodInfo.Invoke(null, args);
						return null;
					}

					dynamic returnValue = methodInfo.Invoke(null, args);
					return await returnValue;
				}
				catch (TargetInvocationException ex)
				{
					if (ex.InnerException != null)
					{
						Logger.Current.Debug($"Скрипт {className}.{script.Name} не выполнен.", ex.InnerException.Message);
						throw new ScriptExecutionException(String.Format(Resources.FailedToInvokeMethod_FromScriptsLibrary, className + "." + script.Name), ex.InnerException);
					}

					Logger.Current.Debug($"Скрипт {className}.{script.Name} не выполнен.", ex.Message);
					throw new ScriptExecutionException(String.Format(Resources.FailedToInvokeMethod_FromScriptsLibrary, className + "." + script.Name), ex);
				}
				catch (Exception ex)
				{
					Logger.Current.Debug($"Скрипт {className}.{script.Name} не выполнен.", ex.Message);
					throw new ScriptExecutionException(String.Format(Resources.FailedToInvokeMethod_FromScriptsLibrary, className + "." + script.Name), ex);
				}
			});
		}

		/// <summary>
		/// Returns false if a referenced Welletec assembly cannot be loaded or the loaded one has a
		/// higher version than the library was built against; an equal or lower version passes.
		/// </summary>
		internal bool Validate()
		{
			var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies()
				.Select(item => item.GetName())
				.Where(item => item.Name != null && item.Name.StartsWith("Welletec")).ToList();

			var requiredAssemblies = _Assembly.GetReferencedAssemblies()
				.Where(item => item.Name != null && item.Name.StartsWith("Welletec"));
			foreach (var requiredAssembly in requiredAssemblies)
			{
				// Matching is by simple name only, against a snapshot taken before the loop.
				var loadedAssembly = loadedAssemblies.Find(item => item.Name == requiredAssembly.Name);
				if (loadedAssembly == null)
				{
					try
					{
						loadedAssembly = Assembly.Load(requiredAssembly)
							.GetName();
					}
					catch (Exception)
					{
						return false;
					}
				}

				if (loadedAssembly.Version > requiredAssembly.Version)
				{
					return false;
				}
			}

			return true;
		}
	}
}
