namespace Ticket
{
    /// <summary>
    /// Marks a car's painting: its start, its end and a car painted.
    /// </summary>
    public static class TicketManager
    {
        public static void GetCarPaint() { }

        public static void EndCarPainting() { }

        public static void CarPainted() { }
    }
}
