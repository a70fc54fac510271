/*
 * Wraps a script function and the model that owns it, and runs the function through that model's
 * script engine. Execute checks the script before the engine is called: the body must be non-empty
 * and the argument count must match. Any exception from the engine is logged and rethrown as an
 * InvalidOperationException that names the function. The explicit interface members forward to the
 * public ones.
 */
namespace Welletec.Vertical.Core.Implementations
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Скрипт-функция технологической модели.
    /// </summary>
    internal class TechGlobalFunction : ITechGlobalFunction
    {
        public TechGlobalFunction(ITechScriptFunction function, ITechModel owner)
        {
            Model = owner;
            Function = function;
        }

        #region Implementatons

        /// <summary>
        /// Скрипт-функция.
        /// </summary>
        public ITechScriptFunction Function { get; }

        /// <summary>
        /// Технологическая модель, в которой определена функция.
        /// </summary>
        public ITechModel Model { get; }

        /// <summary>
        /// Выполняет функцию.
        /// </summary>
        /// <param name="args">Агрументы функции.</param>
        /// <returns>Значение, возвращаемое функцией. Если функция ничего не возвращает, то будет возвращено значение <see langword="null"/>.</returns>
        public async Task<object> Execute(params object[] args)
        {
            // A null or empty body fails here, before the argument check and before the engine is
            // reached.
            if (string.IsNullOrEmpty(Function.Body))
            {
                throw new InvalidOperationException(Resources.GlobalFunctionDontHaveScriptBody);
            }

            // The count must match exactly. For a function declared with two arguments, calling
            // Execute(1, 2, 3) throws, and so does calling Execute() with an empty params array.
            if (Function.Arguments.Count != args.Length)
            {
                throw new InvalidOperationException(Resources.GlobalFunctionHasWrongArgumentsCount);
            }

            try
            {
                // Awaiting inside the try makes failures raised while the engine's task runs land
                // in the catch below, as well as ones thrown when the call starts.
                return await Model.ScriptEngine.Invoke(Function, args);
            }
            catch (Exception e)
            {
                // The log entry keeps the failing function's name and the engine's message next to
                // each other.
                Logger.Current.Error(
                    $"Ошибка выполнения скрипта '{Function.Name}': {e.Message}", e.Message);
                throw new InvalidOperationException(string.Format(Resources.GlobalFunctionHasError, Function.Name, e.Message));
            }
        }

        ITechModel ITechGlobalFunction.Model => Model;

        ITechScriptFunction ITechGlobalFunction.Function => Function;

        /// <summary>
        /// Forwards the same array to the public Execute, so calls through the interface run the
        /// same checks.
        /// </summary>
        Task<object> ITechGlobalFunction.Execute(params object[] args) => Execute(args);

        #endregion
    }
}
