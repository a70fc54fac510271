/*
 * Holds, for each report template name, the set of accepted file hashes loaded from an XML
 * document, and answers whether a template or a template/hash pair is known. Load(string) opens
 * the file and delegates to Load(Stream), which parses the XML and feeds each item's key and its
 * value elements into the private Add. Template names are lower-cased on both insert and lookup,
 * so name matching ignores case, while hashes are compared exactly.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace Welletec.Vertical.Web.Administration
{
    internal class ReportTemplatesHashTable
    {
        /// <summary>
        /// Keys are lower-cased template names; each list holds distinct hash strings in the order
        /// they were loaded.
        /// </summary>
        private readonly Dictionary<string, List<string>> _Hashes;

        public ReportTemplatesHashTable()
        {
            _Hashes = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Загрузка хэш по имени файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException">Файл не найден по указанному пути</exception>
        public static ReportTemplatesHashTable Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            return Load(stream);
        }

        /// <summary>
        /// Загрузка хэш из потока
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns></returns>
        public static ReportTemplatesHashTable Load(Stream stream)
        {
            // An unreadable stream is rejected with the same exception type as a null one.
            if (stream == null || !stream.CanRead)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var ht = new ReportTemplatesHashTable();
            System.Xml.Linq.XDocument xDocument;

            // Any parse failure, including a document with no root, is rethrown as
            // InvalidDataException with the original as inner exception, so callers handle one
            // exception type for malformed content.
            try
            {
                xDocument = System.Xml.Linq.XDocument.Load(stream);
                if (xDocument.Root == null)
                {
                    throw new FormatException();
                }
            }
            catch (Exception e)
            {
                throw new InvalidDataException(Welletec.Resources.DocumentHasIncorrectFormat, e);
            }

            // The expected shape is a root whose item children carry a key attribute and contain
            // value elements, such as <item key="Invoice"><value>abc</value></item>. Items without
            // a key are skipped, while an empty value element makes Add throw
            // ArgumentNullException outside the try block above.
            foreach (var x in xDocument.Root.Elements("item"))
            {
                var key = x.Attribute("key")?.Value;
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                foreach (var xValue in x.Elements("value"))
                {
                    var value = xValue.Value;
                    ht.Add(key, value);
                }
            }

            return ht;
        }

        /// <summary>
        /// Проверка наличия хэша в накопленной таблице
        /// </summary>
        /// <param name="templateName">Имя шаблона отчета</param>
        /// <param name="fileHash">Хэш</param>
        /// <returns>True - если хэш есть</returns>
        public bool Contains(string templateName, string fileHash)
        {
            // The name is lower-cased to match how Add stores keys, so "Invoice" and "INVOICE"
            // find the same entry. The hash must match exactly, which fits the lowercase hex
            // produced by HashCalculator.
            var key = templateName.ToLower();
            if (_Hashes.ContainsKey(key))
            {
                return _Hashes[key]?.Contains(fileHash) ?? false;
            }

            return false;
        }

        /// <summary>
        /// Проверка наличия хэша в накопленной таблице
        /// </summary>
        /// <param name="templateName">Имя шаблона отчета</param>
        /// <returns>True - есть такой шаблон</returns>
        public bool ContainsKey(string templateName) => _Hashes.ContainsKey(templateName.ToLower());

        /// <summary>
        /// Добавление хэша с заданным именем шаблона отчета
        /// </summary>
        /// <param name="templateName">Имя шаблона отчета</param>
        /// <param name="fileHash">Хэш</param>
        private void Add(string templateName, string fileHash)
        {
            if (string.IsNullOrEmpty(templateName))
            {
                throw new ArgumentNullException(nameof(templateName));
            }

            if (string.IsNullOrEmpty(fileHash))
            {
                throw new ArgumentNullException(nameof(fileHash));
            }

            // A new template gets a one-element list. For a known template the hash is appended
            // only if it is not already present, so duplicate value elements collapse into one
            // entry.
            if (!_Hashes.ContainsKey(templateName.ToLower()))
            {
                _Hashes.Add(templateName.ToLower(), new List<string> { fileHash });
            }
            else
            {
                var hashes = _Hashes[templateName.ToLower()];
                if (!hashes.Contains(fileHash))
                {
                    hashes.Add(fileHash);
                }
            }
        }
    }
}
