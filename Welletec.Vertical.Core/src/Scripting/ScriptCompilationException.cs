using System;
using System.Collections.Generic;
using System.Linq;

namespace Welletec.Vertical.Core.Scripting
{
	/// <summary>
	/// Thrown when the model's scripts do not compile; the message lists the compiler errors, one a
	/// line, as Class.Function (line,column): code: text.
	/// </summary>
	public class ScriptCompilationException : Exception
	{
		public ScriptCompilationException(List<ScriptCompilationLogEntry> errors)
			: base(String.Join(Environment.NewLine, errors.Select(item =>
				$"{item.ClassName}.{item.FunctionName} ({item.StartLine},{item.StartColumn}): {item.Code}: {item.Message}")))
		{
		}
	}
}
