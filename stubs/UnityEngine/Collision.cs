// Stand-in for Unity's Collision: the contacts of a collision (this stand-in has no collision
// response, so nothing sends one; the type exists for the scripts that read it).
namespace UnityEngine
{
    public partial class Collision
    {
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public ContactPoint[] contacts => m_Contacts;
    }
}
