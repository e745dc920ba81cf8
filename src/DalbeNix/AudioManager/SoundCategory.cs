namespace DalbeNix.AudioManager
{
    /// <summary>
    /// Names the channel a sound is looked up in: SFX is the channel named "SFX".
    /// </summary>
    public enum SoundCategory
    {
        SFX
    }
}
