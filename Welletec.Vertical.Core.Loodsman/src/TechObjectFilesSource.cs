using Welletec.Vertical.Loodsman;

namespace Welletec.Vertical.Core.Loodsman
{
    /// <summary>
    /// Источник файлов технологического объекта.
    /// </summary>
    internal class TechObjectFilesSource : ITechObjectFilesSource
    {
        private readonly TechObject _Owner;

        public TechObjectFilesSource(TechObject owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Возвращает список файлов.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Список файлов.</returns>
        public async Task<IReadOnlyList<ITechObjectFile>> GetAll(CancellationToken cancellationToken)
        {
            try
            {
                // Mode 7 asks the server for the object's version info as file records, and OfType
                // keeps only the file DTOs, so any other record kinds in the reply are dropped.
                var files = (await _Owner.Repository.LoodsmanClient.ObjectInfo.GetInfoAboutVersionAsync(string.Empty, string.Empty, string.Empty, _Owner.Id, 7, cancellationToken)).OfType<GetInfoAboutVersionMode7OutputDto>().ToList();
                return files.Select(item => { return new TechObjectFile(ConvertDto(item), _Owner) as ITechObjectFile; }).ToList();
            }
            catch (Exception ex)
            {
                // Every failure, cancellation included, reaches the caller as
                // TechDataRepositoryException, with the original error kept as the inner
                // exception.
                throw new TechDataRepositoryException(Resources.FailedToGetListOfObjectFiles, ex);
            }
        }

        /// <summary>
        /// Возвращает файл по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Файл.</returns>
        public async Task<ITechObjectFile> GetById(int id, CancellationToken cancellationToken)
        {
            // There is no server lookup by id: the full file list is fetched on every call, and
            // null is returned when no file matches.
            return (await GetAll(cancellationToken)).FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// Возвращает файл по имени.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Файл.</returns>
        public async Task<ITechObjectFile> GetByName(string name, CancellationToken cancellationToken)
        {
            // The name match is exact and case-sensitive; if several files share a name, the first
            // one in server order is returned, and null when there is none.
            return (await GetAll(cancellationToken)).FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Создает файл.
        /// </summary>
        /// <param name="data">Данные файла.</param>
        /// <param name="content">Содержимое файла.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Файл.</returns>
        public async Task<ITechObjectFile> Add(TechObjectFileDto data, byte[] content, CancellationToken cancellationToken)
        {
            try
            {
                var fileClient = _Owner.Repository.LoodsmanClient.File;

                // Проверяем файл по имени (на случай, если он был загружен в дочернего потомка).
                var fileResult = await fileClient.CheckFileNameExAsync(new CheckFileNameExInputDto { FileName = data.Name, Localname = string.Empty }, cancellationToken);
                // The add is refused when the server already knows the name on this object, or on
                // any record whose product name or type differs from the owner. So a match on a
                // record with the same product and type but another id does not block the add.
                if (fileResult.Any(file => file.IdDocument == _Owner.Id || file.Product != _Owner.Name || file.Type != _Owner.Type.Name))
                    throw new TechDataRepositoryException(string.Format(Resources.FileAlreadyExists, data.Name));

                // Отсылаем содержимое файла.
                await fileClient.AddAsync(_Owner.Id, data.Name, string.Empty, data.CreationDate, data.ModificationDate, content, cancellationToken);
                // The server's add call returns nothing usable, so the new file is read back by
                // name. A null here means the upload could not be confirmed.
                var result = await GetByName(data.Name, cancellationToken);
                if (result == null)
                    throw new TechDataRepositoryException(Resources.FailedToAddFile);
                return result;
            }
            catch (TechDataRepositoryException)
            {
                // Errors already wrapped, including the duplicate-name and read-back failures
                // above, are rethrown as they are so the specific message is kept.
                throw;
            }
            catch (Exception ex)
            {
                throw new TechDataRepositoryException(Resources.FailedToAddFile, ex);
            }
        }

        /// <summary>
        /// Удаляет файл с указанным именем.
        /// </summary>
        /// <param name="name">Имя файла.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        public async Task DeleteByName(string name, CancellationToken cancellationToken)
        {
            // Unlike the other members, this call is not wrapped, so client exceptions reach the
            // caller unchanged. An empty directory string is always sent.
            await _Owner.Repository.LoodsmanClient.File.DeleteAsync(new DeleteFileInputDto { IdDocument = _Owner.Id, FileName = name, Directory = string.Empty }, cancellationToken);
        }

        /// <summary>
        /// Заменяет содержимое файла.
        /// </summary>
        /// <param name="file">Файл.</param>
        /// <param name="content">Новое содержимое файла.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Информация о файле после замены.</returns>
        public async Task<ITechObjectFile> Replace(ITechObjectFile file, byte[] content, CancellationToken cancellationToken)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));

            // Name and creation date are copied before the delete so the re-created file keeps
            // them; only the modification time is set to the current local time.
            var name = file.Name;
            var createdDate = file.CreationDate;
            // The old content is read before the delete, so that it can be put back if the upload fails.
            var oldContent = await file.GetContent(cancellationToken);
            var added = false;
            // На сервере есть ограничения, в sch.lua есть функции на переименование, перезапись файлов, но загрузка данных в тех. объект не доработана, сделано простое решение - удаляем и заново создаем.
            await DeleteByName(file.Name, cancellationToken);

            // The delete above sits outside this try. If the add then fails, the old content is
            // uploaded again and the caller gets FailedToReplaceFile; FailedToAddFile means the
            // read-back found nothing.
            try
            {
                await _Owner.Repository.LoodsmanClient.File.AddAsync(_Owner.Id, name, string.Empty, createdDate, DateTime.Now, content, cancellationToken);
                added = true;
                var result = await GetByName(name, cancellationToken);
                if (result == null)
                    throw new TechDataRepositoryException(Resources.FailedToAddFile);
                return result;
            }
            catch (TechDataRepositoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (!added)
                    await _Owner.Repository.LoodsmanClient.File.AddAsync(_Owner.Id, name, string.Empty, createdDate, file.ModificationDate, oldContent, CancellationToken.None);
                throw new TechDataRepositoryException(Resources.FailedToReplaceFile, ex);
            }
        }

