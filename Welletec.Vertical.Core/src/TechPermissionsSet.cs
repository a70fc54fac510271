/*
 * Keeps an owner element's permissions per user Guid, built either from a Guid-to-uint map or from
 * a DTO whose keys are Guid strings. It always holds an entry under Guid.Empty, added with value 1
 * (read right only) when the input lacks one. Each stored value passes through TechPermissions, so
 * only bits 0–4 and 8–10 survive. Get, enumeration and ToDto turn entries back into integers with
 * ToInt, and Clear removes entries but never the Guid.Empty one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welletec.Vertical.Core.DataModels;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Реализация ITechPermissionsSet.
    /// </summary>
    public class TechPermissionsSet : ITechPermissionsSet
    {
        #region Поля.

        /// <summary>
        /// Словарь разрешений для разных пользователей.
        /// Ключ - Id пользователя, к которому применимы разрешения во значении.
        /// Значение - разрешения над объектом.
        /// </summary>
        private readonly Dictionary<Guid, TechPermissions> _Permissions;

        #endregion

        #region Конструкторы и свойства.

        /// <summary>
        /// Конструктор ITechPermissionsSet.
        /// </summary>
        /// <param name="permissions">Справочник разрешений для пользователей.</param>
        /// <param name="owner">Владелец данных о правах.</param>
        public TechPermissionsSet(IDictionary<Guid, uint> permissions, ITechModelElement owner)
        {
            Owner = owner;

            _Permissions = new Dictionary<Guid, TechPermissions>();
            if (permissions != null)
            {
                foreach (var item in permissions)
                {
                    // Bits outside 0–4 and 8–10 are dropped here: a stored 37 (32+4+1) reads back
                    // as 5 from Get and ToDto.
                    _Permissions.Add(item.Key, new TechPermissions((int) item.Value));
                }
            }

            // защита от дурака
            if (!_Permissions.ContainsKey(Guid.Empty))
            {
                _Permissions.Add(Guid.Empty, new TechPermissions(1));
            }

            // расчет актуальных разрешений 
            RecalculateActual();
        }

        public TechPermissionsSet(TechPermissionsSetDto data, ITechModelElement owner)
        {
            Owner = owner;

            _Permissions = new Dictionary<Guid, TechPermissions>();
            if (data != null)
            {
                foreach (var item in data)
                {
                    // Guid.Parse throws FormatException for a key that is not a Guid, and Add
                    // throws if two keys parse to the same Guid.
                    _Permissions.Add(Guid.Parse(item.Key), new TechPermissions((int)item.Value));
                }
            }

            // защита от дурака
            if (!_Permissions.ContainsKey(Guid.Empty))
            {
                _Permissions.Add(Guid.Empty, new TechPermissions(1));
            }

            // расчет актуальных разрешений 
            RecalculateActual();
        }

        #endregion

        #region Реализация ITechPermissionsSet.

        public ITechModelElement Owner { get; }

        public void Clear(Guid id)

        {
            // Unknown ids and Guid.Empty both return without any change, so the empty-Guid entry
            // added by the constructors always stays.
            if (!_Permissions.ContainsKey(id))
            {
                return;
            }

            if (id == Guid.Empty)
            {
                return;
            }

            _Permissions.Remove(id);

            // пересчитываем актуальные
            RecalculateActual();
        }

        /// <summary>
        /// The result follows the order of ids, skips ids without an entry and repeats the same
        /// object for a repeated id.
        /// </summary>
        public IEnumerable<ITechPermissions> GetPermissions(IEnumerable<Guid> ids)
        {
            var permissions = new List<ITechPermissions>();

            foreach (var id in ids)
            {
                if (!_Permissions.TryGetValue(id, out var permission))
                {
                    continue;
                }

                permissions.Add(permission);
            }

            return permissions;
        }

        public int Get(Guid id)
        {
            // -1 marks a missing id. It is distinct from 0, which is a stored entry with no
            // rights.
            return _Permissions.ContainsKey(id) ? _Permissions[id].ToInt() : -1;
        }

        public IEnumerator<KeyValuePair<Guid, int>> GetEnumerator()
        {
            // Integers are computed by ToInt on each enumeration, not cached.
            return _Permissions.Select(item => new KeyValuePair<Guid, int>(item.Key, item.Value.ToInt())).GetEnumerator();
        }

        public void Set(Guid id, int rights)
        {

        }

        public TechPermissionsSetDto ToDto()
        {
            var result = new TechPermissionsSetDto();

            foreach (var item in _Permissions)
            {
                // Guid.ToString gives the hyphenated form that Guid.Parse in the DTO constructor
                // reads back. The uint cast cannot go negative because ToInt is at most 1823.
                result.Add(item.Key.ToString(), (uint) item.Value.ToInt());
            }

            return result;
        }

        #endregion

        #region IEnumerable.

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Permissions.Select(item => new KeyValuePair<Guid, int>(item.Key, item.Value.ToInt())).GetEnumerator();
        }

        #endregion

        #region Кэширование разрешений.
        
        /// <summary>
        /// Пересчитать актуальные разрешения.
        /// </summary>
        private void RecalculateActual()
        {
        }

        #endregion
    }
}
