/*
 * Holds one immutable compiler message for a script, with the class, attribute and function it
 * concerns and its start and end position. The constructor is internal, so entries are created
 * only inside this assembly.
 */
using System.Runtime;

namespace Welletec.Vertical.Core.Scripting
{
	public class ScriptCompilationLogEntry
	{
		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		internal ScriptCompilationLogEntry(string code, string className, string classAttributeName, string functionName, int startLine, int startColumn, int endLine, int endColumn, string message)
		{
			Code = code;
			ClassName = className;
			ClassAttributeName = classAttributeName;
			FunctionName = functionName;
			StartLine = startLine;
			StartColumn = startColumn;
			EndLine = endLine;
			EndColumn = endColumn;
			Message = message;
		}

		public string Code { get; }

		public string Message { get; }

		/// <summary>
		/// Positions are stored exactly as passed; nothing checks that the end follows the start.
		/// </summary>
		public int StartLine { get; }

		public int EndLine { get; }

		public int StartColumn { get; }

		public int EndColumn { get; }

		public string ClassName { get; }

		public string ClassAttributeName { get; }

		public string FunctionName { get; }
	}
}
