using Welletec.Vertical.Core.DataModels;
using System.Threading.Tasks;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Функция, которая может быть вызвана дла объекта и над ним.
    /// </summary>
    public interface ITechObjectFunction
    {
        /// <summary>
        /// The technical document object this function is bound to; Function is the configuration
        /// script that runs for it, and CanExecute reports whether Execute may be called on it.
        /// </summary>
        public ITechObject Object { get; }
        /// <summary>
        /// Скриптовая функция из конфигурации.
        /// </summary>
        public ITechScriptFunction Function { get; }
        /// <summary>
        /// Может быть ли функция выполнена.
        /// </summary>
        public bool CanExecute { get; }
        /// <summary>
        /// Выполняет функцию.
        /// </summary>
        public Task Execute();
    }
}
