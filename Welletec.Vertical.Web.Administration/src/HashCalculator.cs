/*
 * Computes MD5 digests of files or streams and renders them as lowercase hexadecimal text.
 * GetFileHash checks that the path is non-empty and that the file exists, opens the file for
 * reading and hands the stream to GetStreamHash. GetStreamHash reads the stream to its end and
 * formats each of the 16 digest bytes as two hex digits, giving a 32-character string.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;

namespace Welletec.Vertical.Web.Administration
{
    internal static class HashCalculator
    {
        /// <summary>
        /// Получить хэш для файла
        /// </summary>
        /// <param name="fileName">Полное имя файла</param>
        /// <returns>Хэш</returns>
        /// <exception cref="ArgumentNullException">fileName не может быть пустой</exception>
        /// <exception cref="FileNotFoundException">Не существует файла с именем fileName</exception>
        public static string GetFileHash(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(Resources.FileNameCannotBeEmpty);
            }

            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(string.Format(Welletec.Resources.File_NotFound, fileName));
            }

            var stream = File.OpenRead(fileName);

            // The hash is read from the stream's current position to its end, and the file is
            // closed only after GetStreamHash returns.
            var result = GetStreamHash(stream);
            stream.Close();
            return result;
        }

        public static string GetStreamHash(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var hashValue = MD5.Create().ComputeHash(stream);

            var result = new StringBuilder();
            foreach (var value in hashValue)
            {
                // "x2" writes two lowercase digits per byte and keeps leading zeros, so byte 10
                // becomes "0a" and the string length stays fixed.
                result.Append(value.ToString("x2"));
            }
            return result.ToString();
        }
    }
}
