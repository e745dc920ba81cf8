namespace DalbeNix.AudioManager
{
    /// <summary>
    /// A channel of the AudioManager, known by its name; two values with the same name are equal.
    /// </summary>
    [System.Serializable]
    public class Channels
    {
        public string name;

        public static Channels GetWithName(string pName)
        {
            return new Channels {name = pName};
        }

        public static bool operator ==(Channels pA, Channels pB) => pA?.name == pB?.name;
        public static bool operator !=(Channels pA, Channels pB) => !(pA == pB);
    }
}
