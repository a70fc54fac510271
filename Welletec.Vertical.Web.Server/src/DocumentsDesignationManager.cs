using Welletec.Vertical.Core;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;

namespace Welletec.Vertical.Web.Server {
	/// <summary>
	/// Менеджер сессий процессов
	/// </summary>
	internal class DocumentsDesignationManager {
		#region Private Fields

		private readonly ILogger<DocumentsDesignationManager> _Logger;
		private readonly ReportBuilderManager _ReportBuilderManager;

		/// <summary>
		/// Plain Dictionary; access from concurrent request threads is synchronized by locking
		/// on the dictionary itself.
		/// </summary>
		private readonly Dictionary<Guid, DocumentsDesignationSession> _Sessions;

		#endregion

		#region Constructors

		public DocumentsDesignationManager(ILogger<DocumentsDesignationManager> logger, ReportBuilderManager reportBuilderManager) {
			_Logger = logger;
			_ReportBuilderManager = reportBuilderManager ?? throw new ArgumentNullException("reportBuilderManager");
			_Sessions = new Dictionary<Guid, DocumentsDesignationSession>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Старт сессии процесса
		/// </summary>
		/// <param name="package">Объект</param>
		/// <returns>Стадия процесса</returns>
		public DocumentsDesignationSession StartSession(ReportBuilderSessionInputData builderInputData, ITechObject package, DesignationSessionAction action) {
			DocumentsDesignationSession session = null;
			session = new DocumentsDesignationSession(Guid.NewGuid(), builderInputData, package, _ReportBuilderManager, action);
			if (session == null)
				throw new InvalidOperationException(Resources.DocumentsDesignationSessionNotStarted);
			// The session is registered before Start, so GetSessionState and StopSession can find
			// it while it starts; a duplicate id would make Add throw before Start runs.
			lock (_Sessions)
				_Sessions.Add(session.SessionId, session);
			session.Start();
			return session;
		}

		/// <summary>
		/// Стоп сессии процесса
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии</param>
		public void StopSession(Guid sessionId) {
			// An unknown id, or one already stopped and removed, is ignored without error.
			DocumentsDesignationSession session;
			lock (_Sessions)
				_Sessions.TryGetValue(sessionId, out session);
			if (session == null)
				return;
			// Stop runs before removal, so the session stays reachable until it has stopped; if
			// Stop throws, the entry remains.
			session.Stop();
			lock (_Sessions)
				_Sessions.Remove(sessionId);
		}

		/// <summary>
		/// Вернуть состояние сессии
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии</param>
		/// <returns>Состояние процесса</returns>
		public TechProcessDto GetSessionState(Guid sessionId) {
			DocumentsDesignationSession session;
			lock (_Sessions)
				_Sessions.TryGetValue(sessionId, out session);
			if (session != null)
				return session.GetState();
			// Null means no session with this id is held, either never started or already stopped.
			return null;
		}
		#endregion
	}
}
