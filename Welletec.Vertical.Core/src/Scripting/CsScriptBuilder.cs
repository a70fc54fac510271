using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core.Scripting
{
	/// <summary>
	/// Compiles the script functions of a model into the library that CsScriptEngine loads: assembly
	/// Scripts_&lt;build id&gt;, namespace Welletec.Vertical.Scripts_&lt;build id&gt;, one static class per
	/// owner (Globals, type_&lt;id&gt;, numerator_&lt;id&gt;) with one public static async method per function.
	/// </summary>
	public static class CsScriptBuilder
	{
		private static readonly string[] Usings =
		{
			"System", "System.Collections.Generic", "System.Linq", "System.Threading.Tasks", "Welletec.Vertical.Core"
		};

		/// <summary>
		/// Builds the library; functions with an empty body are left out. Assembly is set only when
		/// there are no errors. Log entries give lines of the function body counted from 1 (line 0 is
		/// the generated signature) and columns counted from 1.
		/// </summary>
		public static ScriptsBuildingResult Build(TechModelDto model)
		{
			var result = new ScriptsBuildingResult(null);
			var methods = new List<(string ClassName, string FunctionName)>();
			var source = new StringBuilder();
			foreach (var name in Usings)
			{
				source.AppendLine($"using {name};");
			}

			source.AppendLine($"namespace Welletec.Vertical.Scripts_{result.BuildId}");
			source.AppendLine("{");
			AppendClass(source, methods, "Globals", model.Functions);
			foreach (var type in model.Types)
			{
				AppendClass(source, methods, $"type_{type.Id}", new[] { type.ToStringFunction, type.VerifyFunction }.Concat(type.Functions));
			}

			foreach (var numerator in model.Numerators)
			{
				AppendClass(source, methods, $"numerator_{numerator.Id}", new[] { numerator.Function });
			}

			source.AppendLine("}");

			var compilation = CSharpCompilation.Create(
				"Scripts_" + result.BuildId,
				new[] { CSharpSyntaxTree.ParseText(source.ToString()) },
				GetReferences(),
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
					.WithOptimizationLevel(OptimizationLevel.Release)
					// Every method is generated async, so a body without await is not a fault.
					.WithSpecificDiagnosticOptions(new Dictionary<string, ReportDiagnostic> { ["CS1998"] = ReportDiagnostic.Suppress }));

			using (var output = new MemoryStream())
			{
				var emitResult = compilation.Emit(output);
				foreach (var diagnostic in emitResult.Diagnostics)
				{
					if (diagnostic.Severity == DiagnosticSeverity.Error)
					{
						result.Errors.Add(ToLogEntry(diagnostic, methods));
					}
					else if (diagnostic.Severity == DiagnosticSeverity.Warning)
					{
						result.Warnings.Add(ToLogEntry(diagnostic, methods));
					}
				}

				if (emitResult.Success && result.Errors.Count == 0)
				{
					result.Assembly = output.ToArray();
				}
			}

			return result;
		}

		/// <summary>
		/// Appends a static class with the functions that have a body; nothing when none has one.
		/// Each method is mapped by #line to a file named by its index in <paramref name="methods"/>,
		/// with the signature on the first mapped line and the body from the second on.
		/// </summary>
		private static void AppendClass(StringBuilder source, List<(string ClassName, string FunctionName)> methods, string className, IEnumerable<TechScriptFunctionDto> functions)
		{
			var withBody = functions.Where(item => item != null && !String.IsNullOrEmpty(item.Body)).ToList();
			if (withBody.Count == 0)
			{
				return;
			}

			source.AppendLine($"public static class {className}");
			source.AppendLine("{");
			foreach (var function in withBody)
			{
				var returnType = String.IsNullOrEmpty(function.ReturnType) ? "Task" : $"Task<{function.ReturnType}>";
				var arguments = String.Join(", ", function.Arguments.Select(item => $"{item.TypeName} {item.Name}"));
				source.AppendLine($"#line 1 \"{methods.Count}\"");
				source.AppendLine($"public static async {returnType} {function.Name}({arguments}) {{");
				source.AppendLine(function.Body);
				source.AppendLine("}");
				source.AppendLine("#line default");
				methods.Add((className, function.Name));
			}

			source.AppendLine("}");
		}

		/// <summary>
		/// The trusted platform assemblies plus the Core itself, so scripts may use its types.
		/// </summary>
		private static IEnumerable<MetadataReference> GetReferences()
		{
			var paths = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? String.Empty)
				.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
				.ToList();
			var core = typeof(CsScriptBuilder).Assembly.Location;
			if (!String.IsNullOrEmpty(core))
			{
				paths.Add(core);
			}

			return paths.Distinct(StringComparer.OrdinalIgnoreCase).Select(path => MetadataReference.CreateFromFile(path)).ToList();
		}

		private static ScriptCompilationLogEntry ToLogEntry(Diagnostic diagnostic, List<(string ClassName, string FunctionName)> methods)
		{
			var span = diagnostic.Location.GetMappedLineSpan();
			var className = String.Empty;
			var functionName = String.Empty;
			// Messages outside any method (no #line file name) keep empty names.
			if (span.HasMappedPath && Int32.TryParse(span.Path, out var index) && index < methods.Count)
			{
				(className, functionName) = methods[index];
			}

			// Mapped lines are 0-based from the signature, so they equal 1-based body lines.
			return new ScriptCompilationLogEntry(
				diagnostic.Id,
				className,
				String.Empty,
				functionName,
				span.StartLinePosition.Line,
				span.StartLinePosition.Character + 1,
				span.EndLinePosition.Line,
				span.EndLinePosition.Character + 1,
				diagnostic.GetMessage());
		}
	}
}
