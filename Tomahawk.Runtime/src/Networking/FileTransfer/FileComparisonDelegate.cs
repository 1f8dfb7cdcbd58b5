namespace Tomahawk.Runtime.Networking.FileTransfer
{
    /// <summary>
    /// Determines whether a remote file is of interest for the local context.
    /// </summary>
    /// <param name="remoteFile">The remote file being tested</param>
    /// <returns>True if the file is of interest for the local context, otherwise returns false</returns>
    public delegate bool FileInterestDelegate(FileTransferService.FileDescriptor remoteFile);

    /// <summary>
    /// Determines whether a pair of identically named files are of interest for the local context.
    /// </summary>
    /// <param name="localFile">The local copy of the file for comparison</param>
    /// <param name="remoteFile">The remove copy of the file for comparison</param>
    /// <returns>True if the file is of interest for the local context, otherwise returns false</returns>
    public delegate bool FileComparisonDelegate(FileTransferService.FileDescriptor localFile, FileTransferService.FileDescriptor remoteFile);
}
