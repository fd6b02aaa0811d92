/*
 * Declares a remote file-system surface: folder and file lookups, directory listing, create, copy,
 * move and delete, chunked reads and writes, side streams for locks and properties, timestamps,
 * disk space and search. Every call except GetDiskFreeSpaceEx also takes a WDCredentials argument,
 * so each request carries the caller's credentials.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public interface IWebDAVService
    {
        WDDirectoryInfo GetFolder(string Path, WDCredentials wDCredentials);

        /// <summary>
        /// Takes and returns a list of the same model type, so many folders can be fetched in one
        /// call.
        /// </summary>
        List<GetFolderModel> GetFolders(List<GetFolderModel> GetFolderModels, WDCredentials wDCredentials);

        WDFileInfo GetFile(string Path, WDCredentials wDCredentials);

        WDDirectoryInfo GetWDDirectoryInfoChildren(string DirectoryPath, bool ShowHidden, bool DirectoriesOnly, WDCredentials wDCredentials);

        List<WDFileFolderItem> Get_FileFolder(string DirectoryPath, bool FoldersOnly, bool ShowHidden, bool IsRoot, string ShareName, WDCredentials wDCredentials);

        WDDirectoryInfo CreateSubdirectory(string Path, string Name, WDCredentials wDCredentials);

        void Delete(WDFileSystemInfo wDFileSystemInfo, WDCredentials wDCredentials);

        /// <summary>
        /// Pairs with RewriteLockStreamStream: this reads a named stream of a file or folder into a
        /// lock list, and the rewrite call takes such a list back.
        /// </summary>
        List<DateLockInfo> GetLockStreamAndDeserialize(string streamName, WDFileSystemInfo fsi, WDCredentials wDCredentials);

        List<PropertyValue> GetPropertyValueStreamAndDeserialize(string streamName, WDFileSystemInfo fsi, WDCredentials wDCredentials);

        void DeleteStream(string fileName, string streamName, WDCredentials wDCredentials);

        DiskFreeSpace GetDiskFreeSpaceEx(string lpDirectoryName);

        void RewritePropertyValueStream(string streamName, WDFileSystemInfo fsi, List<PropertyValue> o, WDCredentials wDCredentials);

        void RewriteLockStreamStream(string streamName, WDFileSystemInfo fsi, List<DateLockInfo> o, WDCredentials wDCredentials);

        System.DateTime GetLastWriteTimeUtc(string path, WDCredentials wDCredentials);

        void SetLastWriteTimeUtc(string path, System.DateTime lastWriteTimeUtc, WDCredentials wDCredentials);

        /// <summary>
        /// Takes a start index and total length but no bytes; WriteInternal carries the bytes with
        /// a start index and a count of the last bytes read.
        /// </summary>
        bool WriteInternalPrimer(string path, long startIndex, long totalLength, WDCredentials wDCredentials);

        bool WriteInternal(string path, byte[] content, long startIndex, int lastBytesRead, WDCredentials wDCredentials);

        /// <summary>
        /// Despite the name it returns FileReadResult, not a Task, so the call completes only once
        /// the result exists.
        /// </summary>
        FileReadResult ReadInternalAsync(string path, long startIndex, long count, WDCredentials wDCredentials);

        FileReadResult ReadThumbnailInternalAsync(string path, long startIndex, long count, Dictionary<string, string> thumbnailParams, WDCredentials wDCredentials);

        void CopyToInternal(string SourcePath, string DestinationPath, WDCredentials wDCredentials);

        void MoveFile(string SourcePath, string DestinationPath, WDCredentials wDCredentials);

        void CreateNewFileStream(string Filename, WDCredentials wDCredentials);

        SearchResult Search(SearchRequest searchRequest, WDCredentials wDCredentials);
    }
}
