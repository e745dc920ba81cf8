namespace Ticket
{
    /// <summary>
    /// Tracks the car being painted and counts the cars painted.
    /// </summary>
    public static class TicketManager
    {
        public static bool IsPainting { get; private set; }
        public static int CarsPainted { get; private set; }

        public static void GetCarPaint() => IsPainting = true;

        public static void EndCarPainting() => IsPainting = false;

        public static void CarPainted() => CarsPainted++;
    }
}
