namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Функция тех. объекта.
    /// </summary>
    internal class TechObjectFunction : ITechObjectFunction
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="function">Функция.</param>
        /// <param name="owner">Тех. объект - владелец функции.</param>
        public TechObjectFunction(ITechScriptFunction function, TechObject owner)
        {
            Object = owner;
            Function = function;
        }

        /// <summary>
        /// Возможно ли выполнение функции.
        /// </summary>
        public bool CanExecute => true;

        /// <summary>
        /// Функция.
        /// </summary>
        public ITechScriptFunction Function { get; }

        /// <summary>
        /// Тех. объект.
        /// </summary>
        public TechObject Object { get; }

        /// <summary>
        /// Выполняет функцию.
        /// </summary>
        /// <returns>
        /// Задача.
        /// </returns>
        public async Task Execute()
        {
            try
            {
                await Object.Repository.Model.ScriptEngine.Invoke(Function, Object);
            }
            catch (ScriptExecutionException ex)
            {
                // Script errors usually wrap the real cause, so the inner message is shown when
                // there is one. Only the message text is kept; the original exception and stack
                // are not passed on.
                throw new InvalidOperationException(ex.InnerException?.Message ?? ex.Message);
            }
            catch (Exception ex)
            {
                // Every other failure is also reported as InvalidOperationException, with just the
                // message, so callers catch a single exception type.
                throw new InvalidOperationException(ex.Message);
            }
        }

        #region ITechObjectFunction

        ITechObject ITechObjectFunction.Object => Object;

        ITechScriptFunction ITechObjectFunction.Function => Function;

        bool ITechObjectFunction.CanExecute => CanExecute;

        Task ITechObjectFunction.Execute() => Execute();

        #endregion
    }
}