        /// <summary>
        /// Проверяет существует ли файл с заданным именем.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Результат проверки.</returns>
        public async Task<bool> Exists(string fileName, CancellationToken cancellationToken)
        {
            // An empty name is rejected with ArgumentNullException too, not just a null one.
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(nameof(fileName));

            // Проверяем файл по имени (на случай, если он был загружен в дочернего потомка).
            var fileResult = await _Owner.Repository.LoodsmanClient.File.CheckFileNameExAsync(new CheckFileNameExInputDto { FileName = fileName, Localname = string.Empty }, cancellationToken);
            // This uses the same condition as the duplicate check in Add, so Exists returning true
            // means Add with that name would be refused.
            return fileResult.Any(file => file.IdDocument == _Owner.Id || file.Product != _Owner.Name || file.Type != _Owner.Type.Name);
        }

        /// <summary>
        /// Преобразует DTO объект информации о версии технологического объекта к type TechObjectFileDto.
        /// </summary>
        /// <param name="from">Исходный тип DTO.</param>
        private TechObjectFileDto ConvertDto(GetInfoAboutVersionMode7OutputDto from)
        {
            return new TechObjectFileDto
            {
                Id = from.IdFile,
                Name = from.Name,
                Size = (int)from.Size,
                CreationDate = from.DateOfCreate,
                ModificationDate = from.ModifiedUtc,
                IsReadOnly = from.ReadOnly != 0,
                Path = from.LocalName
            };
        }

        #region ITechObjectFilesSource

        async Task<IReadOnlyList<ITechObjectFile>> ITechObjectFilesSource.GetAll(CancellationToken cancellationToken) => await GetAll(cancellationToken);

        async Task<ITechObjectFile> ITechObjectFilesSource.GetById(int id, CancellationToken cancellationToken) => await GetById(id, cancellationToken);

        async Task<ITechObjectFile> ITechObjectFilesSource.GetByName(string name, CancellationToken cancellationToken) => await GetByName(name, cancellationToken);

        async Task<ITechObjectFile> ITechObjectFilesSource.Add(TechObjectFileDto data, byte[] content, CancellationToken cancellationToken) => await Add(data, content, cancellationToken);

        async Task ITechObjectFilesSource.DeleteByName(string name, CancellationToken cancellationToken) => await DeleteByName(name, cancellationToken);

        async Task<ITechObjectFile> ITechObjectFilesSource.Replace(ITechObjectFile file, byte[] content, CancellationToken cancellationToken) => await Replace(file, content, cancellationToken);

        async Task<bool> ITechObjectFilesSource.Exists(string fileName, CancellationToken cancellationToken) => await Exists(fileName, cancellationToken);

        #endregion
    }
}
