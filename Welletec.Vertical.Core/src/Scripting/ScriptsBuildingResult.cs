/*
 * Carries the outcome of one scripts build: an identifier, the compiled assembly bytes and
 * separate lists of error and warning entries. The lists start empty and are filled in place.
 */
using System;
using System.Collections.Generic;

namespace Welletec.Vertical.Core.Scripting
{
    public class ScriptsBuildingResult
    {
        internal ScriptsBuildingResult(string buildId)
        {
            // A null or empty id is replaced by a new GUID in "N" format, 32 hex digits without
            // hyphens.
            if (String.IsNullOrEmpty(buildId))
            {
                BuildId = Guid.NewGuid().ToString("N");
            }
            else
            {
                BuildId = buildId;
            }

			Errors = new List<ScriptCompilationLogEntry>();
			Warnings = new List<ScriptCompilationLogEntry>();
		}

        /// <summary>
        /// The setter is internal, so the bytes stay null until this assembly sets them after
        /// construction.
        /// </summary>
        public byte[] Assembly { get; internal set; }

        public string BuildId { get; }

        public List<ScriptCompilationLogEntry> Errors { get; }

        public List<ScriptCompilationLogEntry> Warnings { get; }
    }
}
