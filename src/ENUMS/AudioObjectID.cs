namespace ENUMS
{
    /// <summary>
    /// Finds a scene AudioObject through AudioManager.GetAudioByID.
    /// </summary>
    public enum AudioObjectID
    {
        None,
        WorkerRepair
    }
}
