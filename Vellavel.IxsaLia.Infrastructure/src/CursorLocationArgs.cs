using System;

namespace Vellavel.IxsaLia.Infrastructure
{
    /// <summary>
    /// Payload of CursorLocationUpdatedEvent: the date under a chart's cursor.
    /// </summary>
    public class CursorLocationArgs
    {
        public CursorLocationArgs(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }
}
