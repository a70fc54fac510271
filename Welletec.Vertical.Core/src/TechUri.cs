using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Welletec.Vertical.Core
{
    /// <summary>
    /// Представляет проверенный ссылочный идентификатор.
    /// </summary>
    internal class TechUri
    {
        /// <summary>
        /// Исходный текст ссылки.
        /// </summary>
        private readonly string _SourceUri;

        /// <summary>
        /// Признак валидности ссылочного идентификатора.
        /// </summary>
        public bool IsValid { get; protected set; }

        /// <summary>
        /// Получить имя тип источника (схему).
        /// </summary>
        public string Source { get; protected set; }

        /// <summary>
        /// Получает идентификатор (имена) источника.
        /// </summary>
        public string Entity { get; protected set; }

        /// <summary>
        /// Получить параметры идентификатора.
        /// </summary>
        public IReadOnlyDictionary<string, string> Arguments { get; protected set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="source">Источник.</param>
        /// <param name="entity">Идентификатор источника.</param>
        /// <param name="arguments">Параметры идентификатора.</param>
        public TechUri(string source, string entity, Dictionary<string, string> arguments)
        {
            IsValid = true;

            Source = source;
            Entity = entity;

            if (arguments == null || !arguments.Any())
            {
                Arguments = new Dictionary<string, string>();

                // The source is lower-cased in the text form but kept as given in Source.
                _SourceUri = $"{source.ToLower()}:///{entity}";
            }
            else
            {
                Arguments = arguments;

                // Only values are URL-encoded, names are not; arguments are kept by reference, not
                // copied.
                _SourceUri = $"{source.ToLower()}:///{entity}?{string.Join("&", arguments.Select(item => item.Key + "=" + WebUtility.UrlEncode(item.Value)))}";
            }

            // Checked after building the text, so a null source throws in ToLower above before it
            // gets here.
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(entity))
            {
                IsValid = false;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="uri">Текст ссылочного идентификатора.</param>
        public TechUri(string uri)
        {
            // ToString returns the text exactly as passed, untrimmed.
            _SourceUri = uri;

            if (string.IsNullOrWhiteSpace(uri))
            {
                IsValid = false;
                Source = string.Empty;
                Entity = string.Empty;
                Arguments = new Dictionary<string, string>();
                return;
            }

            uri = uri.Trim();

            var entity = string.Empty;
            var parameters = new Dictionary<string, string>();

            var match = _UriRegEx.Match(uri);
            if (match.Success)
            {
                // Source is lower-cased, so comparisons with "vertical" succeed for any case in
                // the input.
                Source = match.Groups["source"].Value.ToLower();
                IsValid = ParseUriBody(match.Groups["body"].Value, ref entity, ref parameters);
            }
            else
            {
                Source = string.Empty;
            }
            // On a failed match IsValid stays false and Entity is empty.
            Entity = entity;
            Arguments = new ReadOnlyDictionary<string, string>(parameters);
        }

        /// <summary>
        /// Выполняет построчную обработку части ссылочного идентификатора.
        /// </summary>
        /// <param name="body">Тело ссылочного идентификатора.</param>
        /// <param name="entity">Имя сущности.</param>
        /// <param name="arguments">Коллекция параметров.</param>
        /// <returns>Признак валидности ссылочного идентификатора.</returns>
        private static bool ParseUriBody(string body, ref string entity, ref Dictionary<string, string> arguments)
        {
            if (string.IsNullOrEmpty(body))
            {
                return false;
            }

            // The body regex is not anchored, so a body with extra characters still matches at its
            // first word; e.g. "object?id=5" gives entity "object", arguments "id=5".
            var match = _UriBodyRegEx.Match(body);

            // проверка регулярным выражением
            if (!match.Success)
            {
                return false;
            }

            entity = match.Groups["entity"].Value;

            var parametersSet = match.Groups["arguments"]?.Value;

            // точка входа может не содержать аргументов (например: vertical:///object)
            if (string.IsNullOrEmpty(parametersSet))
            {
                return true;
            }

            // проверяем имя=значение
            if (!_UriArgumentsRegEx.IsMatch(parametersSet))
            {
                return false;
            }

            var result = true;

            var matches = _UriArgumentsRegEx.Matches(parametersSet);

            foreach (Match item in matches)
            {
                var name = item.Groups["name"]?.Value;
                // An argument with an empty value is kept as an empty string.
                var value = WebUtility.UrlDecode(item.Groups["value"]?.Value);

                // валидность имени
                if (string.IsNullOrEmpty(name))
                {
                    result = false;

                    continue;
                }

                // параметр должны быть уникальным
                if (arguments.ContainsKey(name))
                {
                    result = false;

                    continue;
                }

                arguments.Add(name, value);
            }

            return result;
        }

        /// <summary>
        /// Регулярное выражение для выделения из источника идентификатора.
        /// </summary>
        private static readonly Regex _UriRegEx = new Regex(
            "^(?<source>\\w+):///(?<body>.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Регулярное выражение для выделения из идентификатора параметров с учетом последовательности между символом ? и границами.
        /// </summary>
        private static readonly Regex _UriBodyRegEx = new Regex(
            "(?<entity>\\w+)((\\?(?<arguments>[^?]+)){0,1})",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Регулярное выражение для проверки синтаксиса параметра.
        /// </summary>
        private static readonly Regex _UriArgumentsRegEx = new Regex(
            "\\G&{0,1}(?<argument>(?<name>[\\d\\w]+)=(?<value>[^?=&]*))",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Представить ссылочный идентификатор в виде текста.
        /// </summary>
        /// <returns>Ссылочный идентификатор в виде текста.</returns>
        public override string ToString()
        {
            return _SourceUri;
        }
    }
}
