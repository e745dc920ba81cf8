/*
 * Logs a tagged message: tag UI and text shown give "[UI] shown".
 */
namespace DalbeNix.Menus.Transitions
{
    public static class MessageErrors
    {
        public static void Debug(string tag, string message) => UnityEngine.Debug.Log("[" + tag + "] " + message);
    }
}
