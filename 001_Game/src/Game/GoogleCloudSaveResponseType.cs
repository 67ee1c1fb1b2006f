namespace Game
{
    /// <summary>
    /// The type number of the native cloud save answer, read by Main.OnGoogleCloudSaveFinished.
    /// </summary>
    public enum GoogleCloudSaveResponseType
    {
        OPEN_SNAPSHOT_NO_ACCOUNT = 0,
        UPLOAD_OPEN_SNAPSHOT_FAILED = 1,
        UPLOAD_SUCCESS = 2,
        DOWNLOAD_NO_ACCOUNT = 3,
        DOWNLOAD_OPEN_SNAPSHOT_FAILED = 4,
        DOWNLOAD_NO_DATA = 5,
        DOWNLOAD_WITH_DATA = 6
    }
}
