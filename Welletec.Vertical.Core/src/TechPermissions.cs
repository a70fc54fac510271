using System;
using System.Linq;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Реализация ITechPermissions.
    /// </summary>
    public class TechPermissions : ITechPermissions
    {
        /// <summary>
        /// Конструктор ITechPermissions.
        /// </summary>
        /// <param name="permissions">Рассчитанное значение разрешений над элементом.</param>
        public TechPermissions(int permissions)
        {
            Set(permissions);
        }

        /// <summary>
        /// Конструктор ITechPermissions, объединяющий все переданные разрешения в одно.
        /// </summary>
        /// <param name="permissions">Разрешения.</param>
        internal TechPermissions(params TechPermissions[] permissions)
        {
            if (permissions == null)
            {
                throw new ArgumentNullException(nameof(permissions));
            }

            if (permissions.Length == 0)
            {
                throw new ArgumentException("Перечень параметров должен иметь хотя бы один параметр.");
            }

            // Starts from all bits 0..10 set (2047) and ANDs each set in, so the result holds only
            // rights present in every set.
            Set(permissions.Aggregate(2047, (current, permission) => current & permission.ToInt()));
        }

        /// <summary>
        /// Право вносить изменения в значения реквизитов и (или) свойств элементов. 
        /// </summary>
        public bool CanChange { get; private set; }

        /// <summary>
        /// Право создавать вложенные и связанные объекты, а также списки значений. 
        /// </summary>
        public bool CanCreate { get; private set; }

        /// <summary>
        /// Право отображать в интерфейсе пользователя статусы и иные сообщения об ошибках и предупреждения.
        /// </summary>
        public bool CanDisplay { get; private set; }

        /// <summary>
        /// Право запускать алгоритмы и скрипты, их группы и списки. 
        /// </summary>
        public bool CanExecute { get; private set; }

        /// <summary>
        /// Право вносить ручные исправления в статусе "ручное исправление" при наличии этого статуса.
        /// </summary>
        public bool CanManualChange { get; private set; }

        /// <summary>
        /// Право получать копии (экземпляры) элементов.
        /// </summary>
        public bool CanRead { get; private set; }

        /// <summary>
        /// Право переносить элементы в архив, а также удалять их.
        /// </summary>
        public bool CanRemove { get; private set; }

        /// <summary>
        /// Обладает всеми правами
        /// </summary>
        public bool AllAccess { get; private set; }

        /// <summary>
        /// Устанавливает все разрешения.
        /// </summary>
        public void Clear()
        {
            // Despite the name, grants every right, including AllAccess.
            CanCreate = true;
            CanRead = true;
            CanChange = true;
            CanCreate = true;
            CanRemove = true;
            CanExecute = true;
            AllAccess = true;
            CanDisplay = true;
            CanManualChange = true;
        }

        /// <summary>
        /// Установить разрешения.
        /// </summary>
        /// <param name="permissions">Рассчитанное значение разрешений.</param>
        /// <remarks>
        /// Целочисленное двоичное значение разрешений над данными технологии:
        /// 0 бит – право получать копии (экземпляры) элементов, NOT NULL, 1;
        /// 1 бит – право вносить изменения в значения реквизитов и (или) свойств элементов, NOT NULL, 2;
        /// 2 бит – право создавать вложенные и связанные объекты, а также списки значений, NOT NULL, 4;
        /// 3 бит – право переносить элементы в архив, а также удалять их, NOT NULL, 8;
        /// 4 бит – право запускать алгоритмы и скрипты, их группы и списки, NOT NULL, 16;
        /// 8 бит – право отображать в интерфейсе пользователя статусы и иные сообщения об ошибках и предупреждения, NOT NULL, 256;
        /// 9 бит – право ручного изменения, NOT NULL, 512;
        /// 10 бит – тотальное право, NOT NULL, 1024;
        /// остальные не учитываются.
        /// </remarks>
        public void Set(int permissions)
        {
            // Bits 5..7 and above 10 are ignored, so ToInt after Set can lose them: Set(32) then
            // ToInt gives 0.
            CanRead = (permissions & 1) == 1;
            CanChange = (permissions & 2) == 2;
            // This block never changes anything: when both bits are set both flags were already
            // true.
            if ((permissions & 3) == 3)
            {
                CanRead = true;
                CanChange = true;
            }

            CanCreate = (permissions & 4) == 4;
            CanRemove = (permissions & 8) == 8;
            CanExecute = (permissions & 16) == 16;
            CanDisplay = (permissions & 256) == 256;
            CanManualChange = (permissions & 512) == 512;
            AllAccess = (permissions & 1024) == 1024;
        }

        /// <summary>
        /// Преобразовать разрешения в целое значение.
        /// </summary>
        public int ToInt()
        {
            var result = 0;

            if (CanRead)
            {
                result |= 1;
            }

            if (CanChange)
            {
                result |= 2;
            }

            if (CanCreate)
            {
                result |= 4;
            }

            if (CanRemove)
            {
                result |= 8;
            }

            if (CanExecute)
            {
                result |= 16;
            }
            
            if (CanDisplay)
            {
                result |= 256;
            }

            if (CanManualChange)
            {
                result |= 512;
            }
            
            if (AllAccess)
            {
                result |= 1024;
            }

            return result;
        }
    }
}
